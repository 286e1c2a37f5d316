// Stand-in for the Unity engine's 2D physics, input, camera and renderers (not Unity's code).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // A circle on x and y.
    public class Collider2D : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;

        internal bool Overlaps(Vector2 point, float range)
        {
            float dx = transform.position.x - point.x, dy = transform.position.y - point.y;
            return dx * dx + dy * dy < (range + radius) * (range + radius);
        }
        internal bool InMask(int mask) => (mask & (1 << gameObject.layer)) != 0;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
            Host.Live<Collider2D>().Where(c => c.InMask(layerMask) && c.Overlaps(point, radius)).ToArray();

        // Only the point test that the game makes: the collider that holds origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            new RaycastHit2D { collider = OverlapCircleAll(origin, 0f, layerMask).FirstOrDefault() };

        // Sends OnTriggerEnter2D to both sides when a collider starts to overlap a trigger.
        internal static void CheckTriggers()
        {
            var colliders = Host.Live<Collider2D>();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.Overlaps(b.transform.position, b.radius) && touching.Add((a, b)) && !contacts.Contains((a, b)))
                    {
                        Touch(a, b);
                        Touch(b, a);
                    }
                }
            }
            contacts = touching;
        }

        static void Touch(Collider2D self, Collider2D other)
        {
            foreach (var script in self.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (script.Alive && other != null)
                {
                    script.Send("OnTriggerEnter2D", other);
                }
            }
        }
    }

    public enum KeyCode { R }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<int> buttons = new HashSet<int>();

        // (host) sets it; a press lasts one frame.
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttons.Contains(button);
        public static void PressKey(KeyCode key) => keys.Add(key);
        public static void PressMouseButton(int button) => buttons.Add(button);

        internal static void Clear()
        {
            keys.Clear();
            buttons.Clear();
        }
    }

    // Orthographic along +z, one unit a pixel.
    public class Camera : Component
    {
        public static Camera main => Host.Live<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var at = transform.position;
            return new Vector3(position.x + at.x, position.y + at.y, position.z + at.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class Animator : Component
    {
        public float clipLength = 1f; // (host) the clip's length
        public string trigger; // (host) the last trigger set

        public void SetTrigger(string name) => trigger = name;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = clipLength };
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }
}
