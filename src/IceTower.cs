/*
 * Built tower that fires an IceBullet at the nearest in-range enemy each time its attackSpeed
 * cooldown allows.
 */
using UnityEngine;

public class IceTower : Tower
{
    public GameObject icebulletPrefab; // 子弹预制体
    public override void Attack()
    {
        base.Attack();
        // For example, attackSpeed 0.5 means at most one shot every 2 seconds, timed from the last
        // shot actually fired.
        if (Time.time - lastAttackTime >= 1f / attackSpeed)
        {
            Enemy target = FindClosestEnemy();
            if (target != null && isBuilt)
            {
                GameObject bullet = Instantiate(icebulletPrefab, transform.position, Quaternion.identity);
                bullet.GetComponent<IceBullet>().SetTarget(target);
                lastAttackTime = Time.time;
            }
        }
    }
    void Update()
    {
        Attack();
    }
}
