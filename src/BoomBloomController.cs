/*
 * Spawns an explosion once per activation and then returns itself to its prefab pool. Activate
 * must run before each reuse, because it resets the exploded flag, the animation frame, the local
 * transform and the player index that Explode passes on as the explosion's owner.
 */
using FMODUnity;
using JamesFrowen.Spawning;
using Mirror;
using UnityEngine;

public class BoomBloomController : MonoBehaviour
{
	#region VALUES
	[Header("Boom Bloom")]
	[SerializeField] private PrefabPoolBehaviour prefabPoolBehaviour;
	[SerializeField] private WeaponContentObject explosionContent;
	[SerializeField] private BoomBloomAnimatorController boomBloomAni;
	/// <summary>
	/// Guards Explode so that repeated calls within one activation produce only one explosion and
	/// one unspawn.
	/// </summary>
	[SerializeField] private bool boomBloomExploded = false;
	#endregion

	#region VARIABLES
	private bool localPlayer;
	private int playerIndex = -1;
	#endregion

	#region FUNCTIONS
	public void Explode()
	{
		if (!boomBloomExploded)
		{
			boomBloomExploded = true;
			// The owner index is whatever the last Activate set, or -1 if Activate never ran.
			PoolManager.Instance.CallExplosion(explosionContent, transform.position, false, playerIndex);
			PoolDestroySelf();
		}
	}

	public void Activate(int _playerIndex, float _scale = 1)
	{
		SetPlayerIndex(_playerIndex);
		boomBloomAni.ResetFrame();
		boomBloomExploded = false;
		// Zeroing the local position places the bloom at its parent's origin each time it is
		// reused from the pool.
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one * _scale;
	}

	protected void PoolDestroySelf()
	{
		prefabPoolBehaviour.Unspawn();
	}

	public bool GetBoomBloomExploded()
	{
		return boomBloomExploded;
	}

	private void SetPlayerIndex(int _playerIndex)
	{
		playerIndex = _playerIndex;
	}

	private void SetLocalPlayer(bool _localPlayer)
	{
		localPlayer = _localPlayer;
	}
	#endregion
}
