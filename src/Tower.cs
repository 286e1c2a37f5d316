/*
 * TowerAsset ties a name to a button sprite and a prefab for GameManager lookups. Tower is the
 * base component whose price, range, fire rate and build flag the subclasses read when choosing
 * and shooting a target.
 */
using UnityEngine;

[System.Serializable]
public class TowerAsset
{
    public string towerName;
    public Sprite towerImage;
    public GameObject projectprefab;
}

[System.Serializable]
public class Tower : MonoBehaviour
{
    public int id;
    public string towername; // 塔名
    public int price; // 价格
    public float range; // 范围
    public float attackSpeed; // 攻击速度
    protected float lastAttackTime;
    public bool isBuilt;
    // 寻找最近的敌人
    public Enemy FindClosestEnemy()
    {
        // Only objects tagged "Enemy" count, and an exact tie keeps the first one found. With
        // range 3 and enemies at 2 and 4, the one at 2 is picked; with none in range, it returns
        // null.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        Enemy closestEnemy = null;
        float closestDistance = Mathf.Infinity;

        foreach (GameObject enemyObject in enemies)
        {
            float distance = Vector3.Distance(transform.position, enemyObject.transform.position);
            if (distance < closestDistance && distance <= range)
            {
                closestEnemy = enemyObject.GetComponent<Enemy>();
                closestDistance = distance;
            }
        }

        return closestEnemy;
    }

    public virtual void Attack()
    {

    }
}
