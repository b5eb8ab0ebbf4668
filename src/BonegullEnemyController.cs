/*
 * Extends the seagull dive by spawning an enemy bullet from the bird's center each time a drill
 * starts.
 */
using UnityEngine;
using Mirror;

public class BonegullEnemyController : SeagullEnemyController
{
    [Header("Bonegull References")]
    [SerializeField] protected EnemyContentObject enemyBulletContentObject;

    protected override void DrillAction()
    {
        base.DrillAction();

        // Get enemy bullet content
        EnemyBulletController enemyBullet = PoolManager.Instance.GetEnemyBulletPool().Spawn(centerTransform.position).GetComponent<EnemyBulletController>();
        enemyBullet.SetEnemyContentObject(enemyBulletContentObject);
        // The bullet flies opposite the dive; an aim of 30 fires at 210.
        enemyBullet.Activate(isServer, aimAngle + 180);

    }
}
