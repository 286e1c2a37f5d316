/*
 * Homing projectile that moves toward the enemy given by SetTarget each frame, then on arrival
 * deals damage, runs the ApplyEffect hook that subclasses override, and destroys itself.
 */
using UnityEngine;


public class Bullet : MonoBehaviour
{
    public float speed = 10f;
    public float damage = 10f;
    protected Enemy target;

    public void SetTarget(Enemy newTarget)
    {
        target = newTarget;
    }

    void Update()
    {
        // Unity's overloaded equality makes a destroyed enemy compare equal to null, so a bullet
        // whose target died vanishes instead of flying on.
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }

        MoveTowardsTarget();
    }

    protected virtual void MoveTowardsTarget()
    {
        Vector3 direction = (target.transform.position - transform.position).normalized;
        transform.position += direction * speed * Time.deltaTime;

        if (Vector3.Distance(transform.position, target.transform.position) < 0.1f)
        {
            HitTarget();
        }
    }

    protected virtual void HitTarget()
    {
        if (target != null)
        {
            target.TakeDamage(damage);
            ApplyEffect(target);
        }
        Destroy(gameObject);
    }

    protected virtual void ApplyEffect(Enemy enemy)
    {
        // 基类什么都不做
    }
}
