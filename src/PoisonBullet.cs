/*
 * Bullet whose hit adds five poison ticks of 20 percent of its damage, so 2 per tick at damage 10.
 */
using UnityEngine;

public class PoisonBullet : Bullet
{
    protected override void ApplyEffect(Enemy enemy)
    {
        enemy.ApplyPoison(damage * 0.2f, 5f);
    }
}
