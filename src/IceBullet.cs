/*
 * Bullet whose hit also halves the enemy's move speed for two seconds.
 */
using UnityEngine;

public class IceBullet : Bullet
{


    protected override void ApplyEffect(Enemy enemy)
    {
        enemy.Freeze(2f,0.5f);
    }
}
