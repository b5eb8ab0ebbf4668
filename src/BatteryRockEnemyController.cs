/*
 * Rock enemy whose extra death effect, run only on the server, sends a shock explosion RPC from
 * its center.
 */
using DG.Tweening;
using Mirror;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class BatteryRockEnemyController : RockEnemyController
{
    public override void ExtraDeathEffect()
    {
        if (isServer)
            PoolManager.Instance.RpcShockExplosion(centerTransform.position, 1f, StatusEffectParentType.All);
    }
}
