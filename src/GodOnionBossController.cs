/*
 * Runs a networked boss enemy under Mirror. On the server it plays an entrance and then loops
 * through three attacks in a fixed order: forks, nuclear balls, then a laser. Each attack ends by
 * starting BackToIdle, which waits and picks the next one. PhaseLogic rereads health every frame
 * and rewrites the per-attack counts, intervals and speeds. Forks and lasers are sent to clients
 * as ClientRpc parameters, and each instance spawns those bullets locally, while nuclear balls are
 * spawned on the server and replicated. The synced godOnionState drives the animator on every
 * instance, and once it is Death only override calls can change it.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using DG.Tweening;

public class GodOnionBossController : EnemyController
{
   #region Fields

   // Time(s) according to animation
   const float TRANSITION_TIME = 0.25f;
   const float ENTRANCE_TIME = 2f;

   // Values
   const float ENTRANCE_SPEED = 10f;
   /// <summary>
   /// During Entrance the boss falls at ENTRANCE_SPEED until it is within 2.25 units above
   /// bossTopPos.
   /// </summary>
   const float BOSS_TOP_CENTER_OFFSET = 2.25f;
   /// <summary>
   /// Half-height of the dead zone around bossTopPos in which vertical velocity is zeroed.
   /// </summary>
   const float DISTANCE_FROM_Y_POS = 0.5f;
   /// <summary>
   /// Equals the 0.75s charge wait plus the 0.65s tail in CallLaser, so the server's laser wait
   /// matches the client sequence.
   /// </summary>
   const float LASER_END_TIME = 1.4f;
   const float LASER_BALL_CHARGE_TIME = 0.75f;

   [Header("God Onion Values")]
   [SyncVar]
   [SerializeField] private GodOnionState godOnionState;

   // Refrences
   [Header("References")]
   [SerializeField] private GodOnionAnimatorController godOnionAni;
   [SerializeField] private Transform shootPoint;
   [SerializeField] private Transform laserPoint;
   [SerializeField] private EnemyContentObject forkBulletContent;
   [SerializeField] private SingleAnimatorController laserChargeBallAni;

   // Audio --------
   [Header("Audio")]
   [SerializeField] private FMODAudio audioLaserCharge;
   [SerializeField] private FMODAudio audioLaserShoot;
   [SerializeField] private FMODAudio audioVomit;
   [SerializeField] private FMODAudio audioForkSpin;
   [SerializeField] private FMODAudio audioForkShoot;
   [SerializeField] private FMODAudio audioPressure;

   // Tween
   [Header("Tweens")]
   [SerializeField] private Ease hideEase;

   /// <summary>
   /// Cached in Awake so CallLaser can move the charge ball without fetching the transform each
   /// time.
   /// </summary>
   Transform laserChargeBallTrans;

   // Privates
   Vector3 bossTopPos = Vector3.zero;
   Vector2 facingDirection = Vector2.zero;
   int phase = 1;
   float idleTime = 1f;
   /// <summary>
   /// 0 selects forks, 1 nuclear balls, 2 the laser, after which it wraps back to 0.
   /// </summary>
   int actionChoice = 0;

   // Values to apply
   BossAttackValues forkShootValues = new BossAttackValues();
   BossAttackValues ballShootValues = new BossAttackValues();
   BossAttackValues laserShootValues = new BossAttackValues();

   #endregion

   #region Unity Functions

   protected override void Awake()
   {
      base.Awake();
      laserChargeBallTrans = laserChargeBallAni.transform;
   }

   public override void Activate()
   {
      base.Activate();

      // Only the server runs the attack loop; clients follow through the synced state and RPCs.
      if (isServer) StartCoroutine(Entrance());

      // Resets the anchor so it is recomputed from the spawn point, and restarts the attack cycle
      // at forks.
      bossTopPos = Vector3.zero;
      actionChoice = 0;
   }

   #endregion

   #region Shader Setup

   /// <summary>
   /// The hat sprite shares enemyMat, so flashes and colour overrides also apply to it.
   /// </summary>
   protected override void EnemyShaderSetup()
   {
      base.EnemyShaderSetup();

      // Other parts
      godOnionAni.GetHatSprite().material = enemyMat;
   }

   #endregion

   #region God Onion Logic

   /// <summary>
   /// Replaces base Update entirely, so only the steps listed here run each frame.
   /// </summary>
   protected override void Update()
   {
      if (setup)
      {
         FlashLogic();
         SortingOrderUpdate();
         BossAirDropKickLogic();
         ExistTimeLogic();
         PhaseLogic();
         ThirdEyeLogic();
      }

      // Runs even before setup so the animator always reflects the current state.
      godOnionAni.SetAniState(godOnionState);
   }

   /// <summary>
   /// Picks a phase from the health fraction. For example, with healthMax 900, health 500 is above
   /// 297 but at or below 603, so phase 2 applies. Because this runs every frame, a phase change
   /// takes effect on the next attack or the next volley.
   /// </summary>
   private void PhaseLogic()
   {
      if (health <= healthMax * 0.33)
      {
         phase = 3;
         idleTime = 0.5f;
         speed = 8f;

         // Fork
         forkShootValues.AmountToShoot = 15;
         forkShootValues.ShootTime = 0.9f;
         forkShootValues.BulletSpeed = 20f;

         // Ball
         ballShootValues.AmountToShoot = 8;
         ballShootValues.ShootTime = 1f;
         ballShootValues.BulletSpeed = 15f;

         // Laser
         laserShootValues.AmountToShoot = 5;
         laserShootValues.ShootTime = 0.3f;
      }
      else if (health <= healthMax * 0.67)
      {
         phase = 2;
         idleTime = 0.75f;
         speed = 4f;

         // Fork
         forkShootValues.AmountToShoot = 9;
         forkShootValues.ShootTime = 1f;
         forkShootValues.BulletSpeed = 16f;

         // Ball
         ballShootValues.AmountToShoot = 6;
         ballShootValues.ShootTime = 1.33f;
         ballShootValues.BulletSpeed = 10f;

         // Laser
         laserShootValues.AmountToShoot = 3;
         laserShootValues.ShootTime = 0.55f;
      }
      else
      {
         phase = 1;
         idleTime = 1f;
         speed = 2f;

         // Fork
         forkShootValues.AmountToShoot = 6;
         forkShootValues.ShootTime = 1.1f;
         forkShootValues.BulletSpeed = 10f;

         // Ball
         ballShootValues.AmountToShoot = 4;
         ballShootValues.ShootTime = 1.75f;
         ballShootValues.BulletSpeed = 6f;

         // Laser
         laserShootValues.AmountToShoot = 1;
         laserShootValues.ShootTime = 0.75f;
      }
   }

   /// <summary>
   /// The anchor is computed on every instance, but only the server writes velocity.
   /// </summary>
   protected override void MovementLogic()
   {
      // Set first top person position, does not take into account players joining
      if (bossTopPos == Vector3.zero)
         bossTopPos = GameManager.Instance.GetEnemySpawnController().GetTopCenterBossSpawnPoint().position + Vector3.down * 2f;

      // Movement
      if (isServer)
      {
         // With bossTopPos.y at 10, the boss falls at a fixed 10 units/s while above 12.25.
         if (godOnionState == GodOnionState.Entrance && rb.position.y > bossTopPos.y + BOSS_TOP_CENTER_OFFSET)
         {
            rb.velocity = Vector2.down * ENTRANCE_SPEED;
         }
         else if (godOnionState != GodOnionState.Death)
         {
            // Velocity is added to rather than set, so the boss accelerates toward the band 9.5 to
            // 10.5 and is stopped once inside it.
            if (rb.position.y > bossTopPos.y + DISTANCE_FROM_Y_POS)
            {
               rb.velocity += Vector2.down * GetFullSpeed(FullSpeedType.NoMod, speed);
            }
            else if (rb.position.y < bossTopPos.y - DISTANCE_FROM_Y_POS)
            {
               rb.velocity += Vector2.up * GetFullSpeed(FullSpeedType.NoMod, speed);
            }
            else
            {
               rb.velocity = Vector2.zero;
            }
         }
         else
            rb.velocity = Vector2.zero;
      }
   }

   [Server]
   private IEnumerator Entrance()
   {
      // Override forces Entrance regardless of the current state.
      SetGodOnionState(GodOnionState.Entrance, true);

      // With defaults, the first attack starts after 2s, plus 0.25s, plus idleTime.
      yield return CoolFunctions.GetWait(ENTRANCE_TIME);

      StartCoroutine(BackToIdle(TRANSITION_TIME));
   }

   /// <summary>
   /// Every attack ends here. The boss is set to Idle, and after idleTime ChooseAction starts the
   /// next attack. The Idle change is not an override, so a boss in Death stays in Death.
   /// </summary>
   [Server]
   private IEnumerator BackToIdle(float _timeBeforeIdle = TRANSITION_TIME)
   {
      yield return CoolFunctions.GetWait(_timeBeforeIdle);

      SetGodOnionState(GodOnionState.Idle);

      yield return CoolFunctions.GetWait(idleTime);

      if (isServer) ChooseAction();
   }

   /// <summary>
   /// Fixed rotation: forks, then balls, then laser, then forks again.
   /// </summary>
   [Server] private void ChooseAction()
   {
      if(actionChoice == 0)
      {
         CmdShootForks();
         actionChoice++;
      }
      else if(actionChoice == 1)
      {
         CmdShootNuclearBalls();
         actionChoice++;
      }
      else
      {
         CmdShootLaser();
         actionChoice = 0;
      }
   }

   #region Nuclear Balls

   [Command(requiresAuthority = false)] private void CmdShootNuclearBalls()
   {
      StartCoroutine(ShootNuclearBalls());
   }

   [Server]
   private IEnumerator ShootNuclearBalls()
   {
      // Phase 3 throws two balls per volley, phases 1 and 2 throw one. In phase 1 that is 4
      // volleys 1.75s apart, or 7s, before the closing pauses.
      int phaseIter = phase > 2 ? 2 : 1;

      for (int i = 0; i < ballShootValues.AmountToShoot; i++)
      {
         yield return CoolFunctions.GetWait(ballShootValues.ShootTime);

         // Do stuff per stack
         for (int ii = 0; ii < phaseIter; ii++)
         {
            float scale = 1;
            if (TrinketManager.CheckToShrinkRay())
            {
               scale = TrinketManager.SHRINK_RAY_SCALE;
            }

            Transform whichPlayerBase;
            facingDirection = (centerTransform.position - enemyTarget.position);
            facingDirection = new Vector2(facingDirection.x, -facingDirection.y).normalized;
            // Each ball has an even chance of aiming at a random player or a random raft.
            if (CoolFunctions.RandomBoolean())
            {
               whichPlayerBase = GenerateRandomPlayerTarget();
            }
            else
            {
               whichPlayerBase = RaftManager.Instance.GetRandomRaftTransform();
            }

            ShootNuclearBallAction(whichPlayerBase, ballShootValues.BulletSpeed, scale);

            // One sound per ball, played through an RPC so every client hears it.
            RpcPlayOnionSound(1);
         }
      }

      yield return CoolFunctions.GetWait(TRANSITION_TIME);

      StartCoroutine(BackToIdle(TRANSITION_TIME));
   }

   [Server]
   private void ShootNuclearBallAction(Transform _playerTrans, float _speed, float _scale)
   {
      // Dead bosses spawn nothing. The pooled ball is network-spawned so clients get it, then
      // given a fresh enemy index and the current wave, and sent toward the target's position at
      // this moment.
      if (!GetDying())
      {
         // Personal nuculear ball controller
         GodOnionNuclearBallController instance = PoolManager.Instance.GetNuclearBallPool().Spawn(shootPoint.position).GetComponent<GodOnionNuclearBallController>();
         NetworkServer.Spawn(instance.gameObject);

         instance.SetupSpawnValues(GameManager.Instance.GetEnemySpawnController().GenerateNewEnemyIndex(), GameManager.Instance.WaveNumber, false);
         instance.SetScale(_scale);
         instance.SetSpeed(_speed);
         instance.SetJump(_playerTrans.position);

      }
   }

   #endregion

   #region Fork Logic

   [Command(requiresAuthority = false)]
   private void CmdShootForks()
   {
      StartCoroutine(ShootForks());
   }

   /// <summary>
   /// Only the parameters go over the network, and every client, including a host, runs its own
   /// barrage. With phase 1 values the server waits 6×1.1+0.25 = 6.85s, then 0.25s, then BackToIdle
   /// adds another 0.25s before Idle.
   /// </summary>
   [Server]
   IEnumerator ShootForks()
   {
      // Send RPC to each client to run the fork barrage
      RpcShootForks(forkShootValues.AmountToShoot, forkShootValues.ShootTime, forkShootValues.BulletSpeed);

      // Wait for barrage length to go by
      yield return CoolFunctions.GetWait(forkShootValues.ShootTime * forkShootValues.AmountToShoot + TRANSITION_TIME);

      yield return CoolFunctions.GetWait(TRANSITION_TIME);

      StartCoroutine(BackToIdle(TRANSITION_TIME));
   }

   [ClientRpc]
   private void RpcShootForks(int _forkAmount, float _forkTime, float _forkSpeed)
   {
      StartCoroutine(ForkBarrage(_forkAmount, _forkTime, _forkSpeed));
   }

   /// <summary>
   /// Runs locally on each client. The number of forks per volley equals the phase as that client
   /// computes it at that volley, so 1 to 3.
   /// </summary>
   private IEnumerator ForkBarrage(int _forkAmount, float _forkTime, float _forkSpeed)
   {
      for (int i = 0; i < _forkAmount; i++)
      {
         yield return CoolFunctions.GetWait(_forkTime);

         if (!GetDying())
         {
            audioForkSpin.PlayOneShot();

            for (int ii = 0; ii < phase; ii++)
            {
               float scale = 1;
               if (TrinketManager.CheckToShrinkRay())
               {
                  scale = TrinketManager.SHRINK_RAY_SCALE;
               }

               Vector3 spawnPos = GenerateForkSpawnPosition();

               Transform whichPlayerPos;
               if (CoolFunctions.RandomBoolean())
               {
                  whichPlayerPos = GenerateRandomPlayerTarget();
               }
               else
               {
                  whichPlayerPos = RaftManager.Instance.GetRandomRaftTransform();
               }

               // Direction from target to spawn point with y negated, then offset by 270 degrees
               // into the angle ShootForkAction and the bullet expect.
               Vector2 tempFacingDir = spawnPos - whichPlayerPos.position;
               tempFacingDir = new Vector2(tempFacingDir.x, -tempFacingDir.y).normalized;
               float angle = CoolFunctions.Angle(tempFacingDir) - 270f;

               ShootForkAction(spawnPos, angle, _forkSpeed, scale);
            }

            // The shot sound follows the spin sound by 0.4s, once per volley rather than once per
            // fork.
            StartCoroutine(PlayAudioForkShoot());
         }
      }
   }

   /// <summary>
   /// The bullet comes from the local pool and is not network-spawned. Activate receives whether
   /// this instance is the server.
   /// </summary>
   private void ShootForkAction(Vector2 _spawnPos, float _angle, float _speed, float _scale)
   {
      if (!GetDying())
      {
         // Call shoot method for server and clients
         EnemyBulletController enemyTemp = PoolManager.Instance.GetEnemyBulletPool().Spawn(_spawnPos).GetComponent<EnemyBulletController>();

         // Set prefab based on host's settings
         enemyTemp.SetEnemyContentObject(forkBulletContent);
         enemyTemp.Activate(isServer, _angle, _scale);
         enemyTemp.SetSpeed(_speed);

         // Shoot warning line
         CreateShootWarningLine(_spawnPos, _angle, 0.35f, 0.075f);
      }
   }

   // Picks a random side of the boss to spawn the fork from
   private Vector3 GenerateForkSpawnPosition()
   {
      // Range(0, 10) returns 0 to 9, so values 6 to 9 give a 40% chance of the right side.
      // Right-side x is 6 to 10 from centre, left-side x is 4 to 8 to the left, and y varies by
      // ±1.5 either way.
      if (UnityEngine.Random.Range(0, 10) > 5)
         return new Vector3(centerTransform.position.x + 7f + UnityEngine.Random.Range(-1f, 3f), centerTransform.position.y + UnityEngine.Random.Range(-1.5f, 1.5f));
      else
         return new Vector3(centerTransform.position.x - 7f - UnityEngine.Random.Range(-3f, 1f), centerTransform.position.y + UnityEngine.Random.Range(-1.5f, 1.5f));
   }

   private IEnumerator PlayAudioForkShoot()
   {
      yield return CoolFunctions.GetWait(0.4f);
      audioForkShoot.PlayOneShot();
   }

   #endregion

   #region Laser Logic

   /// <summary>
   /// The server never waits on the clients. It computes the same length they will spend: in phase
   /// 1, 1.4 + 1×(0.75+0.75) = 2.9s; in phase 3, 1.4 + 5×(0.75+0.3) = 6.65s.
   /// </summary>
   [Command(requiresAuthority = false)]
   private void CmdShootLaser()
   {
      RpcShootLaser(laserShootValues.AmountToShoot, laserShootValues.ShootTime);

      // Server waits for immediate
      float time = LASER_END_TIME + laserShootValues.AmountToShoot * (LASER_BALL_CHARGE_TIME + laserShootValues.ShootTime);
      StartCoroutine(BackToIdle(time));
   }

   [ClientRpc]
   private void RpcShootLaser(int _amountToShoot, float _shootTime)
   {
      StartCoroutine(CallLaser(_amountToShoot, _shootTime));
   }

   /// <summary>
   /// Shows and restarts the charge ball at laserPoint with the pressure and charge sounds, then
   /// fires lasers that aim only at players, never at rafts. Each laser gets a warning line for the
   /// charge time, and the sequence ends by hiding the ball.
   /// </summary>
   public IEnumerator CallLaser(int _amountToShoot, float _shootTime)
   {
      // Audio and Animation
      audioPressure.PlayInstance(false);

      laserChargeBallTrans.position = laserPoint.position;
      laserChargeBallAni.ResetFrame();
      laserChargeBallAni.GetSpriteRenderer().enabled = true;

      audioLaserCharge.PlaySpacialInstance(laserPoint,false);

      // Wait for ball to charge up
      yield return CoolFunctions.GetWait(LASER_BALL_CHARGE_TIME);

      // If the boss dies, the remaining iterations skip their waits, so the sequence ends quickly
      // and StopPressureSound still runs.
      if (!GetDying())
      {
         for (int i = 0; i < _amountToShoot; i++)
         {
            if (!GetDying())
            {
               Transform whichPlayerBase = GenerateRandomPlayerTarget();
               Vector2 tempFacingDir = laserPoint.position - whichPlayerBase.position;
               tempFacingDir = new Vector2(tempFacingDir.x, -tempFacingDir.y).normalized;
               float angle = CoolFunctions.Angle(tempFacingDir) - 180f;

               // Delay attack
               CreateShootWarningLine(laserPoint.position, angle - 90f, LASER_BALL_CHARGE_TIME, DEFAULT_FLASH_COOLDOWN);

               // Spawn per laser
               PoolManager.Instance.GetKrakenSmallLaserPool().Spawn(laserPoint.position).GetComponent<KrakenInkLaserController>().Activate(isServer, angle, 1.5f);

               // Wait for ball to open back up
               yield return CoolFunctions.GetWait(LASER_BALL_CHARGE_TIME);

               // The shot sound is restarted, so a new laser cuts off the previous one.
               audioLaserShoot.StopInstance();
               audioLaserShoot.PlaySpacialInstance(laserPoint, false);

               // Wait for time between laser shots
               yield return CoolFunctions.GetWait(_shootTime);
            }
         }

         yield return CoolFunctions.GetWait(0.65f);
      }

      StopPressureSound();
   }

   /// <summary>
   /// Also called from both death paths so the charge ball and looping pressure audio do not
   /// outlive the boss.
   /// </summary>
   private void StopPressureSound()
   {
      laserChargeBallAni.GetSpriteRenderer().enabled = false;
      if (audioPressure.IsInstancePlaying()) audioPressure.StopInstance();
   }

   #endregion

   #region RPCs

   [ClientRpc]
   private void RpcPlayOnionSound(int _num)
   {
      // Only 1 is handled; any other number plays nothing. The vomit sound restarts on each call.
      switch(_num)
      {
         case 1:
            audioVomit.StopInstance();
            audioVomit.PlaySpacialInstance(centerTransform, false);
            break;
      }
   }

   #endregion

   #endregion

   #region GodOnion Setup/Death

   /// <summary>
   /// Based on the synced state rather than the base dead flag, so clients see dying as soon as the
   /// state syncs.
   /// </summary>
   public override bool GetDying()
   {
      return godOnionState == GodOnionState.Death;
   }

   /// <summary>
   /// The sound is stopped on every call. The state is forced to Death before base death so attack
   /// guards trip, and later calls skip both steps.
   /// </summary>
   public override void EnemyDie(bool _scoreCount, int _playerIndex)
   {
      StopPressureSound();

      if (!dead)
      {
         SetGodOnionState(GodOnionState.Death, true);
         base.EnemyDie(_scoreCount, _playerIndex);
      }
   }

   /// <summary>
   /// Order matters: the outtro starts, then the explosion, then the white flash tweens _Overide
   /// from 0 to 1, and 2.75s later the colour fades to clear.
   /// </summary>
   public override IEnumerator BossDeathEffect(bool _scoreCount, int _playerIndex)
   {
      StopPressureSound();

      // Wait for outtro to start, this works for all God bosses, action is started in BossOuttroStart
      GameManager.Instance.BossOuttroStart(this, _scoreCount, _playerIndex, DEFAULT_BOSS_OUTTRO_TIME, CameraTargetType.Boss);

      yield return CoolFunctions.GetWait(DEFAULT_BOSS_OUTTRO_EXPLOSION_START_TIME);

      // Start the explosion effect
      StartCoroutine(CreateBossDeathExplosionEffect(DEFAULT_BOSS_OUTTRO_TIME, DEFAULT_BOSS_OUTTRO_LIGHT_START_TIME));

      // Charge up effect
      yield return CoolFunctions.GetWait(DEFAULT_BOSS_OUTTRO_FLASH_START_TIME);
      SetEnemyMatColorOverride(Color.white, 0);
      StartCoroutine(CoolFunctions.TweenMaterialFloat(enemyMat, "_Overide", 0, 1, DEFAULT_BOSS_OUTTRO_FLASH_DURATION));

      // Time before fade out
      yield return CoolFunctions.GetWait(2.75f);

      StartCoroutine(CoolFunctions.TweenMaterialColor(enemyMat, "_Color", Color.clear, 0.75f));

      // Tween these two
      godOnionAni.GetFoamSprite().DOFade(0,0.75f).SetEase(hideEase);
      godOnionAni.GetHatSprite().DOFade(0, 0.75f).SetEase(hideEase);
   }

   #endregion

   #region Overrides

   /// <summary>
   /// Once in Death, only override calls can change the state, so an attack coroutine that ends
   /// late cannot put the boss back into Idle. Assigning the SyncVar field syncs the state to
   /// clients.
   /// </summary>
   public void SetGodOnionState(GodOnionState _state, bool _override = false)
   {
      // Once in Death, only override calls can change the state, so an attack coroutine ending
      // late cannot put the boss back into Idle. Assigning the SyncVar field syncs the
      // state to clients.
      if (!GetDying() || _override)
         godOnionState = _state;
   }

   /// <summary>
   /// Empty override: the base flip logic is not run for this boss.
   /// </summary>
   protected override void SpriteFlipUpdate()
   {
 
   }

   #endregion
}
