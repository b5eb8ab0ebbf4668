/*
 * Adds a timed shock to the jumping fish in place of constant contact damage. When it is low
 * enough and a helper or its target is within 3 units, damage turns on for 0.4 s, followed by a
 * 0.4 s cooldown. While shocking it stops rotating and the server pauses its jump. Each frame it
 * switches between action and idle art and between big and normal sizes.
 */
using System.Collections;
using UnityEngine;

public class JellyfishEnemyController : FishEnemyController {
	[Header("Jellyfish References")]
	[SerializeField] private SpriteRenderer jellyShock;
	[SerializeField] private FMODAudio audioJellyShock;

	private Transform jellyShockTrans;
	private const float DISTANCE_TO_SHOCK = 3.0f;
	private bool canShock = true;
	private const float SHOCK_TIME = 0.4f;
	private bool helperInRange;

	protected void Start() {
		jellyShockTrans = jellyShock.transform;
	}

	protected override void Update() {
		base.Update();

		// A split scale of 2 or more uses the big art and a full-size shock effect.
		if(splitScale >= 2) {
			sr.sprite = canDamagePlayers ? enemyContentObject.BigActionSprite : enemyContentObject.BigSprite;
			jellyShockTrans.localScale = Vector3.one;
		} else {
			sr.sprite = canDamagePlayers ? enemyContentObject.ActionSprite : enemyContentObject.MainSprite;
			jellyShockTrans.localScale = Vector3.one * 0.5f;
		}
		jellyShock.enabled = canDamagePlayers && !underWater;
	}

	protected override void ResetValues(bool _unspawn) {
		canShock = true;
		// A reused jellyfish starts harmless, with no helper in range and its shock ready.
		canDamagePlayers = false;
		helperInRange = false;

		base.ResetValues(_unspawn);
	}

	protected override void TriggerCollisionDetected(Collider2D _other) {
		base.TriggerCollisionDetected(_other);

		if(gameObject.activeSelf && _other.CompareTag("Helper")) {
			helperInRange = true;
		}
	}
	
	protected override void OnTriggerExit2D(Collider2D _other) {
		base.OnTriggerExit2D(_other);

		if(gameObject.activeSelf && _other.CompareTag("Helper")) {
			helperInRange = false;
		}
	}

	// -----------------
	// JELLY SHOCK LOGIC
	// -----------------
	private IEnumerator JellyShock() {
		audioJellyShock.PlaySpacialInstance(centerTransform);

		canDamagePlayers = true;
		canShock = false;
		yield return CoolFunctions.GetWait(SHOCK_TIME);
		canDamagePlayers = false;
		yield return CoolFunctions.GetWait(SHOCK_TIME);
		canShock = true;
	}

	// -------------
	// DAMAGE LOGIC
	// -------------
	protected override void DamageLogic() {
		// Only the player damage flag is touched here, and raft damage stays as it was.
		if(height > 0.6f) {
			canDamagePlayers = false;
		} else {
			// Checking !canDamagePlayers keeps a shock from restarting while one is already
			// running.
			if(canShock && !canDamagePlayers && (helperInRange || (enemyTarget != null && CoolFunctions.SmartDistance(centerTransform.position, enemyTarget.position) <= DISTANCE_TO_SHOCK))) {
				StartCoroutine(JellyShock());
			}
		}
	}

	protected override void RotateLogic() {
		if(!canDamagePlayers) {
			base.RotateLogic();
		}
	}

	protected override void JumpFallLogic() {
		// Pausing the jump freezes jumpTime, so the fish hovers in place while it shocks.
		if(!canDamagePlayers) {
			base.JumpFallLogic();
		}
	}
}
