/*
 * Tower that, once built, checks every frame whether its cooldown has passed and then fires a
 * FireBullet at the nearest enemy in range.
 */
using UnityEngine;

public class FlameTower : Tower
{
    public GameObject firebulletPrefab; // 子弹预制体
    public override void Attack()
    {
        base.Attack();
        // For example, attackSpeed 2 allows a shot every 0.5 seconds. The cooldown restarts only
        // when a shot is actually fired.
        if (Time.time - lastAttackTime >= 1f / attackSpeed)
        {
            Enemy target = FindClosestEnemy();
            if (target != null && isBuilt)
            {
                GameObject bullet = Instantiate(firebulletPrefab, transform.position, Quaternion.identity);
                bullet.GetComponent<FireBullet>().SetTarget(target);
                lastAttackTime = Time.time;
            }
        }
    }
    void Update()
    {
        Attack();
    }
}
