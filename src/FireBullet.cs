/*
 * Bullet whose damage is set to 15 at Start and whose hit adds three poison ticks of 4.5 each.
 */
using UnityEngine;

public class FireBullet : Bullet
{

    void Start()
    {
        damage = 15f;
    }

    protected override void ApplyEffect(Enemy enemy)
    {
        enemy.ApplyPoison(damage * 0.3f, 3f);
    }
}
