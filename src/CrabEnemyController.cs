/*
 * Runs a crab enemy that heads for the closest raft and smashes it once within DISTANCE_TO_SMASH.
 * Its state is Swim, Run or Smash and is synced from the server. Update picks the state, the
 * animation and the particles on every peer. Only the server adds up smash time and destroys the
 * raft after TIME_TO_DESTROY_RAFT. The FindTargetRaft and MovementLogic overrides keep the target
 * and the velocity consistent with the state. When the raft grid is empty, the crab drifts away
 * instead.
 */
using UnityEngine;
using Mirror;

public class CrabEnemyController : EnemyController
{
    [Header("Crab Values")]

    [SyncVar] [SerializeField] protected CrabState crabState;
    /// <summary>
    /// Seconds of smashing so far. It is reset when the crab leaves Smash on the server, after a
    /// raft is destroyed, when the grid is empty and on reset.
    /// </summary>
    [SerializeField] private float smashTime;
    private const float TIME_TO_DESTROY_RAFT = 0.75f; //sec
    private const float DISTANCE_TO_SMASH = 0.1f; //m

    [Header("Crab References")]

    [SerializeField] private ParticleSystem cloudParticleSystem;
    [SerializeField] private ParticleSystem woodParticleSystem;
    [SerializeField] private RaftController targetRaft;
    [SerializeField] private FMODAudio audioDismantle;

    protected int Ani_Swim;
    protected int Ani_Run;
    protected int Ani_Smash;

    protected override void Awake()
    {
        base.Awake();

        CreateAniStates();
    }

    protected override void ResetValues(bool _unspawn)
    {
        // Cleared before the base reset runs, so the crab always starts in Swim with no smash
        // progress.
        smashTime = 0f;

        crabState = CrabState.Swim;

        base.ResetValues(_unspawn);
    }

    protected override void Update()
    {
        base.Update();

        CrabAniState();

        //Changes to smashing if im close targetting a raft
        if (enemyTarget != null && CoolFunctions.SmartDistance(trans.position, enemyTarget.position) <= DISTANCE_TO_SMASH)
        {
            // This check runs on every peer each frame, so clients also switch to Smash locally
            // when close enough.
            SetCrabState(CrabState.Smash);
        }
        // Out of reach, the server leaves Smash and starts the smash over; clients keep the synced state.
        else if (crabState != CrabState.Smash || isServer)
        {
            // Progress is not kept across a break: leaving Smash at 0.5 s and returning starts
            // again from 0 instead of finishing after 0.25 s more.
            if (crabState == CrabState.Smash)
            {
                smashTime = 0f;
            }

            CrabAniStateGround();
        }

        // The particles follow crabState, which is synced, so clients show them without extra
        // messages.
        SmashParticleLogic();

        // Only the server times the smash, so the raft is destroyed once rather than once per
        // peer.
        if (isServer && crabState == CrabState.Smash)
        {
            SmashLogic();
        }
    }

    private void CrabAniStateGround()
    {
        //No raft is left to seek
        if (RaftCheckerController.CheckForRaftLand(groundLayer, trans.position) == false)
        {
            // The crab swims when the ground check at its position finds no raft land, and runs
            // otherwise.
            SetCrabState(CrabState.Swim);
            return;
        }

        SetCrabState(CrabState.Run);
    }

    [Server]
    protected void SmashLogic()
    {
        smashTime += Time.deltaTime;

        // Example: smashing at 60 frames per second adds about 1/60 s per frame, so the raft goes
        // after roughly 45 frames.
        if (smashTime >= TIME_TO_DESTROY_RAFT && targetRaft != null)
        {
            // After destroying, the target is cleared so FindTargetRaft picks the next closest
            // raft. The ground state is chosen at once, so the crab leaves Smash in the same
            // frame.
            targetRaft.DestroyRaft(this, false);
            RpcPlayCrabDismantleAudio();
            smashTime = 0f;
            SetEnemyTarget(null);
            targetRaft = null;
            CrabAniStateGround();
        }
    }

    protected void SmashParticleLogic()
    {
        if (crabState == CrabState.Smash && cloudParticleSystem.isPlaying == false)
        {
            cloudParticleSystem.Play();
        }
        else if (crabState != CrabState.Smash && cloudParticleSystem.isPlaying == true)
        {
            cloudParticleSystem.Stop();
        }

        if (crabState == CrabState.Smash && woodParticleSystem.isPlaying == false)
        {
            woodParticleSystem.Play();
        }
        else if (crabState != CrabState.Smash && woodParticleSystem.isPlaying == true)
        {
            woodParticleSystem.Stop();
        }
    }

    [ClientRpc]
    protected void RpcPlayCrabDismantleAudio()
    {
        // Marked ClientRpc, so the dismantle sound plays on each client, not only on the server.
        audioDismantle.PlayOneShot();
    }

    protected override void FindTargetRaft()
    {
        //This is for when players dismantle all rafts before we reach diving
        if (RaftManager.Instance.GetEmptyRaftGrid())
        {
            // With no rafts left, every target and all progress are dropped, and the crab returns
            // to Swim or Run.
            smashTime = 0f;
            SetEnemyTarget(null);
            targetRaft = null;
            CrabAniStateGround();
            return;
        }

        if ((enemyTarget == null && crabState != CrabState.Smash) || targetRaft.GetRaftType() == RaftType.Null)
        {
            // A new target is taken when the crab has none and is not smashing, or when its
            // current raft reports RaftType.Null. The closest raft to the crab is chosen.
            SetEnemyTarget(RaftManager.Instance.GetClosestRaftTransform(trans.position));

            if (enemyTarget != null)
            {
                // The RaftController is cached so SmashLogic can destroy the raft without another
                // lookup.
                targetRaft = enemyTarget.GetComponent<RaftController>();
            }
        }
    }

    protected override void MovementLogic()
    {
        if (crabState != CrabState.Smash)
        {
            //This is for when players dismantle all rafts before we reach diving
            if (enemyTarget == null && RaftManager.Instance.GetEmptyRaftGrid())
            {
                // With no target and no rafts, the crab moves at half its base speed along
                // randomGameOverDirection, plus any knockback.
                float fullSpeed = GetFullSpeed(FullSpeedType.NoMod, speed * 0.5f);
                rb.velocity = (randomGameOverDirection * fullSpeed) + GetKnockbackValue(true);
            }
            else
            {
                base.MovementLogic();
            }
        }
        else
        {           
            // While smashing, the crab only moves if knocked back, so it stays on the raft it is
            // breaking.
            rb.velocity = GetKnockbackValue(true);
        }
    }

    protected void CrabAniState()
    {
        int aniState = GetAniState();

        // A zero-length transition snaps straight to the state's animation. It is called every
        // frame from Update.
        ani.CrossFade(aniState, 0f, 0);
    }

    protected int GetAniState()
    {
        if (crabState == CrabState.Run)
        {
            return Ani_Run;
        }
        else if (crabState == CrabState.Smash)
        {
            return Ani_Smash;
        }
        else
        {
            return Ani_Swim;
        }
    }

    protected void CreateAniStates()
    {
        // The hashes use full "Base.<state>" paths, so they match states on the animator's Base
        // layer.
        Ani_Swim = Animator.StringToHash("Base.Swim");
        Ani_Run = Animator.StringToHash("Base.Run");
        Ani_Smash = Animator.StringToHash("Base.Smash");
    }

    protected void SetCrabState(CrabState _state)
    {
        crabState = _state;
    }
}
