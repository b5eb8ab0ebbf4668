/*
 * A networked hired ally that waits on the merchant ship until a player buys it, then wanders the
 * raft, swims, shoots nearby enemies and dies. The server's call to
 * RpcSetMercenaryContentWithIndex runs on every client. It resets the instance, loads content by
 * index, applies stats and weapon, and seats the ally on a ship passenger spot. On the server it
 * also rolls trinkets, then tells clients to set up the NPC after a short delay. CmdBought sets
 * the synced bought flag, detaches the ally on clients and starts the server's movement-decision
 * loop. The synced state field drives animation and weapon visibility on every client.
 */
using System.Collections;
using UnityEngine;
using Mirror;
using Torrolin.Works;
using FMODUnity;

public class MercenaryController : HelperAllyController
{
    /// <summary>
    /// Returned by GetTargetCooldownMax and used by FindClosestEnemy in place of whatever cooldown
    /// the caller passes.
    /// </summary>
    private const float MERC_TARGET_COOLDOWN_MAX = 0.1f;

    [Header("Mercenary Values")]
    [SyncVar]
    [SerializeField] private bool mercenaryBought = false;
    /// <summary>
    /// Changed only through SetMercenaryState; reaching Dead ends the ChooseMovementAction loop.
    /// </summary>
    [SyncVar]
    [SerializeField] private MercenaryState state = MercenaryState.Idle;
    /// <summary>
    /// Most stats, speeds, radii and offsets are read from this content, so the logic that uses
    /// them must not run until it is assigned.
    /// </summary>
    [SerializeField] private MercenaryContentObject mercenaryContent = null;
    [SerializeField] private MercenaryAnimatorController mercenaryAnimator = null;
    [SerializeField] private MercenaryNPCController mercenaryNPC = null;

    [Header("Audio")]
    [Header("Debug")]
    [SerializeField] private Transform moveArrow = null;
    /// <summary>
    /// Placed on the half-unit probe point that is tested for raft ground.
    /// </summary>
    [SerializeField] private Transform movePosToSprite = null;

    protected override void Awake()
    {
        base.Awake();

        characterName = "Mercenary";
    }

    // Update is called once per frame
    protected override void Update()
    {
        // Nothing runs until SetupMercenary sets this, because base, shooting and weapon logic
        // read mercenaryContent.
        if (setup)
        {

            base.Update();

            ShootLogic();
            CheckWeaponState();
        }
    }

    [ClientRpc]
    public void RpcSetMercenaryContentWithIndex(int _playerNumber, int _mercIndex)
    {
        // Resetting first makes a reused instance unbought and Idle before the new content is
        // applied.
        ResetValues();
        SetPlayerIndex(_playerNumber);

        mercenaryContent = Singleton<ContentManager>.Instance.GetMercenary(_mercIndex);

        SetupMercenary();
    }
    private void SetupMercenary()
    {
        EntitySetup();

        // Only the server rolls trinkets, so the random draw happens once, and clients get the NPC
        // setup through the delayed RPC.
        if (isServer)
        {
            CmdSetupTrinkets();
        }

        // The cast truncates, so a content health of 12.7 gives 12.
        healthMax = (int)mercenaryContent.Health;
        health = healthMax;

        mercenaryAnimator.SetMercenaryContent(mercenaryContent);

        HelperWeaponSetup(mercenaryContent.DefaultWeapon);
        
        enemySearcher.SetRadius(mercenaryContent.ShootEnemyRadius);

        offscreenIndicator.Activate(OffscreenIndicatorType.Egg);

        // If the event ship has no MerchantShipController the parent is left unchanged, but the
        // local position is still zeroed below.
        MerchantShipController merchantShip = GameManager.Instance.GetEventShipController().GetComponent<MerchantShipController>();
        if (merchantShip != null)
        {
            // Spot 1 is used when the first shop slot is the mercenary event; every other case
            // uses spot 2.
            if(merchantShip.GetShopEventType1() == ShopEventType.Mercenary)
            {
                trans.parent = merchantShip.GetPassengerSpot1();
            }
            else
            {
                trans.parent = merchantShip.GetPassengerSpot2();
            }
        }
        trans.localPosition = Vector3.zero;

        setup = true;
    }

    protected override void ResetValues()
    {
        base.ResetValues();

        mercenaryBought = false;

        SetMercenaryState(MercenaryState.Idle);
    }

    [Command(requiresAuthority = false)]
    private void CmdSetupTrinkets()
    {
        EntityTrinketsHeld.Clear();

        // The loop count sets how many trinkets are held: 0 gives 1, 1 gives 2 and 2 or more gives
        // 3.
        int trinketCount = 1;

        if (GameManager.Instance.LoopCount == 1)
        {
            trinketCount = 2;
        }
        else if (GameManager.Instance.LoopCount > 1)
        {
            trinketCount = 3;
        }

        for (int i = 0; i < trinketCount; i++)
        {
            // Each pick uses the Buddies seed offset and is independent, so one trinket type can
            // be held more than once, and GetTrinketCount counts each copy.
            TrinketType trinket = mercenaryContent.MercTrinkets[RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Buddies, 0, mercenaryContent.MercTrinkets.Length, false)].Trinket;

            EntityTrinketsHeld.Add(trinket);
        }

        StartCoroutine(DelaySetupMercNpc());
    }

    [Server]
    private IEnumerator DelaySetupMercNpc()
    {
        // The NPC setup RPC goes out a quarter second after the trinkets are rolled.
        yield return CoolFunctions.GetWait(0.25f);

        RpcSetupMercNpc();
    }
    [ClientRpc]
    private void RpcSetupMercNpc()
    {
        mercenaryNPC.Setup();
    }

    [Command(requiresAuthority = false)]
    public void CmdBought(int _playerIndex)
    {
        Singleton<AnalyticsManager>.Instance.PassengerShopPurchaseCall(GameManager.Instance.TryGetGamePlayer(_playerIndex), "Mercenary", GetMercenaryContentObject().Character.ToString(), "Blank");

        // The mercenary count is raised here and lowered in RpcPoolDestroySelf, but only for
        // bought instances.
        PoolManager.Instance.AddMercenaryCount(1);

        mercenaryBought = true;

        RpcBought(_playerIndex);

        // This server loop keeps choosing whether to move until the state becomes Dead.
        StartCoroutine(ChooseMovementAction());
    }

    [ClientRpc]
    public void RpcBought(int _playerIndex)
    {
        Singleton<MainManager>.Instance.GetTextLogController().CreateTextLogMessage(TextLogMessageType.ShopPurchaseMerc, _playerIndex, TrinketType.BLANK);

        // Leaving the passenger spot makes the ally move in world space and stops it following the
        // ship.
        transform.parent = null;
    }

    protected override void HelperWeaponSetup(WeaponContentObject _weapon)
    {
        base.HelperWeaponSetup(_weapon);

        // Firing is 10 percent slower than the weapon allows, so a cooldown of 0.5 becomes 0.55.
        shootCooldownMax = currentWeaponContentObject.ShootCooldown * 1.1f;
    }

    protected override void AniStateLogic()
    {
        // Before purchase the state is only Talk, when a player is in NPC range, or Idle.
        if (!mercenaryBought && livingState == LivingState.Normal)
        {
            if (mercenaryNPC.GetPlayerInRange())
            {
                SetMercenaryState(MercenaryState.Talk);
            }
            else
            {
                SetMercenaryState(MercenaryState.Idle);
            }
        }
        else
        {
            // This branch also runs when the ally is not in the Normal living state, but then
            // GetMercenaryActive is false and the state stays as it is, so Dead persists. Air
            // leaves the state untouched too.
            if (GetMercenaryActive())
            {
                if (CheckIfStunned())
                {
                    SetMercenaryState(MercenaryState.Stunned);
                }
                else if (groundState == GroundState.Water)
                {
                    SetMercenaryState(MercenaryState.Swim);
                }
                else if (groundState == GroundState.Land)
                {
                    if (moving)
                    {
                        SetMercenaryState(MercenaryState.Run);
                    }
                    else
                    {
                        SetMercenaryState(MercenaryState.Idle);
                    }
                }
            }
        }

        if (mercenaryContent != null)
        {
            mercenaryAnimator.SetAniState(state, groundState == GroundState.Land);
        }

        FaceRightUpdate(shootAiming);
    }

    protected override void CheckWeaponState()
    {
        base.CheckWeaponState();

        // The weapon shows only once the ally is bought and Idle or Running, so it is hidden while
        // talking, swimming, stunned or dead.
        weaponSprite.enabled = (mercenaryBought && (state == MercenaryState.Idle || state == MercenaryState.Run));
    }

    public override float CalculateBaseDamageDealt()
    {
        // A base of 10 with a multiplier of 1.5 gives 15.
        return base.CalculateBaseDamageDealt() * mercenaryContent.DamageMultiplier;
    }


    protected override void GroundLogic()
    {
        // Air is never changed here; the raft checker only switches between Land and Water.
        if (groundState != GroundState.Air)
        {
            if (raftChecker.GetOnGround())
            {
                SetGroundState(GroundState.Land);
            }
            else
            {
                SetGroundState(GroundState.Water);
            }
        }
    }

    [Server]
    protected override void MovementLogic()
    {
        if (!Singleton<TimeManager>.Instance.GetPaused() && !GameManager.Instance.IsSafeBiome() && GetMercenaryActive() && groundState != GroundState.Air && !CheckIfStunned())
        {
            if(moving || groundState != GroundState.Land)
            {
                // Content speeds are divided by 100, so a SwimSpeed of 250 eases toward 2.5 per
                // step. In water the ally keeps moving even when moving is false.
                currentSpeed = Mathf.Lerp(currentSpeed, (groundState == GroundState.Water ? mercenaryContent.SwimSpeed : mercenaryContent.GroundSpeed) / 100f, MOVE_ACCEL);
            }
            else
            {
                currentSpeed = Mathf.Lerp(currentSpeed, 0f, MOVE_DECEL);
            }

            moveDirection = CoolFunctions.ClampAngle360(moveDirection);

            float moveSpeed = currentSpeed * GetStatusSlowSpeed();

            // The probe point is a fixed 0.5 ahead, while the actual step is moveSpeed ahead in
            // the same direction.
            float movePosCheckX = trans.position.x + CoolFunctions.LengthDirX(0.5f, moveDirection);
            float movePosCheckY = trans.position.y + CoolFunctions.LengthDirY(0.5f, moveDirection);
            float movePosGoX = trans.position.x + CoolFunctions.LengthDirX(moveSpeed, moveDirection);
            float movePosGoY = trans.position.y + CoolFunctions.LengthDirY(moveSpeed, moveDirection);

            movePosCheck = new Vector2(movePosCheckX, movePosCheckY);
            movePosGo = new Vector2(movePosGoX, movePosGoY);

            movePosToSprite.position = movePosCheck;

            // On land the ally steps only if the probe point is raft ground, so it turns at edges;
            // in water it always steps.
            if (RaftCheckerController.CheckForRaftLand(groundLayer, movePosCheck) || groundState != GroundState.Land)
            {
                rb.MovePosition(movePosGo);
            }
            else
            {
                // Integer Random.Range excludes the maximum, so angleCorrect is 50 to 99. With 70
                // the turn lies between -70 and 69 degrees.
                int angleCorrect = Random.Range(50, 100);

                moveDirection += Random.Range(-angleCorrect, angleCorrect);
            }
        }

        moveArrow.localEulerAngles = new Vector3(0f, 0f, moveDirection);
    }

    [Server]
    private IEnumerator ChooseMovementAction()
    {
        while (state != MercenaryState.Dead)
        {
            // The wait is a random float between the content's MovementActionTime x and y.
            yield return CoolFunctions.GetWait(Random.Range(mercenaryContent.MovementActionTime.x, mercenaryContent.MovementActionTime.y));

            FindClosestPlayer();

            // The integer range gives 0, 1 or 2, so the ally starts moving one time in three, and
            // never in a safe biome.
            if (Random.Range(0, 3) == 0 && !GameManager.Instance.IsSafeBiome())
            {
                moving = true;
            }
            else
            {
                moving = false;
            }
        }
    }

    protected override void FindClosestEnemy(float _shootRadius, float _targetCooldownMax)
    {
        // Both arguments are ignored in favour of the content radius and the mercenary cooldown.
        base.FindClosestEnemy(mercenaryContent.ShootEnemyRadius, GetTargetCooldownMax());
    }

    #region Death
    [Command(requiresAuthority = false)]
    protected override void CmdDie()
    {
        SetMercenaryState(MercenaryState.Dead);

        livingState = LivingState.Dead;

        StartCoroutine(DieDestroySelf());
    }

    [Command(requiresAuthority = false)]
    public void CmdDestroyMerc()
    {
        RpcPoolDestroySelf();
    }

    [ClientRpc]
    protected override void RpcPoolDestroySelf()
    {
        // Only the server changes the count, and only for bought instances, matching the increment
        // in CmdBought.
        if (isServer && mercenaryBought == true)
        {
            PoolManager.Instance.AddMercenaryCount(-1);
        }

        base.RpcPoolDestroySelf();
    }
    #endregion

    #region Get
    public MercenaryState GetMercenaryState() { return state; }
    public bool GetMercBought() { return mercenaryBought; }
    public MercenaryContentObject GetMercenaryContentObject() { return mercenaryContent; }
    /// <summary>
    /// For held trinkets {A, A, B}, asking for A returns 2.
    /// </summary>
    public override int GetTrinketCount(TrinketType _trinket)
    {
        int trinkets = 0;

        foreach (TrinketType trinket in EntityTrinketsHeld)
        {
            if (trinket == _trinket)
            {
                trinkets++;
            }
        }

        return trinkets;
    }
    #endregion
    private bool GetMercenaryActive() { return mercenaryBought && livingState == LivingState.Normal; }

    protected override bool GetStateIsRunOrIdle() { return (state == MercenaryState.Idle || state == MercenaryState.Run); }

    protected override float GetShootEnemyRadius() { return mercenaryContent.ShootEnemyRadius; }

    protected override float GetTargetCooldownMax() { return MERC_TARGET_COOLDOWN_MAX; }

    public override Vector3 GetItemOffset()
    {
        // The item offset depends on both the state and the current animation frame.
        return mercenaryContent.GetOffset(state, mercenaryAnimator.GetCurrentFrame());
    }

    protected override Vector3 GetExtraWeaponParentOffset()
    {
        return mercenaryContent.GetExtraWeaponOffset();
    }

    public override void SetGroundState(GroundState _groundState)
    {
        // Emerge or submerge audio plays only on an actual change of ground state, not on repeated
        // calls with the same value.
        if (_groundState != groundState)
        {
            if (_groundState == GroundState.Land)
            {
                mercenaryAnimator.PlayAudioEmerge();
            }
            else if (_groundState == GroundState.Water)
            {
                mercenaryAnimator.PlayAudioSubmerge();
            }
        }

        base.SetGroundState(_groundState);
    }

    #region Set
    private void SetMercenaryState(MercenaryState _state) { state = _state; }
    #endregion

    protected override void OnHealthChange(float _oldHealth, float _newHealth)
    {
        // Damage plays the hurt sound and squishes the scale. Any other change clamps health back
        // to healthMax.
        if (_newHealth < _oldHealth)
        {
            mercenaryContent.AudioHurt.PlaySpacialInstance(centerTransform, false);

            currentScaleSize = squishSize;
        }
        else
        {
            if (health > healthMax)
            {
                health = healthMax;
            }
        }
    }
}
