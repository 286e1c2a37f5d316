/*
 * Builds and hands out enemy wave data. On Awake it finds the objects tagged "Spawn" and fills a
 * grid of wave lists indexed by spawn slot and round. AssignWavesToSpawners, called in each
 * preparation phase, gives the Spawner under the i-th found object the list for slot i and the
 * current round.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaveManager : MonoBehaviour
{
    void Start()
    {


    }
    public static WaveManager Instance; // 单例属性

    /// <summary>
    /// Fixed at 4 slots by 5 rounds, so maxRounds above 5 or more than four Spawn objects would
    /// index out of range.
    /// </summary>
    public List<Wave>[,] waves = new List<Wave>[4, 5]; // 敌人配置的数组
    private GameObject[] spawns; // 存储Spawn物体的数组
    public GameObject enemyPrefab; // 敌人预制体

    private int currentStage;
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this; // 确保只有一个实例
        }
        else
        {
            Destroy(gameObject); // 如果已存在一个实例，销毁自己
            return; // 防止其他代码运行
        }

        // 动态查找所有带有 "Spawn" 标签的物体
        spawns = GameObject.FindGameObjectsWithTag("Spawn");
        InitializeWaves();
    }

    void InitializeWaves()
    {
        // 创建敌人配置数组，支持四个生成点。
        for (int i = 0; i < 4; i++) //测试地图的生成点个数
        {
            // GameManager.Instance must already be set when this Awake runs.
            for (int j = 0; j < GameManager.Instance.maxRounds; j++)
            {
                waves[i, j] = new List<Wave>();
                for (int k = 0; k < 5; k++) //波次信息
                {
                    // The integer Random.Range excludes its upper bound, so each wave has exactly
                    // one enemy. Each list is five such waves with no gap between spawns.
                    waves[i, j].Add(new Wave($"Wave_{i}_{j}_{k}", enemyPrefab, Random.Range(1, 2), 0f));
                }
            }
        }
    }
    public void AssignWavesToSpawners()
    {
        currentStage = GameManager.Instance.currentRound;
        // 为每个 Spawn 物体的 Spawner 组件赋值
        for (int i = 0; i < spawns.Length; i++)
        {
            // Which object gets slot i follows the order in which FindGameObjectsWithTag returned
            // them.
            Spawner spawner = spawns[i].GetComponentInChildren<Spawner>();
            if (spawner != null)
            {
                spawner.SetWave(waves[i, currentStage]); // 将对应的敌人配置给每个 Spawner
            }
        }
    }
}
