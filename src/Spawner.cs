/*
 * Enemy producer for one spawn point. WaveManager supplies a list of waves through SetWave.
 * StartWave, called by GameManager when battle begins, registers the total enemy count with
 * EnemyManager and spawns the waves in order. Each wave creates its prefab enemyCount times,
 * spawnInterval apart, one unit above spawnPoint, with timeBetweenWaves between waves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Wave
{
    public string waveName;
    public GameObject enemyPrefab;
    public int enemyCount;
    public float spawnInterval;
    public Wave(string name, GameObject prefab, int count, float interval)
    {
        waveName = name;
        enemyPrefab = prefab;
        enemyCount = count;
        spawnInterval = interval;
    }
}
public class Spawner : MonoBehaviour
{
    public List<Wave> waves; // 波次信息
    public Transform spawnPoint;
    public float timeBetweenWaves = 5f; // 每波之间的时间间隔

    private int currentWaveIndex; // 当前波次索引
    private bool isSpawning; // 敌人生成状态

    void Start()
    {
        currentWaveIndex = 0; // 初始化当前波次
    }
    
    void Update()
    {

    }
    public void StartWave()
    {
        currentWaveIndex = 0;
        // Waves of 1, 1 and 2 enemies register 4 at once, before any are created, so the live
        // count already covers enemies still to come.
        int totalEnemies = 0;
        for (int i = 0; i < waves.Count; i++) 
        {
            totalEnemies += waves[i].enemyCount;
        }
        EnemyManager.Instance.EnemySpawned(totalEnemies);
        // 开始新的回合
        StartCoroutine(StartSpawningWaves());

    }

    public void SetWave(List<Wave> newWaves)
    {
        waves = newWaves;
    }
    

    private IEnumerator StartSpawningWaves()
    {
        // 这里确保仅有一个Wave协程执行
        Debug.Log("1");
        while (currentWaveIndex < waves.Count)
        {
            Debug.Log("2");
            // 确保上一个协程结束后再继续
            if (!isSpawning) 
            {
                // Yielding the started coroutine suspends this loop until the whole wave has
                // spawned.
                yield return StartCoroutine(SpawnWave(waves[currentWaveIndex])); // 同步执行波次

                currentWaveIndex++; // 切换到下一个波次
                yield return new WaitForSeconds(timeBetweenWaves); // 等待指定时间再开始下一波次
            }
        }
    }

    private IEnumerator SpawnWave(Wave wave)
    {
        isSpawning = true; // 设置为正在生成状态
        Debug.Log("开始生成波次: " + wave.waveName);

        for (int i = 0; i < wave.enemyCount; i++)
        {
            SpawnEnemy(wave.enemyPrefab);
            // The wait also follows the last enemy, so a wave of n takes n times spawnInterval
            // before the between-wave delay.
            yield return new WaitForSeconds(wave.spawnInterval); // 等待下一位敌人的生成
        }

        isSpawning = false; // 生成完毕，重置状态
    }

    private void SpawnEnemy(GameObject enemyPrefab)
    {
        // 在指定的生成点生成敌人
        Instantiate(enemyPrefab, spawnPoint.position+new Vector3(0f,1f,0f), Quaternion.identity);
    }
}
