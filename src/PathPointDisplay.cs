/*
 * Draws the agent's route with a LineRenderer. Every frame it recomputes a path from the agent to
 * its destination and copies the path corners into the line.
 */
using UnityEngine;
using UnityEngine.AI;

public class PathPointDisplay : MonoBehaviour
{
    public NavMeshAgent agent; // NavMeshAgent 组件
    public LineRenderer lineRenderer; // LineRenderer 用于绘制线条

    public float tilingFactorX = 1f; // X轴重复次数
    public float tilingFactorY = 1f; // Y轴重复次数

    private NavMeshPath path; // NavMeshPath 用于计算路径

    void Start()
    {
        // 初始化路径
        path = new NavMeshPath();
        lineRenderer.positionCount = 0; // 禁用线条绘制
    }

    void Update()
    {
        agent.CalculatePath(agent.destination, path); // 计算路径
        // An incomplete path, or one with a single corner, leaves the previous line in place, so
        // an unreachable destination keeps showing the last valid route.
        if (path.status == NavMeshPathStatus.PathComplete && path.corners.Length > 1)
        {
            // 更新 LineRenderer
            lineRenderer.positionCount = path.corners.Length;
            for (int i = 0; i < path.corners.Length; i++)
            {
                lineRenderer.SetPosition(i, path.corners[i]); // 设置路径角点
            }
        }
    }
}
