/*
 * Tests that run the game's scripts frame by frame through Host.Frame against a level made by
 * Level.Build, then check the resulting scene, HUD text and singleton counters. The helpers spawn
 * enemies, place towers or units by prefab name, fire bullets at a chosen target and count objects
 * by name. Every test starts with Level.Build. The tests share static state such as
 * EnemyManager.Instance, WaveManager.Instance and Time.timeScale, so they cannot run in parallel.
 */
using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's level afresh and runs the game's scripts through the frame.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Steps 60 frames per simulated second, so Run(0.5f) runs up to 30 frames. The predicate is
    /// checked before each frame, so Run stops as soon as it holds and runs no frame at all if it
    /// already holds.
    /// </summary>
    static void Run(float seconds, Func<bool> until = null)
    {
        for (int i = 0; i < seconds * 60 && !(until?.Invoke() ?? false); i++)
        {
            Host.Frame();
        }
    }

    /// <summary>
    /// Spawns the level's enemy prefab at (x, y, 0) and sets startspeed before any later frame
    /// runs; speed defaults to 0.
    /// </summary>
    static Enemy Enemy(Level level, float x, float y, float speed = 0f)
    {
        var enemy = Object.Instantiate(level.enemyPrefab, new Vector3(x, y, 0f), Quaternion.identity).GetComponent<Enemy>();
        enemy.startspeed = speed;
        return enemy;
    }

    static T Place<T>(Level level, string name, float x, float y)
    {
        return Object.Instantiate(level.game.GetTowerPrefabByName(name), new Vector3(x, y, 0f), Quaternion.identity).GetComponent<T>();
    }

    /// <summary>
    /// The bullet starts one unit to the right of the target, so it has a short distance to travel
    /// before it hits.
    /// </summary>
    static GameObject Shoot(GameObject bulletPrefab, Enemy target)
    {
        var bullet = Object.Instantiate(bulletPrefab, target.transform.position + new Vector3(1f, 0f, 0f), Quaternion.identity);
        bullet.GetComponent<Bullet>().SetTarget(target);
        return bullet;
    }

    /// <summary>
    /// Matches only exact clone names among objects tagged "Untagged"; clones that carry another
    /// tag are not counted.
    /// </summary>
    static int Count(string name) => GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == name);

    [Fact]
    public void RoundsCountDownHandOutWavesAndEndInVictory()
    {
        var level = Level.Build();
        level.game.PlayerHealth = 100;
        Run(0.5f);
        Assert.Equal("倒计时: 2", level.game.timerText.text);
        // The first round's waves are already handed to the spawner while the countdown is still
        // running.
        Assert.Same(WaveManager.Instance.waves[0, 0], level.spawner.waves);
        Run(2f);
        Assert.Equal(5, EnemyManager.Instance.EnemiesAlive);
        Run(120f, () => level.game.endPanel.activeSelf);
        Assert.Same(WaveManager.Instance.waves[0, 1], level.spawner.waves);
        Assert.Equal("游戏胜利！", level.game.endText.text);
        Assert.Equal(90, level.game.PlayerHealth);
        // After victory the time scale is left at 0, which freezes the game.
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void SpendGoldRefusesWhenShortAndTheHudShowsLivesAndGold()
    {
        var level = Level.Build();
        // Starting gold is 400: a 401 request is refused with nothing taken, and 400 - 150 leaves
        // the 250 shown below.
        Assert.False(level.game.SpendGold(401));
        Assert.True(level.game.SpendGold(150));
        // The HUD text changes only on a frame, not inside SpendGold.
        Host.Frame();
        Assert.Equal("血量: 10\n金钱: 250", level.game.bloodText.text);
    }

    [Fact]
    public void SpawnerReleasesItsWavesInOrderAtTheirIntervals()
    {
        var level = Level.Build();
        // A long preparation time lets the test drive the spawner by hand.
        level.game.preparationTime = 100f;
        Host.Frame();
        level.spawner.SetWave(new List<Wave> { new Wave("a", level.enemyPrefab, 2, 0.5f), new Wave("b", Host.Prefab("B"), 1, 0f) });
        level.spawner.StartWave();
        // StartWave counts all 2 + 1 enemies as alive at once, although only the first enemy
        // exists yet, at the spawner's position.
        Assert.Equal(3, EnemyManager.Instance.EnemiesAlive);
        Assert.Equal(new Vector3(0.5f, 1.5f, 0f), GameObject.Find("Enemy(Clone)").transform.position);
        // With a 0.5 s interval, one enemy exists at 24 frames and the second by 36. Wave b's
        // single enemy appears between 1.8 s and 2.2 s in total.
        Run(0.4f);
        Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));
        Run(0.2f);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Enemy").Length);
        Run(1.2f);
        Assert.Equal(0, Count("B(Clone)"));
        Run(0.4f);
        Assert.Equal(1, Count("B(Clone)"));
    }

    [Fact]
    public void BuiltTowerFiresAtTheClosestEnemyInRangeAtItsRate()
    {
        var level = Level.Build();
        // The near enemy is 1 unit from the flame tower and the far one is about 2.24 units away.
        // The poison tower is more than 5 units from both.
        var near = Enemy(level, 3.5f, 1.5f);
        var far = Enemy(level, 4.5f, 2.5f);
        Place<Tower>(level, "FlameTower", 3.5f, 0.5f).isBuilt = true;
        // Find returns the same flame tower placed above; its attack speed is changed after
        // placement.
        GameObject.Find("FlameTower(Clone)").GetComponent<Tower>().attackSpeed = 2f;
        // The ice tower is never marked built, and no ice bullets are expected from it.
        Place<Tower>(level, "IceTower", 4.5f, 0.5f);
        Place<Tower>(level, "PoisonTower", 9.5f, 0.5f).isBuilt = true;
        var shots = new HashSet<GameObject>();
        // 96 frames are 1.6 seconds. A set collects bullets across frames, so each bullet counts
        // once even if it lives for several frames.
        for (int i = 0; i < 96; i++)
        {
            Host.Frame();
            shots.UnionWith(GameObject.FindGameObjectsWithTag("Bullet"));
        }
        Assert.Equal(3, shots.Count);
        Assert.All(shots, shot => Assert.Equal("FireBullet(Clone)", shot.name));
        Assert.True(near.currentHealth < 100f);
        Assert.Equal(100f, far.currentHealth);
    }

    [Fact]
    public void BulletsHitAndApplyTheirEffects()
    {
        var level = Level.Build();
        var burnt = Enemy(level, 1.5f, 1.5f);
        var frozen = Enemy(level, 5.5f, 1.5f, 1f);
        var poisoned = Enemy(level, 9.5f, 2.5f);
        var gone = Enemy(level, 9.5f, 1.5f);
        Host.Frame();
        var fire = level.game.GetTowerPrefabByName("FlameTower").GetComponent<FlameTower>().firebulletPrefab;
        Shoot(fire, burnt);
        Shoot(level.game.GetTowerPrefabByName("IceTower").GetComponent<IceTower>().icebulletPrefab, frozen);
        Shoot(level.game.GetTowerPrefabByName("PoisonTower").GetComponent<PoisonTower>().poisonbulletPrefab, poisoned);
        var lost = Shoot(fire, gone);
        // The target is destroyed while its bullet is in flight. The test expects that bullet to
        // be gone after 0.5 s; Unity's overloaded == reports destroyed objects as null.
        Object.Destroy(gone.gameObject);
        Run(0.5f);
        // After 0.5 s the fire hit has taken 19.5 health, and over the next 5 s the burn takes 9
        // more (80.5 to 71.5). Poison goes 88 to 80, and the ice slow halves speed 1 to 0.5, then
        // wears off.
        Assert.Equal(80.5f, burnt.currentHealth);
        Assert.Equal(0.5f, frozen.GetComponent<NavMeshAgent>().speed);
        Assert.Equal(88f, poisoned.currentHealth);
        Assert.True(lost == null);
        Run(5f);
        Assert.Equal(71.5f, burnt.currentHealth);
        Assert.Equal(1f, frozen.GetComponent<NavMeshAgent>().speed);
        Assert.Equal(80f, poisoned.currentHealth);
    }

    [Fact]
    public void KilledEnemyPaysOnceDiesAndIsRemovedAfterItsAnimation()
    {
        var level = Level.Build();
        var enemy = Enemy(level, 3.5f, 1.5f);
        // The enemy is registered by hand so that its death can bring EnemiesAlive back to 0.
        EnemyManager.Instance.EnemySpawned(1);
        Host.Frame();
        enemy.TakeDamage(40f);
        Host.Frame();
        // 100 - 40 leaves 60 of 100 health, so the bar fill is 0.6 once a frame has run.
        Assert.Equal(0.6f, enemy.hpFill.fillAmount, 3);
        enemy.TakeDamage(60f);
        // The 10 extra damage after death pays nothing more: gold is 400 + 10, paid once.
        enemy.TakeDamage(10f);
        Assert.Equal(410, level.game.PlayerGold);
        Assert.Equal(0, EnemyManager.Instance.EnemiesAlive);
        Assert.Equal("Die", enemy.GetComponent<Animator>().trigger);
        // The dead enemy still exists at 0.4 s and is gone by 0.6 s, while its Die animation
        // plays.
        Run(0.4f);
        Assert.True(enemy != null);
        Run(0.2f);
        Assert.True(enemy == null);
    }

    [Fact]
    public void TowerButtonSelectsAndAClickBuildsOnAFreeBaseForItsPrice()
    {
        var level = Level.Build();
        Host.Frame();
        var button = level.towerUI.towerButtons[0];
        Assert.Same(level.game.GetTowerImageByName("FlameTower"), button.GetComponent<Image>().sprite);
        button.onClick.Invoke();
        // While the pointer is over UI, a click builds nothing, but the preview still snaps to the
        // cell's centre.
        level.events.pointerOverUI = true;
        level.Point(2, 0);
        level.Click();
        // Cell (x, y) maps to the centre (x + 0.5, y + 0.5).
        Assert.Equal(new Vector3(2.5f, 0.5f, 0f), level.grid.duplicateObject.transform.position);
        level.events.pointerOverUI = false;
        level.Point(3, 0);
        level.Click();
        // A click on cell (3, 0) spends nothing.
        Assert.Equal(400, level.game.PlayerGold);
        level.Point(2, 0);
        level.Click();
        level.Click();
        // Of the two clicks on cell (2, 0), only one builds, for 100 gold.
        Assert.Equal(300, level.game.PlayerGold);
        level.game.SpendGold(250);
        level.Point(5, 0);
        level.Click();
        // With 50 gold left, the click on cell (5, 0) builds nothing.
        Assert.Equal(50, level.game.PlayerGold);
        var built = GameObject.FindGameObjectsWithTag("tower").Select(t => t.GetComponent<Tower>()).Where(t => t.isBuilt);
        Assert.Equal(new Vector3(2.5f, 0.5f, 0f), Assert.Single(built).transform.position);
    }

    [Fact]
    public void ObstacleTurnsWithRAndACellThatClosesThePathIsRefused()
    {
        var level = Level.Build();
        Host.Frame();
        level.obstacleUI.obstacleButtons[0].onClick.Invoke();
        // The preview is the "1s" prefab, but a click places the "1" prefab.
        Assert.Equal("1s(Clone)", level.grid.duplicateObject.name);
        level.Point(5, 2);
        Input.PressKey(KeyCode.R);
        level.Click();
        var placed = GameObject.Find("1(Clone)");
        Assert.Equal(new Vector3(5.5f, 2.5f, 0f), placed.transform.position);
        // One R press before the click turns the piece by 90 degrees.
        Assert.True(placed.transform.rotation == Quaternion.Euler(0f, 0f, 90f));
        var route = Enemy(level, 4.5f, 2.5f).GetComponent<LineRenderer>();
        Host.Frame();
        // The enemy's route passes through (5.5, 1.5), which is the cell checked next.
        Assert.Contains(new Vector3(5.5f, 1.5f, 0f), Enumerable.Range(0, route.positionCount).Select(route.GetPosition));
        level.Point(5, 1);
        // A red preview marks cell (5, 1) as refused, and the click there places nothing.
        Assert.Equal(Color.red, level.grid.duplicateObject.GetComponent<SpriteRenderer>().color);
        level.Click();
        Assert.Equal(1, Count("1(Clone)"));
        level.Point(7, 1);
        Assert.Equal(Color.white, level.grid.duplicateObject.GetComponent<SpriteRenderer>().color);
        // A click on the frame the cursor reaches a closing cell comes before that cell's check.
        Input.mousePosition = new Vector3(5f, 1f, 0f);
        level.Click();
        Assert.Equal(1, Count("1(Clone)"));
        // Three more presses give 4 × 90 = 360 degrees, so the rotation is back to identity.
        for (int i = 0; i < 3; i++)
        {
            Input.PressKey(KeyCode.R);
            Host.Frame();
        }
        Assert.True(level.grid.duplicateObject.transform.rotation == Quaternion.identity);
    }

    [Fact]
    public void EnemyWalksToTheTargetAndTheLastLifeEndsTheGame()
    {
        var level = Level.Build();
        level.game.preparationTime = 100f;
        level.game.PlayerHealth = 1;
        var dying = Enemy(level, 10.2f, 1.5f, 1f);
        EnemyManager.Instance.EnemySpawned(1);
        Host.Frame();
        // An enemy killed before it reaches the target costs no life, so health stays 1.
        dying.TakeDamage(100f);
        Run(0.6f);
        Assert.True(dying == null);
        Assert.Equal(1, level.game.PlayerHealth);
        Assert.Equal(0, EnemyManager.Instance.EnemiesAlive);
        level.spawner.SetWave(new List<Wave> { new Wave("a", level.enemyPrefab, 1, 0f) });
        level.spawner.StartWave();
        var enemy = GameObject.Find("Enemy(Clone)");
        Run(5f);
        // The spawned enemy is near (5.5, 1.5) after 5 s on its way along the row.
        Assert.True(Vector3.Distance(new Vector3(5.5f, 1.5f, 0f), enemy.transform.position) < 0.05f);
        Run(10f, () => enemy == null);
        Assert.True(enemy == null);
        Assert.Equal(0, EnemyManager.Instance.EnemiesAlive);
        // Reaching the target with one life left ends the game: the enemy is removed, the count
        // drops to 0, the loss text shows and time is frozen.
        Assert.Equal("游戏失败！", level.game.endText.text);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void UnitHitsEveryEnemyInRangeOnceEachAttackSpeedSeconds()
    {
        var level = Level.Build();
        // The enemies below and beside the unit are 1 unit away, and the far enemy is 4 units
        // away.
        var below = Enemy(level, 5.5f, 1.5f);
        var beside = Enemy(level, 6.5f, 2.5f);
        var far = Enemy(level, 9.5f, 1.5f);
        Host.Frame();
        // The unit is placed after a frame has run, so all three enemies already exist.
        Place<Unit>(level, "1", 5.5f, 2.5f);
        Run(1.5f);
        // Both nearby enemies lose the same 20 health in 1.5 s, and the far enemy is untouched.
        Assert.Equal(80f, below.currentHealth);
        Assert.Equal(80f, beside.currentHealth);
        Assert.Equal(100f, far.currentHealth);
    }

    [Fact]
    public void RouteDisplayDrawsTheAgentsRouteToItsDestination()
    {
        var level = Level.Build();
        var enemy = Enemy(level, 0.5f, 1.5f);
        Run(0.1f);
        var line = enemy.GetComponent<LineRenderer>();
        Assert.Equal(new Vector3(11.5f, 1.5f, 0f), enemy.GetComponent<NavMeshAgent>().destination);
        // From x 0.5 to 11.5 the route has one point per cell: 11 steps give 12 points.
        Assert.Equal(12, line.positionCount);
        Assert.Equal(new Vector3(0.5f, 1.5f, 0f), line.GetPosition(0));
        Assert.Equal(new Vector3(1.5f, 1.5f, 0f), line.GetPosition(1));
        Assert.Equal(new Vector3(11.5f, 1.5f, 0f), line.GetPosition(11));
    }

    [Fact]
    public void ExamplePlaysItsLevelToVictoryWithTheTowerItPlaced()
    {
        var level = Level.Build();
        // Play runs the example's level to its end and returns the end text.
        Assert.Equal("游戏胜利！", level.Play());
        var tower = GameObject.FindGameObjectsWithTag("tower").Select(t => t.GetComponent<Tower>()).Single(t => t.isBuilt);
        // Reflection reads the private lastAttackTime; a value above 0 shows that the placed tower
        // attacked at least once.
        Assert.True((float)typeof(Tower).GetField("lastAttackTime", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tower) > 0f);
    }
}
