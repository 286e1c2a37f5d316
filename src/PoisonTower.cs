/*
 * Built tower that shoots a PoisonBullet at the nearest enemy within range whenever its cooldown
 * has passed, checked every frame.
 */
using UnityEngine;

public class PoisonTower : Tower
{
    public GameObject poisonbulletPrefab; // 子弹预制体
    public override void Attack()
    {
        base.Attack();
        // For example, attackSpeed 4 allows one shot every 0.25 seconds. Frames with no target in
        // range do not reset the timer.
        if (Time.time - lastAttackTime >= 1f / attackSpeed)
        {
            Enemy target = FindClosestEnemy();
            if (target != null && isBuilt)
            {
                GameObject bullet = Instantiate(poisonbulletPrefab, transform.position, Quaternion.identity);
                bullet.GetComponent<PoisonBullet>().SetTarget(target);
                lastAttackTime = Time.time;
            }
        }
    }
    void Update()
    {
        Attack();
    }
}
