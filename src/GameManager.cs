/*
 * Global game controller that survives scene loads. It runs the round loop, holds player health
 * and gold, and looks up tower sprites and prefabs by name. GameLoop alternates a timed
 * preparation phase, in which WaveManager assigns the round's waves, with a battle phase that
 * starts every spawner and waits for EnemyManager to report no live enemies. After maxRounds
 * rounds it shows victory, while health reaching zero shows defeat; both endings set the time
 * scale to zero.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public TowerAsset[] TowerAssets;
    public float preparationTime = 60f; // 准备阶段时间

    public int maxRounds = 1;
    public int currentRound;

    public int PlayerHealth = 10; // 玩家生命值
    public int PlayerGold { get; private set; } = 400; // 玩家金钱
    private float currentTime; // 当前倒计时
    public TextMeshProUGUI timerText; // 倒计时文本
    public TextMeshProUGUI bloodText; // 血量文本
    public Spawner[] spawners; // 生成敌人的生成点
    public TextMeshProUGUI endText; // 结束游戏文本
    public GameObject endPanel; // 结束游戏面板
    
    /// <summary>
    /// Linear, case-sensitive search where the first matching asset wins.
    /// </summary>
    public Sprite GetTowerImageByName(string name)
    {
        foreach (var asset in TowerAssets)
        {
            if (asset.towerName == name)
            {
                return asset.towerImage;
            }
        }
        return null; // 如果没有找到
    }
    /// <summary>
    /// Returns the prefab that GridManager uses both for placed objects and for their preview
    /// variants.
    /// </summary>
    public GameObject GetTowerPrefabByName(string name)
    {
        foreach (var asset in TowerAssets)
        {
            if (asset.towerName == name)
            {
                return asset.projectprefab;
            }
        }
        return null; // 如果没有找到
    }
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this; // 确保只有一个实例
            DontDestroyOnLoad(gameObject); // 阻碍场景切换窗口自动销毁global窗口（在需要场景切换的项目中使用，避免每加载一个场景都生成一个global窗口物品）
        }
        else
        {
            Destroy(gameObject); // 如果已存在一个实例，销毁自己
        }
    }
    void Start()
    {
        StartGame(); // 初始化游戏
    }

    void Update()
    {
        timerText.text = "倒计时: " + Mathf.Ceil(currentTime);
        bloodText.text = "血量: " + PlayerHealth + "\n" + "金钱: " + PlayerGold;
    }
    private void StartGame() // 初始化游戏(包括回合数)
    {
        currentRound = 0; // 初始化当前波次

        StartCoroutine(GameLoop());
    }
    // 游戏主循环（核心部分）
    private IEnumerator GameLoop()
    {
        // With maxRounds 1, one preparation phase and one battle phase run, then currentRound
        // becomes 1 and the loop ends in Victory.
        while (currentRound < maxRounds) // 限制最大波次
        {
            yield return StartCoroutine(PreparationPhase()); // 准备阶段

            yield return StartCoroutine(BattlePhase()); // 战斗阶段

            if (PlayerHealth <= 0)
            {
                GameOver();
                yield break; // 游戏结束
            }

            currentRound++; // 进入下一波次
        }

        Victory(); // 所有波次完成
    }

    private IEnumerator PreparationPhase()
    {
        Debug.Log("准备阶段：" + currentRound);
        // Update shows this same value rounded up to whole seconds, so 59.2 displays as 60.
        currentTime = preparationTime;
        // This must run before BattlePhase, because StartWave reads each spawner's waves list.
        WaveManager.Instance.AssignWavesToSpawners(); // 分配敌人配置


        // 准备倒计时逻辑
        while (currentTime > 0)
        {
            timerText.text = "倒计时: " + Mathf.Ceil(currentTime);
            currentTime -= Time.deltaTime;
            yield return null; // 等待下一帧
        }
    }

    private IEnumerator BattlePhase()
    {
        Debug.Log("战斗阶段：" + currentRound);

        foreach (var spawner in spawners)
        {
            spawner.StartWave();
        }

        // Waits a fixed 1000 frames before polling the live count, so the real time depends on
        // frame rate.
        for (int i = 0; i < 1000; i++)
        {
            yield return null;
        }
        // 战斗逻辑
        while (EnemyManager.Instance.EnemiesAlive > 0)
        {

            yield return null; // 等待回合结束
        }
        Debug.Log("回合结束：" + currentRound);
    }

    private void GameOver()
    {
        Time.timeScale = 0;
        endPanel.SetActive(true);
        endText.text = "游戏失败！";
        Debug.Log("游戏失败");
    }

    private void Victory()
    {
        Time.timeScale = 0;

        endPanel.SetActive(true);
        endText.text = "游戏胜利！";
        Debug.Log("游戏胜利");
    }

    // 金钱相关的方法
    public void AddGold(int amount)
    {
        PlayerGold += amount;
        Debug.Log($"金币增加: {amount}, 当前金币: {PlayerGold}");
    }

    /// <summary>
    /// When the balance is short, it returns false and leaves gold unchanged. Spending exactly the
    /// balance is allowed and leaves 0.
    /// </summary>
    public bool SpendGold(int amount)
    {
        if (PlayerGold >= amount)
        {
            PlayerGold -= amount;//放下时减钱
            Debug.Log($"金币减少: {amount}, 当前金币: {PlayerGold}");
            return true;
        }
        else
        {
            Debug.Log("金币不足！");
            return false;
        }
    }
    // 玩家生命值相关的方法
    public void TakeDamage(int amount)
    {
        // Health is not clamped and can go negative. GameOver runs on every hit that leaves it at
        // or below zero.
        PlayerHealth -= amount;
        Debug.Log($"玩家受伤: -{amount}HP, 剩余血量: {PlayerHealth}");

        if (PlayerHealth <= 0)
        {
            GameOver(); // 玩家死亡则游戏结束
        }
    }
}
