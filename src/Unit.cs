/*
 * Area attacker that, every attackSpeed seconds, damages every collider tagged "Enemy" within
 * attackRange by attackPower.
 */
using UnityEngine;

public class Unit : MonoBehaviour
{
    public int attackPower = 10;  // 攻击力
    public float attackRange = 5f;  // 攻击范围
    public float attackSpeed = 1f;  // 攻击间隔（秒）
    private float attackCooldown = 0f;  // 攻击冷却时间

    void Update()
    {
        // 如果攻击冷却时间结束，进行攻击
        attackCooldown -= Time.deltaTime;
        // The cooldown starts at 0, so the first attack comes on the first frame. Afterwards
        // attackSpeed 1 gives one attack per second, and any overshoot past zero is dropped.
        if (attackCooldown <= 0f)
        {
            AttackEnemiesInRange();  // 进行攻击
            attackCooldown = attackSpeed; // 攻击速度控制
        }
    }

    void AttackEnemiesInRange()
    {
        // 获取攻击范围内的所有敌人
        Collider2D[] hitEnemies = Physics2D.OverlapCircleAll(transform.position, attackRange);

        foreach (Collider2D enemy in hitEnemies)
        {
            if (enemy.CompareTag("Enemy"))  // 敌人使用 "Enemy" 标签
            {
                // 减少敌人的血量
                enemy.GetComponent<Enemy>().TakeDamage(attackPower);
            }
        }
    }
}
