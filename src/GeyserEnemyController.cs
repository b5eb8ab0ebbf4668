/*
 * Acts as a fixed hazard that shows a warning for 1.5 s and then erupts. It grows its sprite,
 * shakes the camera and opens a 1 s window in which it destroys rafts, then fades and shrinks
 * before dying. A coroutine chain started in Activate drives the whole cycle, and Update only
 * forwards geyserState to the animator. Collisions other than rafts are ignored.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class GeyserEnemyController : EnemyController {
	[Header("Geyser References")]
	[SerializeField] private GeyserState geyserState;
	[SerializeField] private GeyserAnimatorController geyserAni;

	[Header("Tweens")]
	[SerializeField] protected Ease growEase, shrinkEase;
	[SerializeField] protected float growTime = 0.25f, shrinkTime = 0.25f;

	// Geyser
	private const float GEYSER_STRIKE_TIME = 1.5f, GEYSER_LINGER_TIME = 1.0f;
	private const float GEYSER_CAMERA_SHAKE = 0.6f;

	// ------------------
	// ACTIVATION METHODS
	// ------------------
	protected override void Awake() {
		base.Awake();
	}

	public override void Activate() {
		base.Activate();

		// The geyser stays harmless during the warning. GeyserStrike turns damage and the hitbox
		// on.
		canDamagePlayers = false;
		hitbox.enabled = false;

		// Sprite
		sr.color = Color.white;
		srTrans.localScale = Vector3.one;

		// Animator reset
		geyserAni.DisableMainSprites();
		geyserAni.SetupGeyserSpriteContent();

		// Setup
		StartCoroutine(WarningFlash());
	}

	// -----------
	// ENEMY LOGIC
	// -----------
	protected override void Update() {
		// The base Update is not called, so each frame only pushes the state to the animator.
		if(setup) {
			// Geyser State
			geyserAni.SetAniState(geyserState);
		}
	}

	protected override void MovementLogic() {
		// Geyser can't move
		rb.velocity = Vector2.zero;
	}

	// ------------
	// COLLISION LOGIC
	// ------------
	protected override void OnTriggerStay2D(Collider2D _other) {
		// Only contacts with the hitbox itself count, not with other colliders on the object.
		if(hitbox != null && hitbox.IsTouching(_other)) {
			TriggerCollisionDetected(_other);
		}
	}
	
	protected override void TriggerCollisionDetected(Collider2D _other) {
		// Only check for rafts
		CheckForRaftCollide(_other);
	}
	
	protected override void RaftCollide(RaftController _raft) {
		// canDamagePlayers marks the strike window here, so rafts are destroyed only while the
		// geyser is erupting.
		if(isServer && enemyContentObject.DestroyRafts && canDamagePlayers) {
			_raft.DestroyRaft(this, enemyContentObject.FullDestroyMetalRaft);
			raftsDestroyed++;
		}
	}

	// ------------
	// GEYSER LOGIC
	// ------------
	private IEnumerator WarningFlash() {
		geyserState = GeyserState.Warning;
		yield return CoolFunctions.GetWait(GEYSER_STRIKE_TIME);
		StartCoroutine(GeyserStrike());
	}

	private IEnumerator GeyserStrike() {
		// Play sound
		geyserAni.PlayGeyserSound(centerTransform);

		// Setup geyser
		srTrans.DOKill();
		srTrans.localScale = Vector3.zero;

		srTrans.DOScale(Vector3.one, growTime).SetEase(growEase);

		// Damage turns on halfway through the grow tween rather than at its end.
		yield return CoolFunctions.GetWait(growTime * 0.5f);

		// Camera shake
		GameManager.Instance.GetMainCamera().CameraShake(GEYSER_CAMERA_SHAKE);
		
		// Can now hit
		geyserState = GeyserState.Idle;
		canDamagePlayers = true;
		canDamageRafts = true;
		hitbox.enabled = true;

		yield return CoolFunctions.GetWait(GEYSER_LINGER_TIME);

		// Can no longer damage player
		hitbox.enabled = false;
		sr.DOKill();
		sr.color = Color.white;
		sr.DOFade(0.0f, shrinkTime).SetEase(shrinkEase);
		srTrans.DOKill();
		srTrans.localScale = Vector3.one;
		// Death happens only after the shrink tween completes.
		srTrans.DOScale(Vector3.zero, shrinkTime).SetEase(shrinkEase).OnComplete(() =>
			FinishGeyser()
		);
	}

	private void FinishGeyser() {
		EnemyDie(true);
	}
}
