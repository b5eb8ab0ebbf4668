/*
 * On death, plays a spike sound. On the server it fires spikes through an RPC, passing whether
 * more than one split remains and a size factor from the shrink-ray trinket.
 */
using UnityEngine;

public class PufferfishEnemyController : FishEnemyController {
	[Header("Pufferfish Values")]
	[SerializeField] private FMODAudio audioSpikePoof;

	public override void Activate() {
		base.Activate();
	}
	
	public override void ExtraDeathEffect() {
		// Sounds
		audioSpikePoof.PlaySpacialInstance(centerTransform);

		// Server Only
		if(isServer) {
			float sizeMultiplier = 1.0f;
			if(TrinketManager.CheckToShrinkRay()) {
				sizeMultiplier = TrinketManager.SHRINK_RAY_SCALE;
			}
			PoolManager.Instance.RpcPufferfishSpikeShoot(centerTransform.position, splitOnDeath > 1, sizeMultiplier);
		}
	}
}
