using UnityEngine;
using Mirror;

#region Main Class
/*
 * SUPER PIRATE CAPTAIN ENEMY CONTROLLER
 * CREATED: 26/01/2022
 * UPDATED: N/A
*/
#endregion

#region Sub Classes
#endregion

public class SuperPirateCaptainEnemyController : PirateCaptainEnemyController
{
    //Spawn SUPER SHOOTER's bullets (x3)
    [ClientRpc] protected override void RpcPirateShoot(Vector2 _pos, float _angle, float _scale) //NOTE: positions are taken from gun visual's position, so I'm spawning it here instead of the shoot loop
    {
        PirateMuzzleFlash(_angle);
        audioShoot.PlaySpacialInstance(centerTransform);

        // Three bullets are fired at -30, 0 and +30 degrees from the locked aim. The muzzle flash
        // and sound still play only once.
        for (int i = -1; i <= 1; i++)
        {
            EnemyBulletController _ins = PoolManager.Instance.GetEnemyBulletPool().Spawn(_pos).GetComponent<EnemyBulletController>();
            _ins.SetEnemyContentObject(enemyBulletContentObject);

            _ins.Activate(isServer, _angle + (i * 30), _scale);
        }
    }

    protected override void CreatePirateShootWarningLine(float _angle)
    {
        createdWarningShootLine = true;

        // The warning lines use the same three offsets as the shots, so each line matches a
        // bullet.
        for (int i = -1; i <= 1; i++)
        {
            CreateShootWarningLine(shootWarningPoint.position, _angle + (i * 30), 0.35f, 0.075f);
        }
    }
}
