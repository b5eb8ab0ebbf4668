/*
 * Runs a networked fish enemy that waits underwater and then jumps in arcs toward its target. The
 * server makes the jump decisions and syncs height, rotation speed, the underwater timer and the
 * underwater flag. MovementLogic counts timeUnderWater down, then SetJump picks a direction and
 * landing point. JumpFallLogic advances jumpTime to move the body and compute height from a curve,
 * and FinishJumpLogic either sinks the fish or chains another jump when a raft is below. Sprite
 * lift, rotation and the shadow's offset and scale all follow the synced height. Fish with splits
 * left spawn two smaller copies on death and resize them through an RPC.
 */
using UnityEngine;
using Mirror;

public class FishEnemyController : EnemyController {
	[Header("Fish References")]
	[SerializeField] protected FishMovementObject fishMovementObject;
	[SerializeField] protected Transform fishTrans;
	[SerializeField] private ParticleSystem waterBubbleEffect;
	[SerializeField] private Transform waterBubbleEffectTrans;

	[Header("Shadow")]
	[SerializeField] protected SpriteRenderer shadowSprite;
	[SerializeField] protected Transform shadowTrans;
	[SerializeField] protected SpriteMask shadowMask;

	[Header("Fish Values")]
	[SerializeField, SyncVar] protected float height;
	/// <summary>
	/// Server-owned local offset of fishTrans, moved by knockback and copied onto clients in
	/// FixedUpdate.
	/// </summary>
	[SerializeField, SyncVar] protected Vector2 fishTransPos = Vector2.zero;
	[SerializeField] protected Vector2 bigSplitHitboxScale = new Vector2(2.5f, 2.5f);

	[Header("FMOD Audio")]
	[SerializeField] protected FMODAudio audioFishFlop;
	[SerializeField] protected FMODAudio audioPlop;
	[SerializeField] protected FMODAudio audioSplash;

	// Network
	[SyncVar] protected float rotSpeed;
	[SyncVar] protected float timeUnderWater;
	/// <summary>
	/// The hook plays splash or plop effects on each change. While this is true, sprites, hitbox
	/// and hurtbox are disabled in Update.
	/// </summary>
	[SyncVar(hook = nameof(ToggleUnderwater))] protected bool underWater = true;

	// Logic
	protected float jumpRate;
	/// <summary>
	/// Counts up toward jumpRate, so jumpTime / jumpRate is the progress through the current jump.
	/// </summary>
	[Range (0.0f, 1.0f)] protected float jumpTime;
	protected float currentJumpSpeed;
	/// <summary>
	/// Scales the peak height. ShadowUpdate also uses it to normalise the shadow's growth.
	/// </summary>
	protected float jumpHeightMultiplier = 2.0f;
	protected float currentJumpDirection;
	/// <summary>
	/// Start point of the current jump. SetJump copies the previous posTo into it, so chained jumps
	/// begin where the last one was aimed.
	/// </summary>
	protected Vector2 pos;
	protected Vector2 posTo;
	protected Vector2 targetPosition = Vector2.zero;

	public override void Activate() {
		height = 0.0f;
		rotSpeed = 0.0f;

		jumpRate = 0.0f;
		jumpTime = 0.0f;
		currentJumpSpeed = 0.0f;
		currentJumpDirection = 0.0f;

		fishTransPos = Vector2.zero;
		fishTrans.localPosition = fishTransPos;
		// Starting pos and posTo at the same point makes the first jump start from the spawn
		// position.
		pos = fishTrans.position;
		posTo = fishTrans.position;

		shadowSprite.color = Singleton<MainManager>.Instance.GetShadowColor();

		// The fish begins hidden and harmless underwater until its timer lets it jump.
		SetUnderwater(true);
		ToggleSprite(!underWater);
		SetupRepeatingWaterEffect(0.25f);

		if(!isBossMaster) {
			ResetSplitFishValues();
		}

		// Add level tokens
		if(isServer && splitOnDeath > 0) {
			GameManager.Instance.AddEnemyTokensLeftToKill(4);
		}

		base.Activate();

		// Boss Game Over
		randomGameOverDirection *= 40.0f;
	}

	// ------------
	// UPDATE LOGIC
	// ------------
	protected override void Update() {
		base.Update();

		if(setup) {
			DamageLogic();
			ToggleSprite(!underWater);
			hitbox.enabled = !underWater;
			hurtbox.enabled = !underWater;
		}
	}

	protected override void FixedUpdate() {
		base.FixedUpdate();

		// Fix the fish transform to be the same on clients as well
		if(!isServer) {
			// Clients overwrite their local offset with the synced one, because knockback only
			// runs on the server.
			fishTrans.localPosition = fishTransPos;
		}
	}

	// Collide
	protected override void RaftCollide(RaftController _raft) {
		// Raft hits are ignored while DamageLogic has switched damage off, for example high in a
		// jump.
		if(canDamagePlayers || canDamageRafts) {
			base.RaftCollide(_raft);
		}
	}

	protected virtual void DamageLogic() {
		if(height > 0.8f) {
			canDamagePlayers = false;
			canDamageRafts = false;
		} else {
			canDamagePlayers = true;
			canDamageRafts = enemyContentObject.DestroyRafts;
		}
	}

	protected void HeightLogic() {
		// Only the sprite is lifted. The shadow stays near the ground and moves separately in
		// ShadowUpdate.
		srTrans.localPosition = new Vector3(0.0f, height * fishMovementObject.GetHeightMultiplier(), 0.0f);
	}

	protected virtual void RotateLogic() {
		srTrans.localEulerAngles += new Vector3(0.0f, 0.0f, rotSpeed);
	}

	[Server]
	protected virtual void JumpFallLogic() {
		// Jump code
		jumpTime += GetFullSpeed(FullSpeedType.NoMod, speed * fishMovementObject.GetSpeedMultiplier());

		// The curve is sampled at jump progress and scaled by twice the jump speed. A curve value
		// of 1 with speed 3 gives height 6.
		height = fishMovementObject.GetMovementCurve().Evaluate(jumpTime / jumpRate) * (currentJumpSpeed * jumpHeightMultiplier);

		// Distance from pos travelled so far. With pos and posTo 3 apart and progress 0.5, the
		// fish sits 1.5 along the jump direction.
		float speedValue = Vector2.Distance(pos, posTo) * (jumpTime / jumpRate);

		// Translate
		if(!float.IsNaN(speedValue)) {
			rb.MovePosition(new Vector2(pos.x + CoolFunctions.LengthDirX(speedValue, currentJumpDirection), pos.y + CoolFunctions.LengthDirY(speedValue, currentJumpDirection)));
		}
	}

	protected void ToggleSprite(bool _on) {
		sr.enabled = _on;
		shadowSprite.enabled = _on;
	}

	protected void ToggleUnderwater(bool _oldValue, bool _newValue) {
		SpawnWaterCircleEffect();

		// Leaving the water plays a splash, and entering it plays a plop.
		if(_oldValue && !_newValue) {
			audioSplash.PlaySpacialInstance(centerTransform);
		} else if(!_oldValue & _newValue) {
			audioPlop.PlaySpacialInstance(centerTransform);
		}

		// Destroy Third Eye Portal
		if(_newValue) {
			DestroyThirdEyePortal();
		}
	}
	
	/// <summary>
	/// Restores normal sprite and scale and clears split and boss data, so a pooled fish does not
	/// keep values from an earlier split.
	/// </summary>
	protected void ResetSplitFishValues() {
		sr.sprite = enemyContentObject.MainSprite;
		shadowMask.sprite = enemyContentObject.MainSprite;
		hitboxTrans.localScale = Vector2.one;
		hurtboxTrans.localScale = Vector2.one;
		srTrans.localScale = Vector3.one;
		shadowTrans.localScale = Vector3.one;

		isBoss = false;
		splitScale = 1.0f;
		splitOnDeath = 0;
	}

	// --------------
	// MOVEMENT LOGIC
	// --------------
	protected override void MovementLogic() {
		if(enemyTarget != null && !CheckIfStunned() && !CutsceneManager.Instance.GetInCutscene()) {
			// SetJump runs while underWater is still true, so it picks the water jump rate.
			// Clearing the flag first would make it use the raft rate and play the flop sound.
			if(underWater && timeUnderWater <= 0.0f) {
				if(isServer) {
					SetJump();
					jumpTime = 0.0f;
					SetUnderwater(false);
				}
			} else {
				// On land code
				if(!underWater) {
					if(isServer) {
						JumpFallLogic();
					}
					if(!float.IsNaN(height)) {
						HeightLogic();
					}
					RotateLogic();

					FinishJumpLogic();
				} else {
					if(isServer) {
						// Only the server ticks the timer, and clients see it through the SyncVar.
						timeUnderWater -= Time.deltaTime;
					}
				}
			}
		}
	}

	protected virtual void SetJump() {
		pos = posTo;

		targetPosition = enemyTarget.position;

		if(GameManager.Instance.GetGameOver()) {
			// In game over the fish aims at randomGameOverDirection rather than at its target.
			currentJumpDirection = CoolFunctions.GetAngleBetweenTwoPoints(fishTrans.position, randomGameOverDirection);
		} else {
			currentJumpDirection = CoolFunctions.GetAngleBetweenTwoPoints(fishTrans.position, targetPosition);
		}
		currentJumpSpeed = fishMovementObject.GetRandomJumpSpeed();

		// The landing point lies currentJumpSpeed units from pos along the chosen direction.
		posTo.x = pos.x + CoolFunctions.LengthDirX(currentJumpSpeed, currentJumpDirection);
		posTo.y = pos.y + CoolFunctions.LengthDirY(currentJumpSpeed, currentJumpDirection);

		rotSpeed = fishMovementObject.GetRandomRotationSpeed();

		// A jump from water uses the water rate. A chained jump from a raft uses the raft rate and
		// plays the flop.
		if(underWater) {
			jumpRate = fishMovementObject.GetRandomJumpRateWater();
		} else {
			jumpRate = fishMovementObject.GetRandomJumpRateRaft();

			// Sound
			audioFishFlop.PlaySpacialInstance(centerTransform);
		}
	}

	protected void FinishJumpLogic() {
		if(jumpTime >= jumpRate) {
			// Make it splash in the water
			if(!RaftCheckerController.CheckForRaftLand(groundLayer, fishTrans.position)) {
				if(isServer) {
					timeUnderWater = Random.Range(0.167f, 0.5f);
					SetUnderwater(true);
				}
			} else {
				jumpTime = 0.0f;
				if(isServer) {
					SetJump();
				}
			}
		}
	}

	// ------------
	// SHADOW STUFF
	// ------------
	protected override void ShadowUpdate() {
		if(shadowSprite != null) {
			// Sprite
			shadowSprite.sprite = sr.sprite;
			shadowSprite.flipX = sr.flipX;
			shadowSprite.sortingOrder = sortingGroup.sortingOrder - 1;
			// Rotation
			shadowTrans.localEulerAngles = srTrans.localEulerAngles;

			// Position
			float heightValue = height / 24.0f;

			if(!float.IsNaN(heightValue)) {
				shadowTrans.localPosition = new Vector2(3.0f * heightValue, -6.5f * heightValue);
			}

			// Scale
			float heightGrowValue = height / (fishMovementObject.GetJumpSpeedRange().y * jumpHeightMultiplier);

			if(!float.IsNaN(heightGrowValue)) {
				shadowTrans.localScale = new Vector3(srTrans.localScale.x + (heightGrowValue / 4.0f), srTrans.localScale.y + (heightGrowValue / 4.0f));
			}
		}
	}

	// --------------
	// KNOCKBACK LOGIC
	// --------------
	[Server]
	protected override void KnockbackLogic() {
		// Knockback shrinks by knockbackDecay every step, so it fades out geometrically.
		fishTrans.Translate(currentKnockback * enemyContentObject.KnockbackResistance * knockbackDirection);
		currentKnockback *= knockbackDecay;
		// Small nudges leave the synced offset unchanged. Only a distance above 0.2 refreshes it.
		if(CoolFunctions.SmartDistance(fishTrans.position, fishTransPos) > 0.2f) {
			fishTransPos = fishTrans.localPosition;
		}
	}

	// ------------
	// WATER EFFECT LOGIC
	// ------------
	protected override void SpawnWaterEffect() {
		if(underWater) {
			waterBubbleEffect.Emit(1);
		}
	}

	protected override void SetupRepeatingWaterEffect(float _time) {
		// Boss masters get bubbles twice as large and emitted every 0.075 s, whatever interval was
		// passed in.
		if(isBossMaster) {
			waterBubbleEffectTrans.localScale = Vector3.one * 2.0f;
			_time = 0.075f;
		} else {
			waterBubbleEffectTrans.localScale = Vector3.one;
		}

		base.SetupRepeatingWaterEffect(_time);
	}

	// --------------
	// MISC LOGIC
	// --------------
	public override void SetPosition(Vector2 _pos) {
		base.SetPosition(_pos);
		pos = _pos;
	}

	public override bool GetUnderwater() {
		return underWater;
	}

	protected override void SetupBossHealthBar() {
		if(GameManager.Instance.GetCurrentWave(0).waveType == WaveType.Boss && isServer) {
			// Boss health counts the fish together with its splits. For example, splitOnDeath 2
			// adds three times healthMax.
			GameManager.Instance.AddBossHealth(healthMax * (splitOnDeath + 1));
		}
	}

	[Server]
	protected override void Split() {
		base.Split();
		if(splitOnDeath > 0) {
			// Fish split
			for(int i = 0; i < 2; i++) {
				bool bigSprite = true;
				// Children keep the big sprite only while they can still split. From splitOnDeath
				// 2 the children get 1 and the big sprite, and their children get 0 and normal
				// art.
				if(splitOnDeath - 1 == 0) {
					bigSprite = false;
				}

				// Get the correct drop on death amount
				if(isBossMaster) {
					dropCoinsOnDeath = GetCoinDropOnDeathAmount();
				}

				EnemyController enemy = GameManager.Instance.GetEnemySpawnController().SpawnEnemy(EnemyTokenType.Enemy, enemySplitName, centerTransform.position);
				SplitValues splitValues = GenerateSplitValues(isBoss, healthMax / 2.0f, splitOnDeath - 1, splitScale - 1.0f, bigSprite, dropMoneyOnDeath / 2, dropCoinsOnDeath);
				enemy.RpcSetSplitOnDeath(splitValues);
			}
		}
	}

	[ClientRpc]
	public override void RpcSetSplitOnDeath(SplitValues _splitValues) {
		base.RpcSetSplitOnDeath(_splitValues);

		// Big-sprite children swap to the big art and enlarged hitboxes. Their visuals use a third
		// of the split scale, so split scale 3 renders at 1.
		if(_splitValues.BigSprite) {
			sr.sprite = enemyContentObject.BigSprite;
			shadowMask.sprite = enemyContentObject.BigSprite;
			hitboxTrans.localScale = bigSplitHitboxScale;
			hurtboxTrans.localScale = bigSplitHitboxScale;
			srTrans.localScale = Vector3.one * _splitValues.SplitScale * 0.333f;
			shadowTrans.localScale = Vector3.one * _splitValues.SplitScale * 0.333f;
		} else {
			srTrans.localScale = Vector3.one * _splitValues.SplitScale;
			shadowTrans.localScale = Vector3.one * _splitValues.SplitScale;
		}

		// Fix the token count
		if(isServer && splitOnDeath > 0) {
			GameManager.Instance.AddEnemyTokensLeftToKill(4);
		}
	}

	public void SetUnderwater(bool _on) {
		underWater = _on;
	}
}
