/*
 * Runs an eel enemy through a repeating cycle on the server. The cycle goes from submerged to a
 * warning, then jumps out and charges. It fires four electric bullets in a plus or cross pattern,
 * falls back under and moves to a new spot. eelState is a SyncVar: its hook plays the emerge and
 * submerge sounds, and Update on every peer sets the damage flags, colliders and animation from
 * it. Activate starts the EelEmerge coroutine only on the server. ResetValues stops it when the
 * eel is unspawned.
 */
using System.Collections;
using UnityEngine;
using Mirror;
using JamesFrowen.Spawning;

public class EelEnemyController : EnemyController
{
    [Header("Eel Values")]

    [SyncVar(hook = nameof(OnEelStateChange))]
    [SerializeField] protected EelState eelState;
    /// <summary>
    /// When true, bullets, warning lines and the charge-shot visual are turned 45 degrees, forming
    /// an X instead of a plus.
    /// </summary>
    [SyncVar] [SerializeField] protected bool shootCrossPattern = true;
    private Vector2 randomEelWaitTime = new Vector2(0.5f, 1.25f);
    /// <summary>
    /// One cycle lasts 1 + 1 + 0.45 + 0.8 + 0.2 + 0.5 + 0.25 = 4.2 s, plus a random 0.5–1.25 s
    /// wait, so 4.7–5.45 s in total.
    /// </summary>
    private const float EEL_EMERGE_TIME = 1f;
    private const float EEL_WARNING_TIME = 1f;
    private const float EEL_JUMP_TIME = 0.45f;
    private const float EEL_CHARGE_TIME = 1f;
    private const float EEL_SHOOT_WARNING_TIME = 0.8f;
    private const float EEL_FALL_TIME = 0.5f;
    private const float EEL_POSITION_TIME = 0.25f;

    [Header("Eel References")]

    [SerializeField] protected Transform eelChargeShots;
    [SerializeField] protected SpriteRenderer srWarning;
    [SerializeField] protected SpriteRenderer srWarningOutline;
    protected Coroutine eelCoroutine;

    [Header("Eel Sounds")]

    [SerializeField] protected FMODAudio audioSubmerge;
    [SerializeField] protected FMODAudio audioEmerge;
    [SerializeField] protected FMODAudio audioShoot;

    protected int Ani_Underwater;
    protected int Ani_Jump;
    protected int Ani_Charge;
    protected int Ani_Fall;
    protected int Ani_Warning;

    protected override void Awake()
    {
        base.Awake();

        CreateAniStates();
    }

    protected override void Update()
    {
        base.Update();

        EelAniState();

        // The eel never hurts players on contact. It damages rafts and has active colliders only
        // in Jump, Charge and Fall.
        canDamagePlayers = false;
        canDamageRafts = (GetUnderwater() == false);
        hurtbox.enabled = (GetUnderwater() == false);
        hitbox.enabled = (GetUnderwater() == false);

        eelChargeShots.transform.localEulerAngles = new Vector3(0, 0, (shootCrossPattern ? 45 : 0));

        // The sprite is mirrored whenever the eel sits left of x = 0.
        sr.flipX = trans.position.x < 0;
    }

    public override void Activate()
    {
        base.Activate();

        // Any running cycle is stopped before a new one starts, so a reactivated eel never runs
        // two loops at once.
        if (isServer)
        {
            SetEelState(EelState.Underwater);
            // Random starting pattern. The loop flips it before the first volley, so the first
            // shots use the opposite of this value.
            shootCrossPattern = CoolFunctions.RandomBoolean();

            if (eelCoroutine != null)
            {
                StopCoroutine(eelCoroutine);
            }

            eelCoroutine = StartCoroutine(EelEmerge());
        }
    }

    protected override void ResetValues(bool _unspawn)
    {
        base.ResetValues(_unspawn);

        if (_unspawn == true)
        {
            // Sent as a command that needs no authority, so any peer resetting the eel can return
            // it to Underwater on the server.
            CmdSetEelState(EelState.Underwater);

            if (eelCoroutine != null)
            {
                StopCoroutine(eelCoroutine);
            }
        }
    }

    public override bool GetUnderwater()
    {
        // Warning counts as underwater, so the eel stays harmless and without colliders until it
        // jumps.
        return eelState == EelState.Underwater || eelState == EelState.Warning;
    }

    [Command(requiresAuthority = false)]
    protected void CmdSetEelState(EelState _eelState)
    {
        SetEelState(_eelState);
    }

    [Server]
    protected void SetEelState(EelState _eelState)
    {
        eelState = _eelState;

        // Entering Underwater or Warning calls DestroyThirdEyePortal.
        if (GetUnderwater())
        {
            DestroyThirdEyePortal();
        }
    }

    [Server]
    private IEnumerator EelEmerge()
    {
        // Health is checked only at the start of each cycle, so a cycle in progress runs on until
        // it ends or the coroutine is stopped.
        while (health > 0)
        {
            yield return CoolFunctions.GetWait(EEL_EMERGE_TIME);

            //Warning state pops up first
            SetEelState(EelState.Warning);
            yield return CoolFunctions.GetWait(EEL_WARNING_TIME);

            //Then the eel emerges and bursts out of water (jump state)
            SetEelState(EelState.Jump);
            yield return CoolFunctions.GetWait(EEL_JUMP_TIME);

            //Then he charges for a second before shooting
            SetEelState(EelState.Charge);
            // Flipped on each charge, so successive volleys alternate between the plus and cross
            // patterns.
            shootCrossPattern = !shootCrossPattern;
            yield return CoolFunctions.GetWait(EEL_SHOOT_WARNING_TIME);

            //This is for the warning lines
            CreateEelShootWarningLines();
            // The warning lines appear 0.8 × 0.25 = 0.2 s before the bullets fire.
            yield return CoolFunctions.GetWait(EEL_SHOOT_WARNING_TIME * 0.25f);

            //Then he shoots and falls back into the water
            RpcShootElectricBullets();
            SetEelState(EelState.Fall);
            yield return CoolFunctions.GetWait(EEL_FALL_TIME);

            //Then after a slight delay it moves the eel position quickly
            SetEelState(EelState.Underwater);
            yield return CoolFunctions.GetWait(EEL_POSITION_TIME);
            // The eel moves 0.25 s after submerging, while it cannot be hit, and only then waits
            // to emerge again.
            SetPosition(GetRandomSpotWithoutRaft(100));

            //Then after a delay it goes back to emerging state
            yield return CoolFunctions.GetWait(Random.Range(randomEelWaitTime.x, randomEelWaitTime.y));
        }
    }

    [ClientRpc]
    public void RpcShootElectricBullets()
    {
        // Four bullets go out at 0, 90, 180 and 270 degrees, or at 45, 135, 225 and 315 in the
        // cross pattern.
        for (int i = 0; i < 4; i++)
        {
            audioShoot.PlaySpacialInstance(centerTransform, false);
            float rot = (i * 90f);

            if (shootCrossPattern)
            {
                rot += 45;
            }

            float size = 1f;

            // With the shrink ray trinket active, every bullet uses SHRINK_RAY_SCALE instead of 1.
            if (TrinketManager.CheckToShrinkRay() == true)
            {
                size = TrinketManager.SHRINK_RAY_SCALE;
            }

            PrefabPoolBehaviour poolableObject = PoolManager.Instance.GetElectricBulletPool().Spawn(centerTransform.position);
            EnemyBulletController bullet = poolableObject.GetComponent<EnemyBulletController>();
            // Each client spawns its own pooled bullets. isServer is passed on, so only the host's
            // copies receive true.
            bullet.Activate(isServer, rot, size);
        }
    }

    public void WarningFlashColor(int _num)
    {
        // An argument of 1 selects the thirty-percent fill; any other value uses the full fill.
        WarningColorFillType type = WarningColorFillType.Full;

        if (_num == 1)
        {
            type = WarningColorFillType.Thirty;
        }

        WarningFlashColor(srWarning, type, true);
        WarningFlashColor(srWarningOutline, type, false);
    }

    protected void CreateEelShootWarningLines()
    {
        for (int i = 0; i < 4; i++)
        {
            float rot = (i * 90f);
            if (shootCrossPattern)
            {
                rot += 45f;
            }

            // The lines use the same angles as RpcShootElectricBullets, so each one previews a
            // bullet's path.
            CreateShootWarningLine(centerTransform.position, rot, 0.35f, 0.075f);
        }
    }

    protected virtual void EelAniState()
    {
        int aniState = GetAniState();

        ani.CrossFade(aniState, 0f, 0);
    }

    protected int GetAniState()
    {
        if (eelState == EelState.Jump)
        {
            return Ani_Jump;
        }
        else if (eelState == EelState.Charge)
        {
            return Ani_Charge;
        }
        else if (eelState == EelState.Fall)
        {
            return Ani_Fall;
        }
        else if (eelState == EelState.Warning)
        {
            return Ani_Warning;
        }
        else
        {
            return Ani_Underwater;
        }
    }

    protected void CreateAniStates()
    {
        Ani_Underwater = Animator.StringToHash("Base.Underwater");
        Ani_Fall = Animator.StringToHash("Base.Fall");
        Ani_Charge = Animator.StringToHash("Base.Charge");
        Ani_Jump = Animator.StringToHash("Base.Jump");
        Ani_Warning = Animator.StringToHash("Base.Warning");
    }

    protected void OnEelStateChange(EelState _oldState, EelState _newState)
    {
        // The hook runs when the synced state changes. The emerge sound needs Warning followed by
        // Jump, and the submerge sound needs Fall followed by Underwater, which are the
        // transitions the cycle produces.
        if (_oldState == EelState.Warning && _newState == EelState.Jump)
        {
            audioEmerge.PlaySpacialInstance(centerTransform, false);
        }
        else if (_oldState == EelState.Fall && _newState == EelState.Underwater)
        {
            audioSubmerge.PlaySpacialInstance(centerTransform, false);
        }
    }
}
