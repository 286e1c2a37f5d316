/*
 * Scene singleton that counts live enemies. Spawners add a round's whole enemy total up front,
 * each death or goal arrival subtracts one, and GameManager's battle phase waits for zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyManager : MonoBehaviour
{

    public static EnemyManager Instance; // 单例属性

    public int EnemiesAlive; // 当前敌人数量

    void Awake()
    {

        if (Instance == null)
        {
            Instance = this; // 确保只有一个实例
        }
        else
        {
            Destroy(gameObject); // 如果已存在一个实例，销毁自己
        }
    }

    public void EnemySpawned(int count) // 生成敌人时调用
    {
        EnemiesAlive += count;
    }

    public void EnemyDied()
    {
        EnemiesAlive -= 1;
    }
}
