/*
 * Enemy health and status effects. Start copies the inspector health into maxHealth and
 * currentHealth. TakeDamage lowers currentHealth, and on the killing hit it pays gold and calls
 * Die, which plays the death animation, reports the death to EnemyManager and destroys the object
 * after the clip length. Poison and freeze run as coroutines that call TakeDamage or change the
 * NavMeshAgent speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
public class Enemy : MonoBehaviour
{
    private NavMeshAgent agent;
    private Animator animator;
    public float health = 100f;
    private float maxHealth = 100f;
    public float startspeed = 5f;
    public Image hpFill;
    public int money = 10; // 击杀该敌人获得的金钱
    public float currentHealth; // 当前血量
    void Start()
    {
        animator = GetComponent<Animator>(); // 获取Animator
        agent = GetComponent<NavMeshAgent>();
        agent.speed = startspeed; // 设置敌人移动速度
        maxHealth = health;
        currentHealth = maxHealth;
    }
    void Update()
    {
        // For example, 30 of 100 health shows a 0.3 fill.
        hpFill.fillAmount = currentHealth /maxHealth;
    }
    public void TakeDamage(float damage)
    {
        if (currentHealth <= 0) return; // 已死亡则不再结算
        currentHealth -= damage;
        if (currentHealth <= 0)
        {
            GameManager.Instance.AddGold(money); // 击杀后给玩家加钱
            Die();
        }

    }

    public void Die()
    {
        animator.SetTrigger("Die"); // 触发死亡动画
        EnemyManager.Instance.EnemyDied();
        StartCoroutine(DestroyAfterAnimation());
    }

    IEnumerator DestroyAfterAnimation()
    {

        float deathAnimationLength = animator.GetCurrentAnimatorStateInfo(0).length; // 获取当前动画的长度
        yield return new WaitForSeconds(deathAnimationLength); // 等待动画完成
        Destroy(gameObject); // 删除敌人
    }

    public void ApplyPoison(float damage, float duration)
    {
        StartCoroutine(PoisonCoroutine(damage, duration));
    }

    private IEnumerator PoisonCoroutine(float damage, float duration)
    {
        float elapsed = 0f;
        // Counts whole seconds with the first tick at once: a duration of 3 gives hits at 0, 1 and
        // 2 seconds, and 2.5 also gives three hits.
        while (elapsed < duration)
        {
            TakeDamage(damage);
            yield return new WaitForSeconds(1f);
            elapsed++;
        }
    }

    public void Freeze(float duration, float rate)
    {
        StartCoroutine(FreezeCoroutine(duration, rate));
    }

    private IEnumerator FreezeCoroutine(float duration, float rate)
    {
        // rate is a speed multiplier, so 0.5 with startspeed 5 gives 2.5. When the wait ends,
        // speed is reset to startspeed, not to the value it had before.
        agent.speed = startspeed * rate;
        yield return new WaitForSeconds(duration);
        agent.speed = startspeed;
    }
}
