/*
 * Steers the enemy's NavMeshAgent toward the child named "target" under the "Point" object. On
 * touching a collider tagged "target", a living enemy costs the player one health, leaves the
 * alive count and destroys itself.
 */
using UnityEngine;
using UnityEngine.AI;

public class EnemyAI : MonoBehaviour
{
    public Transform target;
    private NavMeshAgent agent;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        target = GameObject.Find("Point").transform.Find("target");
    }

    void Update()
    {
        if (target != null)
        {
            agent.SetDestination(target.position);
        }
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        // 死亡动画中的敌人已结算过，不再计数
        if (other.tag == "target" && GetComponent<Enemy>().currentHealth > 0)
        {
            // 固定碰到目标造成一点伤害
            GameManager.Instance.TakeDamage(1); // 依次减少1点血量
            EnemyManager.Instance.EnemyDied();
            Destroy(gameObject);
        }
    }
}
