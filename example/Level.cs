// The host's part: builds one small level in code, as its scene would hold it, and plays it as a
// person would through the engine stand-in's frame.
using System;
using System.Linq;
using System.Reflection;
using NavMeshPlus.Components;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A corridor two cells high (y 1 and 2) from the spawn at x 0 to the target at x 11, with tower
/// bases below it at x 2, 5 and 8.
/// </summary>
public class Level
{
    const int TowerBaseLayer = 6, TowerLayer = 7, ObstacleLayer = 8;
    public GameManager game;
    public Spawner spawner;
    public GameObject enemyPrefab;
    public GridManager grid;
    public TowerSelectionUI towerUI;
    public ObstacleSelectionUI obstacleUI;
    public EventSystem events;
    string hud, timer;

    public static Level Build()
    {
        Host.Reset();
        var level = new Level();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);
        level.events = new GameObject("EventSystem").AddComponent<EventSystem>();

        // GameManager first, so WaveManager's Awake finds it.
        var game = level.game = new GameObject("GameManager").AddComponent<GameManager>();
        game.preparationTime = 2f;
        game.maxRounds = 2;
        game.timerText = Text("Timer");
        game.bloodText = Text("Blood");
        game.endText = Text("EndText");
        game.endPanel = new GameObject("EndPanel");
        game.endText.transform.parent = game.endPanel.transform;
        game.endPanel.SetActive(false);
        new GameObject("EnemyManager").AddComponent<EnemyManager>();

        var enemyPrefab = level.enemyPrefab = Host.Prefab("Enemy");
        enemyPrefab.tag = "Enemy";
        var hpFill = new GameObject("HpFill");
        hpFill.transform.parent = enemyPrefab.transform;
        var enemy = enemyPrefab.AddComponent<Enemy>();
        enemy.hpFill = hpFill.AddComponent<Image>();
        enemy.startspeed = 1f;
        enemyPrefab.AddComponent<EnemyAI>();
        var display = enemyPrefab.AddComponent<PathPointDisplay>();
        display.agent = enemyPrefab.AddComponent<NavMeshAgent>(); // the monster agent type, 0
        display.lineRenderer = enemyPrefab.AddComponent<LineRenderer>();
        enemyPrefab.AddComponent<Animator>().clipLength = 0.5f;
        enemyPrefab.AddComponent<Collider2D>();

        var spawn = new GameObject("Spawn") { tag = "Spawn" };
        spawn.transform.position = new Vector3(0.5f, 0.5f, 0f);
        level.spawner = spawn.AddComponent<Spawner>();
        level.spawner.spawnPoint = spawn.transform;
        level.spawner.timeBetweenWaves = 1f;
        game.spawners = new[] { level.spawner };
        var waves = new GameObject("WaveManager");
        waves.SetActive(false);
        waves.AddComponent<WaveManager>().enemyPrefab = enemyPrefab;
        waves.SetActive(true);

        var target = new GameObject("target") { tag = "target" };
        target.transform.parent = new GameObject("Point").transform;
        target.transform.position = new Vector3(11.5f, 1.5f, 0f);
        target.AddComponent<Collider2D>().isTrigger = true;

        var flame = Tower<FlameTower>("FlameTower", 100);
        flame.firebulletPrefab = Bullet<FireBullet>("FireBullet");
        var ice = Tower<IceTower>("IceTower", 120);
        ice.icebulletPrefab = Bullet<IceBullet>("IceBullet");
        var poison = Tower<PoisonTower>("PoisonTower", 150);
        poison.poisonbulletPrefab = Bullet<PoisonBullet>("PoisonBullet");
        var obstacle = Solid(Host.Prefab("1"), ObstacleLayer);
        obstacle.AddComponent<Unit>().attackRange = 1.5f; // hits enemies beside it
        game.TowerAssets = new[]
        {
            Asset("FlameTower", flame.gameObject), Asset("IceTower", ice.gameObject), Asset("PoisonTower", poison.gameObject),
            Asset("1", obstacle), Asset("1s", Solid(Host.Prefab("1s"), ObstacleLayer)),
        };
        foreach (int x in new[] { 2, 5, 8 })
        {
            Solid(new GameObject("TowerBase"), TowerBaseLayer).transform.position = new Vector3(x + 0.5f, 0.5f, 0f);
        }

        var grid = level.grid = new GameObject("GridManager").AddComponent<GridManager>();
        grid.monsterNavMeshSurface = Surface("MonsterSurface", 0);
        grid.spawnNavMeshSurface = Surface("SpawnSurface", 1);
        grid.myAgent = new GameObject("Player").AddComponent<NavMeshAgent>();
        grid.myAgent.agentTypeID = 1;
        grid.startPoint = new[] { new GameObject("Start").transform };
        grid.startPoint[0].position = new Vector3(0.5f, 1.5f, 0f);
        grid.endPoint = target.transform;
        // Private serialized fields, set as the inspector would.
        typeof(GridManager).GetField("towerBaseLayer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(grid, (LayerMask)(1 << TowerBaseLayer));
        typeof(GridManager).GetField("towerLayer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(grid, (LayerMask)(1 << TowerLayer));

        level.towerUI = new GameObject("TowerSelectionUI").AddComponent<TowerSelectionUI>();
        level.towerUI.gridManager = grid;
        level.towerUI.tower = new[] { "FlameTower", "IceTower", "PoisonTower" };
        level.towerUI.towerButtons = level.towerUI.tower.Select(ButtonFor).ToArray();
        level.obstacleUI = new GameObject("ObstacleSelectionUI").AddComponent<ObstacleSelectionUI>();
        level.obstacleUI.gridManager = grid;
        level.obstacleUI.obstacle = new[] { "1" };
        level.obstacleUI.obstacleButtons = level.obstacleUI.obstacle.Select(ButtonFor).ToArray();
        return level;
    }

    static TextMeshProUGUI Text(string name) => new GameObject(name).AddComponent<TextMeshProUGUI>();

    static Button ButtonFor(string name)
    {
        var button = new GameObject(name);
        button.AddComponent<Image>();
        return button.AddComponent<Button>();
    }

    static GameObject Solid(GameObject gameObject, int layer)
    {
        gameObject.layer = layer;
        gameObject.AddComponent<Collider2D>();
        gameObject.AddComponent<SpriteRenderer>();
        return gameObject;
    }

    static T Tower<T>(string name, int price) where T : Tower, new()
    {
        var tower = Solid(Host.Prefab(name), TowerLayer).AddComponent<T>();
        tower.gameObject.tag = "tower";
        tower.price = price;
        tower.range = 3f;
        tower.attackSpeed = 1f;
        return tower;
    }

    static GameObject Bullet<T>(string name) where T : Bullet, new()
    {
        var bullet = Host.Prefab(name);
        bullet.tag = "Bullet";
        bullet.AddComponent<T>();
        return bullet;
    }

    static TowerAsset Asset(string name, GameObject prefab) => new TowerAsset { towerName = name, towerImage = new Sprite(), projectprefab = prefab };

    // Baked once, as the editor would: the corridor's cells, blocked by towers and obstacles.
    static NavMeshSurface Surface(string name, int agentTypeID)
    {
        var surface = new GameObject(name).AddComponent<NavMeshSurface>();
        surface.transform.position = new Vector3(0f, 1f, 0f);
        surface.agentTypeID = agentTypeID;
        surface.layerMask = (1 << TowerLayer) | (1 << ObstacleLayer);
        surface.size = new Vector3(12f, 2f, 0f);
        surface.BuildNavMesh();
        return surface;
    }

    // Plays as a person would, then runs until the end panel shows; returns the end text.
    public string Play()
    {
        Run(1);
        Say("选择 FlameTower，点击 (2, 0) 的塔基");
        towerUI.towerButtons[0].onClick.Invoke();
        Point(2, 0);
        Click();
        Say("选择障碍物 1，按 R 旋转，放在 (5, 2)");
        obstacleUI.obstacleButtons[0].onClick.Invoke();
        Point(5, 2);
        Input.PressKey(KeyCode.R);
        Run(1);
        Click();
        Point(5, 1);
        Say("(5, 1) 会堵死道路：预览为 " + (grid.duplicateObject.GetComponent<SpriteRenderer>().color == Color.red ? "红色" : "白色"));
        Click();
        for (int i = 0; i < 100000 && !game.endPanel.activeSelf; i++)
        {
            Run(1);
        }
        Say(game.endText.text);
        return game.endText.text;
    }

    public void Point(int x, int y)
    {
        Input.mousePosition = new Vector3(x, y, 0f);
        Run(25);
    }

    public void Click()
    {
        Input.PressMouseButton(0);
        Run(1);
    }

    // Runs frames, printing the HUD when it changes.
    public void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Host.Frame();
            if (game.timerText.text != timer)
            {
                Say(timer = game.timerText.text);
            }
            if (game.bloodText.text != hud)
            {
                Say((hud = game.bloodText.text).Replace("\n", "  "));
            }
        }
    }

    static void Say(string text) => Console.WriteLine("[" + Time.time.ToString("0.00") + "] " + text);
}
