// Stand-in for Unity's navmesh and the NavMeshPlus package (not their code): a navmesh of unit
// cells centred on .5, baked from 2D colliders, searched over four neighbours a cell.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathInvalid }

    public class NavMeshPath
    {
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners = new Vector3[0];
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public struct NavMeshQueryFilter
    {
        public int agentTypeID;
        public int areaMask;
    }

    public class NavMeshData
    {
        internal int agentTypeID;
        internal readonly HashSet<(int x, int y)> cells = new HashSet<(int x, int y)>();
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        static IEnumerable<NavMeshData> Baked => Host.Live<NavMeshPlus.Components.NavMeshSurface>().Select(s => s.navMeshData).Where(d => d != null);
        internal static (int x, int y) Cell(Vector3 point) => ((int)Mathf.Floor(point.x), (int)Mathf.Floor(point.y));
        static Vector3 Centre((int x, int y) cell) => new Vector3(cell.x + 0.5f, cell.y + 0.5f, 0f);

        // The nearest walkable cell centre within maxDistance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            var near = Baked.SelectMany(d => d.cells).Select(Centre).Where(c => Vector3.Distance(c, sourcePosition) <= maxDistance)
                .OrderBy(c => Vector3.Distance(c, sourcePosition)).ToList();
            hit = new NavMeshHit { position = near.FirstOrDefault() };
            return near.Count > 0;
        }

        // A breadth-first search over the cells baked for the filter's agent type.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, NavMeshQueryFilter filter, NavMeshPath path)
        {
            var cells = new HashSet<(int x, int y)>(Baked.Where(d => d.agentTypeID == filter.agentTypeID).SelectMany(d => d.cells));
            var start = Cell(sourcePosition);
            var end = Cell(targetPosition);
            var cameFrom = new Dictionary<(int x, int y), (int x, int y)> { [start] = start };
            var open = new Queue<(int x, int y)>();
            if (cells.Contains(start))
            {
                open.Enqueue(start);
            }
            while (open.Count > 0 && !cameFrom.ContainsKey(end))
            {
                var c = open.Dequeue();
                foreach (var next in new[] { (c.x + 1, c.y), (c.x - 1, c.y), (c.x, c.y + 1), (c.x, c.y - 1) })
                {
                    if (cells.Contains(next) && cameFrom.TryAdd(next, c))
                    {
                        open.Enqueue(next);
                    }
                }
            }
            if (!cells.Contains(start) || !cameFrom.ContainsKey(end))
            {
                path.status = NavMeshPathStatus.PathInvalid;
                path.corners = new Vector3[0];
                return false;
            }
            var corners = new List<Vector3> { targetPosition };
            for (var c = cameFrom[end]; c != start; c = cameFrom[c])
            {
                corners.Add(Centre(c));
            }
            corners.Add(sourcePosition);
            corners.Reverse();
            path.status = NavMeshPathStatus.PathComplete;
            path.corners = corners.ToArray();
            return true;
        }
    }

    public class NavMeshAgent : Component
    {
        public float speed = 3.5f;
        public int agentTypeID;
        Vector3 target;
        List<Vector3> route = new List<Vector3>();

        public Vector3 destination => target;

        // A route from where it stands; with none it stays.
        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            var path = new NavMeshPath();
            bool found = CalculatePath(target, path);
            route = path.corners.Skip(1).ToList();
            return found;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) =>
            NavMesh.CalculatePath(transform.position, targetPosition, new NavMeshQueryFilter { agentTypeID = agentTypeID, areaMask = NavMesh.AllAreas }, path);

        internal void Move()
        {
            float step = speed * Time.deltaTime;
            while (step > 0f && route.Count > 0)
            {
                var at = transform.position;
                float gap = Vector3.Distance(at, route[0]);
                if (gap > step)
                {
                    transform.position = at + (route[0] - at).normalized * step;
                    return;
                }
                transform.position = route[0];
                route.RemoveAt(0);
                step -= gap;
            }
        }
    }
}

namespace NavMeshPlus.Components
{
    public class NavMeshSurface : MonoBehaviour
    {
        public int agentTypeID;
        public LayerMask layerMask = -1;
        public Vector3 size; // (host) the cells it covers from its position
        public NavMeshData navMeshData;

        public void BuildNavMesh()
        {
            navMeshData = new NavMeshData();
            UpdateNavMesh(navMeshData);
        }

        // A cell is walkable unless a solid collider on a layer in layerMask holds its centre.
        public void UpdateNavMesh(NavMeshData data)
        {
            data.agentTypeID = agentTypeID;
            data.cells.Clear();
            var solid = Host.Live<Collider2D>().Where(c => !c.isTrigger && c.InMask(layerMask)).ToList();
            var (x0, y0) = NavMesh.Cell(transform.position);
            for (int x = x0; x < x0 + size.x; x++)
            {
                for (int y = y0; y < y0 + size.y; y++)
                {
                    if (!solid.Any(c => c.Overlaps(new Vector2(x + 0.5f, y + 0.5f), 0f)))
                    {
                        data.cells.Add((x, y));
                    }
                }
            }
        }
    }
}
