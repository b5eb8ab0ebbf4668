/*
 * Runs a sheep enemy that swims toward its target and then stops to fire volleys of four bullets.
 * Each volley goes either straight (0, 90, 180 and 270 degrees) or diagonal (45 degrees on),
 * switching pattern after every volley. The server counts down shootTime and sends RpcSheepShoot.
 * Each client then runs a coroutine that draws warning lines, waits, squishes the sprite, plays a
 * sound and spawns the bullets. WaterLogic picks land or water every frame, which sets both the
 * animation state and the countdown length.
 */
using UnityEngine;
using Mirror;
using System.Collections;

public class TBSheepEnemyController : EnemyController
{
	/// <summary>
	/// Times in seconds: 1 between volleys in water, 0.5 on land, then the warning delay and the
	/// pause after firing.
	/// </summary>
	private const float SHOOT_TIME_WATER = 1;
	private const float SHOOT_TIME_LAND = 0.5f;
	private const float SHOOT_WARNING_TIME = 0.5f;
	private const float SHOOT_FINISH_TIME = 0.35f;

	[SerializeField] private TBSheepAnimatorController sheepAni;
	[SerializeField] protected EnemyContentObject enemyBulletContentObject;
	[Header("Sheep Values")]
	[SerializeField] protected TBSheepState sheepState = TBSheepState.Swim;
	[SerializeField] protected Vector2 stopDistanceRange = new Vector2(6, 8);
	[SyncVar] private float shootTime;
	[Header("Audio")]
	[SerializeField] protected FMODAudio audioShoot;
	/// <summary>
	/// True starts the volley at 0 degrees, false at 45.
	/// </summary>
	private bool plusPattern = false;
	private bool shooting = false;
	private bool moving = false;
	private float originalSpeed;
	private float stopDistance;

	/// <summary>
	/// On a shot the scale jumps to squishSize, then eases 20% of the gap back to maxScaleSize each
	/// frame: x goes 1.25, 1.2, 1.16 and so on.
	/// </summary>
	private Vector2 currentScaleSize = Vector2.one;
	private Vector2 maxScaleSize = Vector2.one;
	private Vector2 squishSize = new Vector2(1.25f, 0.75f);
	private float squishSpeed = 0.2f;

	protected override void Awake()
	{
		base.Awake();

		shootTime = SHOOT_TIME_WATER;
	}

	protected override void Update()
	{
		base.Update();

		if (setup)
		{
			WaterLogic();
			ScaleLogic();
			ShootUpdate();
			ApperanceUpdate();
		}
	}

	public override void Activate()
	{
		base.Activate();

		SetSheepState(TBSheepState.Swim);
		shootTime = SHOOT_TIME_WATER;
		shooting = false;
		moving = false;
		// Random first pattern, so sheep do not fire in step.
		plusPattern = CoolFunctions.RandomBoolean();
		originalSpeed = speed;
		stopDistance = Random.Range(stopDistanceRange.x, stopDistanceRange.y);
	}

	protected override void MovementLogic()
	{
		if (enemyTarget != null)
		{
			FaceRightUpdate();
			// Keeps moving only while swimming, not mid-volley, and still outside the stop
			// distance or the game is over.
			if (!shooting && sheepState == TBSheepState.Swim)
			{
				if (CoolFunctions.SmartDistance(trans.position, enemyTarget.position) > Mathf.Pow(stopDistance, 2) || GameManager.Instance.GetGameOver())
				{
					base.MovementLogic();
					moving = true;
					return;
				}
			}
			// On land, within range, or mid-volley it stands and asks to shoot; StartShooting does
			// nothing if shooting is already set.
			moving = false;
			StartShooting();
		}
	}

	protected void WaterLogic()
	{
		if (setup)
		{
			if (RaftCheckerController.CheckForRaftLand(groundLayer, trans.position))
			{
				SetSheepState(TBSheepState.Run);
				// Speed 0 on land stops base movement; water restores the speed saved at
				// activation.
				speed = 0;
			}
			else
			{
				SetSheepState(TBSheepState.Swim);
				speed = originalSpeed;
			}
		}
	}

	protected void ScaleLogic()
	{
		// The scale applied here is the value from before this frame's easing.
		srTrans.localScale = new Vector3(currentScaleSize.x, currentScaleSize.y, 1f);
		currentScaleSize = new Vector2(Mathf.Lerp(currentScaleSize.x, maxScaleSize.x, squishSpeed), Mathf.Lerp(currentScaleSize.y, maxScaleSize.y, squishSpeed));
	}

	protected void StartShooting()
	{
		// Guard keeps the countdown from being refilled every frame.
		if (!shooting)
		{
			shooting = true;
			SetupShootTime();
		}
	}

	private void SetupShootTime()
	{
		if (sheepState == TBSheepState.Swim) shootTime = SHOOT_TIME_WATER;
		else shootTime = SHOOT_TIME_LAND;
	}

	protected void ShootUpdate()
	{
		// Only the server counts down, and it stops when the game is over or the sheep has no
		// health.
		if (!GameManager.Instance.GetGameOver() && health > 0 && isServer)
		{
			if (shooting)
			{
				if (shootTime > 0)
				{
					shootTime = shootTime - Time.deltaTime;
					// On crossing zero it fires once, then SetupShootTime refills the countdown so
					// volleys repeat while shooting stays set.
					if (shootTime <= 0)
					{
						float _bulletScale = 1f;

						if (TrinketManager.CheckToShrinkRay())
						{
							_bulletScale = TrinketManager.SHRINK_RAY_SCALE;
						}

						RpcSheepShoot(plusPattern, _bulletScale);

						// Switches pattern so the next volley covers the other four directions.
						plusPattern = !plusPattern;
						SetupShootTime();
					}
				}
			}
		}
	}

	[ClientRpc]
	private void RpcSheepShoot(bool _plusPattern, float _scale)
	{
		StartCoroutine(SheepShootAction(_plusPattern, _scale));
	}

	private IEnumerator SheepShootAction(bool _plusPattern, float _scale)
	{
		// Marks shooting on clients too; it is cleared only after the finish wait.
		shooting = true;

		float __angle = 0;
		if (!_plusPattern)
			__angle = 45f;

		// Four lines at 90-degree steps, for example 45, 135, 225 and 315 for the diagonal
		// pattern.
		for (int i = 0; i < 4; i++)
			CreateSheepShootWarningLine(__angle + 90f * i);

		yield return CoolFunctions.GetWait(SHOOT_WARNING_TIME);

		currentScaleSize = squishSize;

		audioShoot.PlaySpacialInstance(centerTransform);

		for (int i = 0; i < 4; i++)
		{
			// Bullets come from the shared pool and take this sheep's bullet content settings;
			// isServer is passed to Activate.
			EnemyBulletController _bullet = PoolManager.Instance.GetEnemyBulletPool().Spawn(centerTransform.position).GetComponent<EnemyBulletController>();
			_bullet.SetEnemyContentObject(enemyBulletContentObject);
			_bullet.Activate(isServer, __angle + 90f * i, _scale);
		}

		yield return CoolFunctions.GetWait(SHOOT_FINISH_TIME);

		shooting = false;
	}

	protected void CreateSheepShootWarningLine(float _angle)
	{
		CreateShootWarningLine(centerTransform.position, _angle, SHOOT_FINISH_TIME);
	}

	protected void ApperanceUpdate()
	{
		sheepAni.SetAniState(sheepState);
	}

	private void SetSheepState(TBSheepState _sheepState)
	{
		sheepState = _sheepState;
	}
}
