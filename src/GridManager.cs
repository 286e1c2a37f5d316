/*
 * Placement controller for towers and obstacles. UpdatePrefabs, called from the selection UIs,
 * picks what to build and what preview to show. Each frame Update snaps the mouse to a grid cell
 * centre. On a new cell it moves the preview and restarts a coroutine that rebakes the spawn
 * NavMesh, checks that every start point still reaches the end point, and tints the preview. A
 * left click outside UI while isCanBuild is true places the object, and towers also need a base, a
 * free cell and enough gold. Both NavMesh surfaces are then rebuilt.
 */
using NavMeshPlus.Components;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

public class GridManager : MonoBehaviour
{
    public GameObject previewPrefab; // 预览物品的预制件
    public GameObject duplicateObject; // 输入对象
    public GameObject virtualPrefab; // 虚拟对象
    public Transform[] startPoint; // 起点
    public Transform endPoint; // 终点

    /// <summary>
    /// towerBaseLayer marks cells that accept towers, and towerLayer is used to find towers already
    /// standing in a cell.
    /// </summary>
    [SerializeField] private LayerMask towerBaseLayer; // 添加Layer引用
    [SerializeField] private LayerMask towerLayer;
    private NavMeshPath path;
    private Vector3 worldPosition;
    public Vector3 lastCheckedPosition = Vector3.zero; // 上一次检查的位置
    public bool isCanBuild;
    public NavMeshSurface monsterNavMeshSurface;//怪物
    public NavMeshSurface spawnNavMeshSurface;//放塔时的适应范围变化
    public NavMeshAgent myAgent; // 主角的NavMeshAgent参数
    private Quaternion currentRotation;
    void Start()        
    {
        path = new NavMeshPath();
        lastCheckedPosition = Vector3.zero; // 初始化位置
        currentRotation = transform.rotation;
    }
    void Update()
    {
        if (previewPrefab != null)
        {
            Vector3 mousePosition = Input.mousePosition; // 获取鼠标位置
            // ScreenToWorldPoint treats z as the distance in front of the camera at which the
            // screen point is projected.
            mousePosition.z = 10; // 设置为与物体移动 Z 轴一致  
            worldPosition = Camera.main.ScreenToWorldPoint(mousePosition).GetClosestPointOnGrid(); // 将鼠标屏幕坐标转换为世界坐标  
            if (worldPosition != lastCheckedPosition)
            {
                lastCheckedPosition = worldPosition; // 更新上次检查的位置 
                DisplayPreviewObject();
            }
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            // 当按下R键时，旋转物体
            RotateObjectAlongZ();
        }

        // 检查鼠标左键点击，生成物体
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject() && isCanBuild)
        {
            // A prefab tagged "tower" goes through the base, occupancy and gold checks. Anything
            // else is placed free, using the rotation chosen with R.
            if (previewPrefab.CompareTag("tower"))
            {
                if (!IsOnTowerBase(worldPosition))
                {
                    return;
                }
                // A repeat is reported only when two or more tower colliders overlap the cell
                // centre, so a single one does not block placement.
                if (IsRepeatTower(worldPosition))
                {
                    return;
                }
                Tower tower = previewPrefab.GetComponent<Tower>();
                // The return value of SpendGold is ignored, so this early check is what stops
                // placement when gold is short.
                if (GameManager.Instance.PlayerGold < tower.price) // 检查金币是否充足
                {
                    return; // 如果金币不够，则不进行放置
                }
                GameManager.Instance.SpendGold(tower.price);//减钱
                // Towers take this object's rotation, not currentRotation, so pressing R does not
                // affect placed towers.
                GameObject newTower = Instantiate(previewPrefab, worldPosition, transform.rotation);
                // The tower subclasses' Attack fires only when isBuilt is true.
                newTower.GetComponent<Tower>().isBuilt = true; // 交给塔进行工作
            }
            else
            {
                Instantiate(previewPrefab, worldPosition, currentRotation);
            }
            //在生成物体位置更新导航网格
            spawnNavMeshSurface.BuildNavMesh();
            // Along with the spawn surface above, the monster surface is rebaked so enemies route
            // around the new object.
            monsterNavMeshSurface.BuildNavMesh();

        }
    }
    private bool IsOnTowerBase(Vector3 position)
    {
        // 使用射线检测判断是否在Tower Base上
        RaycastHit2D hit = Physics2D.Raycast(position, Vector2.zero, 0f, towerBaseLayer);
        // A zero-length cast from the cell centre acts as a point test, so it hits only when a
        // towerBaseLayer collider covers that centre.
        return hit.collider != null; // 如果有碰撞体说明在Tower Base上
    }
    private bool IsRepeatTower(Vector3 position)
    {
        Collider2D[] towersInCell = Physics2D.OverlapCircleAll(position, 0.1f, towerLayer);

        if (towersInCell.Length >= 2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    private void DisplayPreviewObject()
    {
        // 如果是第一次生成或者点击位置不同，才生成新的物体
        if (duplicateObject == null)
        {
            // 在生成物体时，使用当前的旋转值
            duplicateObject = Instantiate(virtualPrefab, worldPosition, currentRotation);
        }
        else
        {
            // 更新物体位置为最新的鼠标点击位置
            duplicateObject.transform.position = worldPosition;
        }
        // This cancels any check still waiting, so only the latest cell sets isCanBuild and the
        // tint. It also stops any other coroutine on this component.
        StopAllCoroutines(); // 停止上一个协程
        StartCoroutine(UpdateNavMeshAndCheckPath()); // 启动新协程
    }

    // 协程：更新导航网格并检查路径
    private IEnumerator UpdateNavMeshAndCheckPath()
    {
        // isCanBuild stays false for the whole 20-frame wait, so clicks during that window are
        // ignored.
        isCanBuild = false; // 检查完成前禁止建造
        spawnNavMeshSurface.UpdateNavMesh(spawnNavMeshSurface.navMeshData); // 重新构建导航网格
        for (int i = 0; i < 20; i++) //必须等待不然导致path获取数据之前就开始了
        {
            yield return null;
        }
        isCanBuild = true;
        // 检查路径
        NavMeshQueryFilter filter = new NavMeshQueryFilter
        {
            agentTypeID = myAgent.agentTypeID,
            areaMask = NavMesh.AllAreas
        };

        for (int i = 0; i < startPoint.Length; i++)
        {
            // Each start point's Transform is moved for good onto the nearest NavMesh position
            // within 10 units before the path query.
            if (NavMesh.SamplePosition(startPoint[i].position, out NavMeshHit hit, 10f, NavMesh.AllAreas))
            {
                startPoint[i].position = hit.position;
            }
            // The same path object is reused for every start point. If any one path is incomplete,
            // isCanBuild is cleared; for example, one cut-off start point out of three turns the
            // preview red.
            NavMesh.CalculatePath(startPoint[i].position, endPoint.position, filter, path);

            // 如果路径无效，禁止建造
            if (path.status != NavMeshPathStatus.PathComplete)
            {
                isCanBuild = false;
            }
        }

        // 如果当前位置非法，将预览物体显示为红色
        if (duplicateObject != null)
        {
            SpriteRenderer[] renderers = duplicateObject.GetComponentsInChildren<SpriteRenderer>(); // 获取子对象中的SpriteRenderer组件
            Color color;
            if (isCanBuild == true)
            {
                color = Color.white; // 合法时为白色
            }
            else
            {
                color = Color.red;
            }
            foreach (SpriteRenderer sr in renderers)
            {
                sr.color = color; // 遍历所有子对象中的SpriteRenderer组件，设置颜色
            }

        }
    }
    /// <summary>
    /// previewPrefab is what actually gets placed. For names starting with a digit, the preview
    /// uses the asset whose name has an "s" appended, so "2x" previews "2xs". The new preview
    /// appears at the last snapped cell.
    /// </summary>
    public void UpdatePrefabs(string towerName)
    {
        // 根据按钮索引获取预制体
        GameObject prefab = GameManager.Instance.GetTowerPrefabByName(towerName);
        previewPrefab = prefab;
        // An empty name throws here, since it has no index 0.
        if (char.IsDigit(towerName[0]))
        {
            prefab = GameManager.Instance.GetTowerPrefabByName(towerName+"s");
        }
        virtualPrefab = prefab;
        if (duplicateObject != null)
        {
            Destroy(duplicateObject); // 立即销毁整个对象
        }
        duplicateObject = Instantiate(virtualPrefab, worldPosition, currentRotation);
    }
    void RotateObjectAlongZ()
    {
        // 持续沿着Z轴旋转物体，不影响位置
        currentRotation *= Quaternion.Euler(0, 0, 90f); // 每次旋转90度
        if (duplicateObject != null)
        {
            duplicateObject.transform.rotation = currentRotation;
        }
    }
}
public static class WorldGrid
{
    public static float gridSize = 1f; // 网格大小 
    /// <summary>
    /// Snaps to the centre of the cell that holds the point. Example: x=2.3 and x=2.6 both give
    /// 2.5.
    /// </summary>
    public static Vector3 GetClosestPointOnGrid(this Vector3 vector)
    {
        // 向下取整到所在网格的顶点
        float closestX = Mathf.Floor(vector.x / gridSize) * gridSize + 0.5f;
        // Y is snapped the same way, so -0.2 floors to -1 and gives -0.5.
        float closestY = Mathf.Floor(vector.y / gridSize) * gridSize + 0.5f;

        return new Vector3(closestX, closestY, vector.z);
    }
}
