/*
 * A networked boss that drops in from the top of the screen, then patrols sideways around a fixed
 * height. On the server it repeats a cycle: a laughing Idle, an Open state that lobs soda bottles
 * at players or raft tiles, then a Close state. Its current health picks a phase, and each phase
 * sets how fast it moves and shoots. The server owns the movement and the state. Clients get the
 * state through a SyncVar and feed it to the animator, and they hear the sounds through a
 * ClientRpc.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class CoolerBossController : EnemyController {
	//REFERENCES
	[Header("References")]
	[SerializeField] CoolerAnimatorController coolerAni = null;
	[SerializeField] Transform shootPoint = null;
	[SerializeField] SpriteRenderer shadowSprite = null;

	//AUDIO
	[Header("Audio")]
	[SerializeField] FMODAudio audioClose = null;
	[SerializeField] FMODAudio audioOpen = null;
	[SerializeField] FMODAudio audioLaugh = null;

	//OTTER VALUES
	[Header("Otter Values")]
	[SyncVar] [SerializeField] CoolerState coolerState = CoolerState.Entrance;
	const float TRANSITION_TIME = 0.5f;
	const float WATER_TRANSITION_TIME = 0.75f;
	const float ENTRANCE_TIME = 2f;
	const float ENTRANCE_SPEED = 10f;

	float maxDistance = 10f;
    /// <summary>
    /// Zero means the position has not been worked out yet. Activate resets it, and MovementLogic
    /// then sets it two units below the top-center boss spawn point.
    /// </summary>
    Vector3 bossTopPos = Vector3.zero;
	Vector2 facingDirection = Vector2.zero;
	int phase = 1;
	float idleTime = 1f;
	float shotSpeed = 4f;
	float shootTime = 4f;
	int amountToShoot = 5;
	const float BOSS_TOP_CENTER_OFFSET = 2.25f;
	const float DISTANCE_FROM_Y_POS = 0.25f;

	protected override void Awake() {
		base.Awake();
	}

	public override void Activate() {
		base.Activate();

		// The state cycle starts only on the server, and the coroutines chain into each other from
		// here.
		if(isServer)
			StartCoroutine(Entrance());

        bossTopPos = Vector3.zero;
		shadowSprite.color = Singleton<MainManager>.Instance.GetShadowColor();
		maxDistance = GameManager.Instance.GetRaftScreenWidth() * 0.75f;
    }

	protected override void Update() {
		if(setup) {
			FlashLogic();
			SortingOrderUpdate();
			BossAirDropKickLogic();
			PhaseLogic();
			ThirdEyeLogic();
		}

		coolerAni.SetAniState(coolerState);
	}

	/// <summary>
	/// This runs every frame, so stats follow health as soon as it changes. With healthMax 300: 200
	/// ≤ 201 gives phase 2, and 99 ≤ 99 gives phase 3. The phase also sets how many bottles each
	/// volley fires.
	/// </summary>
	void PhaseLogic() {
		if(health <= healthMax * 0.33) {
			//Phase 3
			phase = 3;
			idleTime = 1f;
			shootTime = 0.75f;
			shotSpeed = 60f;
			speed = 8f;
			amountToShoot = 14;
			return;
		}
		else if(health <= healthMax * 0.67) {
			//Phase 2
			phase = 2;
			idleTime = 1.5f;
			shootTime = 1.25f;
			shotSpeed = 40f;
			speed = 4f;
			amountToShoot = 9;
			return;
		}
		else {
			//Phase 1
			phase = 1;
			idleTime = 2f;
			shootTime = 1.75f;
			shotSpeed = 20f;
			speed = 2f;
			amountToShoot = 5;
			return;
		}
	}

	protected override void MovementLogic() {
		if(bossTopPos == Vector3.zero)
			bossTopPos = GameManager.Instance.GetEnemySpawnController().GetTopCenterBossSpawnPoint().position + (Vector3.down * 2f);

		if(isServer) {
			// During Entrance it falls at ENTRANCE_SPEED until it is within 2.25 above bossTopPos.
			// From then on it patrols even if the state is still Entrance.
			if(coolerState == CoolerState.Entrance && rb.position.y > bossTopPos.y + BOSS_TOP_CENTER_OFFSET) {
				rb.velocity = Vector2.down * ENTRANCE_SPEED;
				return;
			}

			if(coolerState != CoolerState.Death) {
				rb.velocity = (facingRight ? Vector2.right : Vector2.left) * GetFullSpeed(FullSpeedType.NoMod, speed);

				//Y Pos ADJUSTMENT
				if(rb.position.y > bossTopPos.y + DISTANCE_FROM_Y_POS)
					rb.velocity += Vector2.down * GetFullSpeed(FullSpeedType.NoMod, speed);
				else if(rb.position.y < bossTopPos.y - DISTANCE_FROM_Y_POS)
					rb.velocity += Vector2.up * GetFullSpeed(FullSpeedType.NoMod, speed);

				//Fliping Logic
				if(facingRight && rb.position.x > GameManager.Instance.GetRaftScreenWidth() || !facingRight && rb.position.x < -GameManager.Instance.GetRaftScreenWidth())
					facingRight = !facingRight;
			}
			else
				rb.velocity = Vector2.zero;
		}
	}

	[Server]
	IEnumerator Entrance() {
		SetCoolerState(CoolerState.Entrance);
		// The total delay before the first Idle is 2 s plus the 0.75 s in BackToIdle.
		yield return CoolFunctions.GetWait(ENTRANCE_TIME);
		StartCoroutine(BackToIdle());
	}

	IEnumerator BackToIdle() {
		yield return CoolFunctions.GetWait(WATER_TRANSITION_TIME);

		SetCoolerState(CoolerState.Idle);
		RpcPlayCoolerSound(CoolerState.Idle);
		// idleTime is read after the Idle state is set, so the current phase decides it.
		yield return CoolFunctions.GetWait(idleTime);

		if(isServer)
			ChooseAction();
	}

	[Server]
	void ChooseAction() {
		CmdShoot();
	}

	[Server]
	void CmdShoot() {
		SetCoolerState(CoolerState.Open);
		RpcPlayCoolerSound(CoolerState.Open);
		StartCoroutine(Shoot());
	}

	[Server]
	IEnumerator Shoot() {
		// The loop condition is checked again on every pass, so a phase change mid-attack changes
		// the count. Phase 1 fires 5 volleys of 1 bottle each, 1.75 s apart. Phase 3 fires 14
		// volleys of 3 bottles each, 0.75 s apart.
		for(int i = 0; i < amountToShoot; i++) {
			yield return CoolFunctions.GetWait(shootTime);

			for(int j = 0; j < phase; j++) {
				float scale = 1f;
				if(TrinketManager.CheckToShrinkRay())
					scale = TrinketManager.SHRINK_RAY_SCALE; //The TRINKET! it makes the bottles smaller

				facingDirection = centerTransform.position - enemyTarget.position;
				facingDirection = new Vector2(facingDirection.x, -facingDirection.y).normalized;

				Transform playerTrans;
				// There is an even chance of aiming at a random player or at a random raft tile.
				if(CoolFunctions.RandomBoolean())
					playerTrans = GenerateRandomPlayerTarget();
				else
					playerTrans = RaftManager.Instance.GetRandomRaftTransform();

				// Strong bottles appear only after the first loop, and then only when the roll
				// lands above 6 out of 10, roughly 40% of shots.
				if(GameManager.Instance.LoopCount > 0 && Random.Range(0f, 10f) > 6f)
					StrongShootAction(playerTrans, shotSpeed, scale);
				else
					WeakShootAction(playerTrans, shotSpeed, scale);
			}
		}

		yield return CoolFunctions.GetWait(TRANSITION_TIME);

		SetCoolerState(CoolerState.Close);
		RpcPlayCoolerSound(CoolerState.Close);
		yield return CoolFunctions.GetWait(TRANSITION_TIME);

		StartCoroutine(BackToIdle());
	}

	[Server]
	void WeakShootAction(Transform _playerTrans, float _speed, float _scale) {
		// The bottle is taken from the pool at the muzzle and network-spawned so clients see it.
		// It is then set airborne and told to jump to the target's position at this moment.
		SodaBottleEnemyController trap = PoolManager.Instance.GetSodaBottlePool().Spawn(shootPoint.position).GetComponent<SodaBottleEnemyController>();
		NetworkServer.Spawn(trap.gameObject);
		trap.SetupSpawnValues(GameManager.Instance.GetEnemySpawnController().GenerateNewEnemyIndex(), GameManager.Instance.WaveNumber, false);
		trap.SetSodaBottleState(SodaBottleState.Air);
		trap.SetScale(_scale);
		trap.SetSpeed(_speed);
		trap.SetJump(_playerTrans.position);
	}

	[Server]
	void StrongShootAction(Transform _playerTrans, float _speed, float _scale) {
		SodaBottleEnemyController trap = PoolManager.Instance.GetStrongSodaBottlePool().Spawn(shootPoint.position).GetComponent<SodaBottleEnemyController>();
		NetworkServer.Spawn(trap.gameObject);
		trap.SetupSpawnValues(GameManager.Instance.GetEnemySpawnController().GenerateNewEnemyIndex(), GameManager.Instance.WaveNumber, false);
		trap.SetSodaBottleState(SodaBottleState.Air);
		trap.SetScale(_scale);
		trap.SetSpeed(_speed);
		trap.SetJump(_playerTrans.position);
	}

	[ClientRpc]
	void RpcPlayCoolerSound(CoolerState _state) {
		switch(_state) {
			case CoolerState.Close:
				audioClose.PlaySpacialInstance(centerTransform);
				break;
			case CoolerState.Open:
				audioOpen.PlaySpacialInstance(centerTransform);
				break;
			case CoolerState.Idle:
				audioLaugh.PlaySpacialInstance(centerTransform);
				break;
		}
    }

	/// <summary>
	/// Only writes made on the server reach clients through the SyncVar.
	/// </summary>
	public void SetCoolerState(CoolerState _state) {
		coolerState = _state;
	}

	protected override void SpriteFlipUpdate() {
		sr.flipX = !facingRight;
	}

}
