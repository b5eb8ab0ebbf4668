/*
 * Drives a lobbed ball that arcs from a start point to a chosen target and dies when the arc ends.
 * The server calls SetJump to fix the start, target and heading, then JumpFallLogic advances
 * jumpTime each movement tick. From that progress it reads height off airDropCurve and places the
 * body along the straight line to the target. height and targetPosition are synced, so every
 * instance can draw the sprite lift, shadow and landing warning from the server's values.
 * DamageLogic turns damage off while the ball is high in the air.
 */
using UnityEngine;
using Mirror;

public class GodOnionNuclearBallController : EnemyController
{
	[Header("Values")]
	[SyncVar][SerializeField] protected Vector2 targetPosition = Vector2.zero;
	[SerializeField] protected float jumpHeightMultiplier = 4f;
	[SerializeField] protected float jumpPower = 0.5f;
	[SerializeField] protected float jumpRange = 2f;
	[SerializeField] protected float jumpSpeed = 0.05f;
	/// <summary>
	/// Y of the landing warning marker, kept a quarter unit below the target.
	/// </summary>
	private float targetPosY = -1;

	[Header("Nuclear Ball References")]
	[SerializeField] protected AnimationCurve airDropCurve;
	[Header("Shadow")]
	[SerializeField] protected SpriteRenderer shadowSprite;
	[SerializeField] protected Transform shadowTrans;
	[Header("Warning")]
	[SerializeField] protected SpriteRenderer srWarning;
	[SerializeField] private SpriteRenderer srWarningOutline;
	[SyncVar][SerializeField] protected float height;
	[SerializeField] protected float rotSpeed;
	[SerializeField] protected float jumpRate;
	/// <summary>
	/// Jump progress; the fraction used for height and travel is jumpTime / jumpRate, and the jump
	/// ends once jumpTime reaches jumpRate.
	/// </summary>
	[Range(0, 1)] protected float jumpTime;
	protected float currentJumpDirection;
	protected Vector2 pos;
	protected Vector2 posTo;
	protected Transform warningTrans;

	protected override void Awake()
	{
		base.Awake();
		srTrans = sr.transform;
		warningTrans = srWarning.transform;
	}

	public override void Activate()
	{
		base.Activate();

		// Clears jump state for reuse. Setting pos and posTo to the current position makes the
		// next SetJump start from here.
		height = 0f;
		jumpTime = 0f;
		targetPosY = -1;

		pos = trans.position;
		posTo = trans.position;

		srTrans.localPosition = Vector3.zero;
		srTrans.localEulerAngles = Vector3.zero;

		shadowSprite.color = MainManager.Instance.GetShadowColor();
	}

	protected override void Update()
	{
		base.Update();

		DamageLogic();

		if (setup)
		{
			srWarning.enabled = true;
			srWarningOutline.enabled = true;
		}
	}

	private void LateUpdate()
	{
		// Recomputed every frame from the synced targetPosition, so instances that never run
		// SetJump still place the marker.
		targetPosY = targetPosition.y + -0.25f;
		warningTrans.position = new Vector2(targetPosition.x, targetPosY);
	}

	protected override void MovementLogic()
	{
		AirLogic();
	}

	private void AirLogic()
	{
		// Only the server advances the jump; the synced height is applied below on every instance.
		if (isServer)
		{
			JumpFallLogic();
		}

		srTrans.localPosition = new Vector3(0f, height, 0f);
		srTrans.localEulerAngles += new Vector3(0f, 0f, rotSpeed);

		// In this class jumpTime only grows in JumpFallLogic, so this end check is met on the
		// server.
		if (jumpTime >= jumpRate)
		{
			EnemyDie();
		}
	}

	[Server]
	protected virtual void JumpFallLogic()
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GodOnionNuclearBallController::JumpFallLogic()' called when server was not active");
			return;
		}
		jumpTime += GetFullSpeed(FullSpeedType.NoMod, jumpSpeed);
		// Peak scale is jumpPower * jumpHeightMultiplier, which is 0.5 * 4 = 2 with the defaults;
		// a curve value of 1 gives height 2.
		height = airDropCurve.Evaluate(jumpTime / jumpRate) * (jumpPower * jumpHeightMultiplier);
		// Distance travelled so far: a 6-unit jump at half progress gives 3. If jumpTime and
		// jumpRate are both 0, 0 / 0 is NaN and the move is skipped.
		float _range = Vector2.Distance(pos, posTo) * (jumpTime / jumpRate);
		if (!float.IsNaN(_range))
		{
			// Each tick sets an absolute point measured from pos along currentJumpDirection, so
			// the path does not depend on last tick's position.
			rb.MovePosition(new Vector2(pos.x + CoolFunctions.LengthDirX(_range, currentJumpDirection), pos.y + CoolFunctions.LengthDirY(_range, currentJumpDirection)));
		}
	}

	protected void DamageLogic()
	{
		// Above 0.8 the ball counts as airborne and hits nothing.
		if (height > 0.8f)
		{
			canDamagePlayers = false;
			canDamageRafts = false;
		}
		else
		{
			canDamagePlayers = true;
			canDamageRafts = enemyContentObject.DestroyRafts;
		}
	}

	[Server]
	public void SetJump(Vector3 _target)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GodOnionNuclearBallController::SetJump(UnityEngine.Vector3)' called when server was not active");
			return;
		}
		// The new jump starts where the last one was aimed. The heading, however, is taken from
		// the current position.
		pos = posTo;
		targetPosition = _target;
		currentJumpDirection = CoolFunctions.GetAngleBetweenTwoPoints(trans.position, targetPosition);
		posTo = _target;

		targetPosY = targetPosition.y + -0.25f;
		warningTrans.position = new Vector2(targetPosition.x, targetPosY);
	}

	protected override void ShadowUpdate()
	{
		if (shadowSprite != null)
		{
			shadowSprite.enabled = true;
			shadowSprite.sprite = sr.sprite;
			shadowSprite.flipX = sr.flipX;
			shadowSprite.sortingOrder =sortingGroup.sortingOrder - 1;
			shadowTrans.localEulerAngles = srTrans.localEulerAngles;

			float _remapShadow = height / 24f;
			if (!float.IsNaN(_remapShadow))
			{
				// Offset grows with height: height 12 gives 12 / 24 = 0.5, so the offset is (1.5,
				// -3.25).
				shadowTrans.localPosition = new Vector2(3f * _remapShadow, -6.5f * _remapShadow);
			}
			// Height as a share of peak height. With the defaults, height 2 gives 1, which adds
			// 0.25 to each scale axis.
			float _remapMax = height / (jumpPower * jumpHeightMultiplier);
			if (!float.IsNaN(_remapMax))
			{
				shadowTrans.localScale = new Vector3(srTrans.localScale.x + _remapMax / 4f, srTrans.localScale.y + _remapMax / 4f);
			}
		}
		else
		{
			shadowSprite.enabled = false;
		}
	}
}
