/*
 * Runs one in-game player on top of the shared player base: the per-frame update chain, breath and
 * health, turning into a ghost on death and reviving, taking damage, trinket chests and bottles,
 * and shop purchases. Trigger callbacks pick the nearest candidate pickup and store it in
 * potentialTrinketPickup or potentialShopPickup. An interact press then sends a server Command,
 * which checks that candidate against server state and answers the owning client through a
 * TargetRpc that applies the reward locally. Health, breath and damage cooldowns change only on
 * the owning instance, while visual effects reach every client through Command-to-ClientRpc
 * relays. Setup waits until the game has started, then SetupGamePlayer assigns indices, content
 * and room-player links, with a follow-up one second later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mirror;
using Steamworks;

public class GamePlayer : PlayerBase
{
    #region General
    /// <summary>
    /// Index of the chest this player is inside; -1 means none, and ResetFromChest puts it back to
    /// -1.
    /// </summary>
    private int chestIndex = -1;
    /// <summary>
    /// World position saved just before the player is moved into a chest's use point, restored once
    /// a trinket is chosen.
    /// </summary>
    private Vector3 returnPosition = Vector3.zero;
    [HeaderAttribute("Game Player References")]
    [SerializeField] Transform trinketObtainExpression;
    [SerializeField] ParticleMaterialEditController heartParticleEffect;
    [SerializeField] ParticleSystem sweatParticleEffect;
    [SerializeField] PlayerHurtsparkController hurtSparkEffect;
    [SerializeField] SpriteRenderer lagLightSR;
    [SerializeField] MagnetController magnetController;
    /// <summary>
    /// Cached in Start so AuthorityUpdate can rotate the light every frame without another
    /// transform lookup.
    /// </summary>
    private Transform lagLightTrans;

    [HeaderAttribute("Heart Materials")]
    [SerializeField] Material heartMaterial;
    [SerializeField] Material robotoLightningHeartMaterial;
    [SerializeField] Material orangeSodaHeartMaterial;

    [HeaderAttribute("Audio")]
    [SerializeField] FMODAudio audioGhostMorph;
    [SerializeField] FMODAudio audioRevive;

    [HeaderAttribute("Game UI Components")]
    [SerializeField] PlayerBottomArrowController playerBottomArrow;
    [SerializeField] CanvasGroup soulMeterCanvasGroup;
    [SerializeField] UnityEngine.UI.Image soulMeterImageFill;
    [SerializeField] GamePlayerDisplayController gamePlayerDisplayController;
    [SerializeField] PlayerHealthController playerHealthController;
    GameOverPlayerDisplayController localGameOverPlayerDisplay;
    #endregion
    
    #region Other
    /// <summary>
    /// The trinket-obtained popup is tilted by a random angle within plus or minus this many
    /// degrees.
    /// </summary>
    private const float TRINKET_OBTAIN_EXPRESSION_ANGLE = 45f;
    /// <summary>
    /// Per-enemy damage totals, capped at ENEMY_DAMAGE_DATA_MAX entries by UpdateEnemyDamageRecord.
    /// </summary>
    private List<EnemyDamageData> topEnemyDamageData = new List<EnemyDamageData>();
    private const int ENEMY_DAMAGE_DATA_MAX = 15;
    /// <summary>
    /// ChooseChestTrinket retries every 0.1 s, so this cap ends the retries after about three
    /// seconds.
    /// </summary>
    private const int CHEST_OBTAIN_ATTEMPT_MAX = 30;

    [HeaderAttribute("Other")]
    [SerializeField][SyncVar] float ghostSoulPower;
    [SerializeField][SyncVar] private bool retryReadyUp;
    private Vector2 cursorSetPosition = Vector2.zero;
    #endregion
    
    #region Trinket Logic
    private const float LIFE_STEAL_COOLDOWN = 2f;
    /// <summary>
    /// Set again on every call to SetPotentialTrinketPickup that is allowed through, so it is true
    /// exactly when a candidate was set.
    /// </summary>
    private bool canPickupTrinket;
    private TrinketDropController potentialTrinketPickup;
    /// <summary>
    /// Refilled from the RaftKit trinket count each wave, raised by one per RaftKit obtained, and
    /// lowered by whatever AttemptRaftKit reports it used.
    /// </summary>
    private int raftKitsLeft;
    private float lifeStealCooldown = 0f;
    /// <summary>
    /// Last damage source, used by the damage record and passed as text to death analytics.
    /// </summary>
    private EnemyName lastEnemyHitBy;
    private bool debugInvincibility;
    #endregion

    #region Shop Items
    private bool canBuyShopItem;
    private ShopItemController potentialShopPickup;
    #endregion

    #region UnityFunctions
    /// <summary>
    /// Registers with the game manager on every instance, owned or not, so the manager sees all
    /// players.
    /// </summary>
    protected override void Start()
    {   
        base.Start();
   
        GameManager.Instance.AddGamePlayer(this);

        lagLightTrans = lagLightSR.transform;
    }

    /// <summary>
    /// EntityUpdate and FirstUpdate always run. A dead player, or one whose index is still -1
    /// before setup, skips the cooldown, owner logic and LastUpdate. Ghosts are not Dead, so ghost
    /// logic keeps running.
    /// </summary>
    protected override void Update()
    {
        EntityUpdate();
        FirstUpdate();

        if (livingState == LivingState.Dead || playerIndex == -1)
            return;

        DamageCooldownUpdate();

        if (GetIsOwned())
        {
            AuthorityUpdate();
        }

        LastUpdate();
    }
    
    protected override void FirstUpdate()
    {
        base.FirstUpdate();

        GameDisconnectLogic();
    }

    /// <summary>
    /// Runs only on the owning instance, so breath, death checks, achievements and cooldowns are
    /// driven by the owner alone.
    /// </summary>
    protected override void AuthorityUpdate()
    {
        base.AuthorityUpdate();

        CheckToDie();

        DisplayBreath();

        DebugActions();

        RevealRaftBorder();

        CommunicateWithGameCanvas();

        TrinketCooldowns();

        GameStatsManager.Instance.CheckForAchievements(GetStatIndex());
        
        // Ghosts come back to life as soon as the safe biome is reached; TryToRevive does nothing
        // for non-ghosts.
        if(GameManager.Instance.IsSafeBiome())
            TryToRevive();

        // The light only needs to follow the aim while it is visible; EnemyVisionLogic decides
        // visibility.
        if(lagLightSR.enabled)
            lagLightTrans.localEulerAngles = new Vector3(0, 0, facingAngle);
    }

    /// <summary>
    /// Ghost portal cleanup, soul meter and enemy vision run after the owner logic, on every
    /// instance that got past the early return in Update.
    /// </summary>
    protected override void LastUpdate()
    {
        base.LastUpdate();

        GhostLogic();

        DebugOutput();

        EnemyVisionLogic();
    }

    /// <summary>
    /// Checked on the slow tick until setup succeeds once the game has started.
    /// </summary>
    protected override void SlowUpdateActions()
    {
        base.SlowUpdateActions();

        CheckGamePlayerSetup();
    }
    #endregion
    
    private void DebugOutput()
    {
    }

    #region Checks
    /// <summary>
    /// In the safe biome the movement bound's top is raised by half its height; for example, a
    /// maxDistanceSize.y of 10 gives an offset of 5. Elsewhere the offset is 0.
    /// </summary>
    protected override float CheckForMovementHeightTopOffset()
    {
        if (!GameManager.Instance.IsSafeBiome())
            return 0;

        return maxDistanceSize.y * 0.5f;
    }

    protected override Color GetDefaultShadowColor()
    {
        return Singleton<MainManager>.Instance.GetShadowColor();
    }

    protected override Color GetDefaultUIColor()
    {
        return Singleton<MainManager>.Instance.GetUIColor();
    }
    #endregion
    
    #region RaftBuilding
    // OVERRIDE
    protected override void BuildRaft(int _raftIndex, RaftType _raftState, float _raftCost, SpecialRaftBuildType _specialRaftBuildType = SpecialRaftBuildType.Blank)
    {
        // Lucky Nails rolls once per build. The chance rises with the stack count through the
        // hyperbolic equation with parameter 0.15, and the nail spawns on the raft, aimed along
        // the line from the player's center to the raft.
        if (GetTrinketCount(TrinketType.LuckyNails) > 0 && Random.Range(0f, 1f) < TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.LuckyNails), 0.15f, false))
        {
            CmdLuckyNail(RaftManager.Instance.rafts[_raftIndex].GetTransform().position, CoolFunctions.GetAngleBetweenTwoPoints(centerTransform.position, RaftManager.Instance.rafts[_raftIndex].GetTransform().position));
        }

        // The normal build always happens, whether or not the nail proc fired.
        base.BuildRaft(_raftIndex, _raftState, _raftCost, _specialRaftBuildType);
    }
    #endregion

    #region InteractableLogic
    /// <summary>
    /// Shop and trinket candidates count as interactables on top of whatever the base class
    /// detects.
    /// </summary>
    protected override bool NearInteractable()
    {
        if (potentialShopPickup != null || PotentialTrinketPickupExists())
            return true;

        return base.NearInteractable();
    }

    /// <summary>
    /// Only in local single player: the camera frames the chest while its menu is open, and returns
    /// to players only if it is still on the chest target after the menu closes.
    /// </summary>
    protected override void CameraChestLogic()
    {
        if (Singleton<MainManager>.Instance.CheckIfLocalSinglePlayer())
        {
            if (IsLookingAtChestMenu() && PotentialTrinketPickupExists())
            {
                mainCamera.SetPlayerChestTrans(potentialTrinketPickup.GetTransform());
                mainCamera.SetCameraTargetType(CameraTargetType.ChestMenu);
            }
            else if(!IsLookingAtChestMenu() && mainCamera.GetCameraTargetType() == CameraTargetType.ChestMenu)
            {
                mainCamera.SetCameraTargetType(CameraTargetType.Players);
            }
        }
    }
    #endregion
    
    #region EntityMaterial
    /// <summary>
    /// The HUD icon takes the tint only while the player lives normally, so ghost or death colors
    /// never reach it.
    /// </summary>
    public override void SetEntityMatColor(Color _color)
    {
        base.SetEntityMatColor(_color);

        if (livingState == LivingState.Normal && gamePlayerDisplayController != null)
            gamePlayerDisplayController.SetIconColor(_color);
    }

    public override void SetEntityMatColorOverride(Color _color, float _power)
    {
        base.SetEntityMatColorOverride(_color, _power);

        if (livingState == LivingState.Normal && gamePlayerDisplayController != null)
            gamePlayerDisplayController.SetIconColorOverride(_color, _power);
    }
    #endregion

    #region Ghost
    /// <summary>
    /// As a ghost, the active ability opens a slowing portal. It needs a full cooldown, cannot be
    /// used in the safe biome, and cannot be used after game over.
    /// </summary>
    protected override void CharacterActiveAbility()
    {
        base.CharacterActiveAbility();

        if (livingState == LivingState.Ghost && activeAbilityCooldown >= GHOST_PORTAL_COOLDOWN && !GameManager.Instance.IsSafeBiome() && !GameManager.Instance.GetGameOver())
        {
            ActiveAbilityGhost();
        }
    }

    protected override bool CanEmote()
    {
        return base.CanEmote() && !IsLookingAtChestMenu();
    }

    void ActiveAbilityGhost()
    {
        // Uses this player's own cursor, by localIndex, so each local co-op player aims
        // separately.
        cursorSetPosition = Singleton<CursorManager>.Instance.GetCursor(localIndex).GetPositionWorld();

        CmdCreateGhostPortal(cursorSetPosition);
    }

    /// <summary>
    /// The server only relays the position to every client, so the portal spawns on all of them.
    /// </summary>
    [Command(requiresAuthority = false)]
    void CmdCreateGhostPortal(Vector2 _cursorSetPosition)
    {
        RpcCreateGhostPortal(_cursorSetPosition);
    }

    [ClientRpc]
    void RpcCreateGhostPortal(Vector2 _cursorSetPosition)
    {
        // Each player keeps at most one portal; the old one is switched off before a new one
        // spawns.
        if (ghostSlowPortal != null)
            DestroyGhostPortal();
            
        ghostSlowPortal = PoolManager.Instance.GetPlayerGhostPortalPool().Spawn(_cursorSetPosition).GetComponent<GhostSlowPortalController>();
        ghostSlowPortal.Setup(this);
        ghostSlowPortal.SetColors(characterContentObject.GhostPortalColors);

        // The cooldown is reset on every client, so all copies agree the ability was just used.
        activeAbilityCooldown = 0f;
    }

    /// <summary>
    /// Callers must check ghostSlowPortal for null first, because it is dereferenced before being
    /// cleared.
    /// </summary>
    void DestroyGhostPortal()
    {
        ghostSlowPortal.Toggle(false);
        ghostSlowPortal = null;
    }

    GhostSlowPortalController ghostSlowPortal;
    void GhostLogic()
    {
        // ghost code
        if (ghostSlowPortal != null)
        {
            // A portal stays only while the player is a ghost in the Shoot command state; reviving
            // or changing state removes it.
            if(livingState != LivingState.Ghost || commandState != CommandState.Shoot)
                DestroyGhostPortal();
        }

        if (livingState != LivingState.Ghost)
        {
            // Outside the ghost state the charge is held at zero, so every death starts a fresh
            // meter.
            ghostSoulPower = 0;
        }
        else if (ghostSoulPower >= 1f)
        {
            // With a full meter, an arrow points to the nearest raft so the ghost can find land to
            // revive on.
            Transform raftDirection = RaftManager.Instance.GetClosestRaftTransform(trans.position);
            if (raftDirection != null)
            {
                float angle = CoolFunctions.GetAngleBetweenTwoPoints(trans.position, raftDirection.position);
                playerBottomArrow.SetFrontArrowColor(CoolFunctions.ChangeColorAlpha(characterContentObject.GhostColor, 1));
                playerBottomArrow.SetArrowAngle(angle);
            }

            // A full ghost revives on land; a Shark revives anywhere.
            if ( groundState == GroundState.Land || characterContentObject.Character == CharacterType.Shark)
                TryToRevive();
        }
        // The meter shows while charging (below 1) and the arrow only when full, so at most one of
        // them is visible at a time.
        CoolFunctions.DisplayCanvasGroup(soulMeterCanvasGroup, (ghostSoulPower < 1f && livingState == LivingState.Ghost && !GameManager.Instance.GetGameOver()), false);
        CoolFunctions.DisplayCanvasGroup(playerBottomArrow.GetCanvasGroup(), (ghostSoulPower >= 1f && livingState == LivingState.Ghost && !GameManager.Instance.GetGameOver()), false);
        if (livingState == LivingState.Ghost)
        {
            // Charge grows by deltaTime times GHOST_SOUL_CHARGE_VALUE each frame, and the fill
            // image mirrors the raw value, so 1 means a full bar.
            ghostSoulPower += Time.deltaTime * GHOST_SOUL_CHARGE_VALUE;
            soulMeterImageFill.fillAmount = ghostSoulPower;
        }
    }

    /// <summary>
    /// Delays the change to ghost: 0.5 s, then the server broadcasts a poof, then 0.25 s more
    /// before the state and animation switch.
    /// </summary>
    IEnumerator BecomeGhost()
    {
        yield return CoolFunctions.GetWait(1 * 0.5f);

        if (isServer)
        {
            PoolManager.Instance.RpcSpawnPoofEffect(trans.position, true, 1f);
        }

        yield return CoolFunctions.GetWait(1 * 0.25f);

        // Stored build progress is lost when the player becomes a ghost.
        buildCooldown = 0f;
        SetLivingState(LivingState.Ghost);
        SetAniState(PlayerAniState.GhostIdle, 0, false);
        audioGhostMorph.PlayOneShot();
    }
    #endregion

    #region Breath
    /// <summary>
    /// The breath icon appears only while breath is below maximum, for non-Penguin characters who
    /// are alive. Its fill is the ratio; for example, breathLeft 4 of a BREATH_MAX of 10 shows 0.4.
    /// </summary>
    void DisplayBreath()
    {
        if (breathLeft < BREATH_MAX && characterContentObject.Character != CharacterType.Penguin && livingState == LivingState.Normal)
        {
            playerEffectIconHandler.AddPlayerEffectIcon(PlayerEffectIconType.Breath, -1);
            playerEffectIconHandler.GetBreathIcon().SetFill(breathLeft / BREATH_MAX);
        }
        else
        {
            playerEffectIconHandler.RemovePlayerEffectIcon(PlayerEffectIconType.Breath);
        }
    }
    
    /// <summary>
    /// Only checks the cap before adding, so one frame's gain can leave breathLeft slightly above
    /// BREATH_MAX.
    /// </summary>
    void RegainBreath(float _rate)
    {
        if (breathLeft < BREATH_MAX)
            breathLeft += Time.deltaTime * _rate;
    }

    /// <summary>
    /// Breath is never lost before the game starts, in the safe biome, with debug invincibility, or
    /// during a cutscene.
    /// </summary>
    void DepleteBreath(float _rate)
    {
        if (GameManager.Instance.GetStartGame() && !GameManager.Instance.IsSafeBiome() && !GetDebugInvincibility() && !Singleton<CutsceneManager>.Instance.GetInCutscene())
        {
            if (breathLeft > 0)
            {
                // Dead Fish scales the drain rate by its trinket equation for the current stack
                // count.
                if (GetTrinketCount(TrinketType.DeadFish) > 0)
                    _rate *= TrinketManager.TrinketEquationDeadFish(GetTrinketCount(TrinketType.DeadFish));

                breathLeft -= _rate * Time.deltaTime;
            }
            else if (characterContentObject.Character == CharacterType.Robot)
            {
                // An empty Robot takes 100 damage, enough to kill it outright.
                Damaged(EnemyType.Other, EnemyName.AirLoss, 100);
            }
            else
            {
                // Other characters take 0.5 per call once out of air, but Damaged only lands when
                // the damage cooldown has run out, so the real rate is one hit per cooldown.
                Damaged(EnemyType.Other, EnemyName.AirLoss, 0.5f);
            }
        }
    }

    /// <summary>
    /// Adds or removes a flat amount, capped at BREATH_MAX. A Robot that would reach zero is kept
    /// at 0.06 unless _allowDeath is set, which instead deals lethal air-loss damage. Other
    /// characters may go to zero or below, and DepleteBreath treats that as empty.
    /// </summary>
    protected override void AddSubBreath(float _amount, bool _allowDeath = false)
    {
        breathLeft += _amount;
        
        if(breathLeft > BREATH_MAX)
        {
            breathLeft = BREATH_MAX;
        }
        else if(breathLeft <= 0)
        {
            if (characterContentObject.Character == CharacterType.Robot)
            {
                if (!_allowDeath)
                {
                    breathLeft = 0.06f;
                }
                else if (_allowDeath)
                {
                    Damaged(EnemyType.Other, EnemyName.AirLoss, 100);
                }
            }
        }
    }

    /// <summary>
    /// Owner only. Rates per second: safe biome +2. On land, Human, or Robot without its active
    /// ability, gains +3.5 on a net raft and +2.5 elsewhere; Shark gains +1.25 on a raft and loses
    /// 1 off it once its water reserve is used up. In water, Human or Robot loses 1 unless the
    /// ability is active, and Shark gains +3.5. A Penguin on land or in water neither gains nor
    /// loses here.
    /// </summary>
    protected override void BreathLogic()
    {
        if (GetIsOwned())
        {
            if (!TutorialRestrictBreathing())
            {
                if (GameManager.Instance.IsSafeBiome())
                {
                    RegainBreath(2f);
                }
                else if (groundState == GroundState.Land)
                {
                    bool onRaft = raftChecker.GetOnNetRaft();

                    // Time spent on land builds up while on land and resets to zero on entering
                    // water.
                    timeOnRaft += Time.deltaTime;

                    if (characterContentObject.Character == CharacterType.Human || (characterContentObject.Character == CharacterType.Robot && !GetActiveAbilityActive()))
                    {
                        RegainBreath((onRaft) ? 3.5f : 2.5f);
                    }
                    else if (characterContentObject.Character == CharacterType.Shark)
                    {
                        if (onRaft)
                        {
                            RegainBreath(1.25f);
                        }
                        else if (GetChauncyWaterReserveOver())
                        {
                            DepleteBreath(1f);
                        }
                    }
                }
                else if (groundState == GroundState.Water)
                {
                    timeOnRaft = 0.0f;

                    if (characterContentObject.Character == CharacterType.Human || characterContentObject.Character == CharacterType.Robot)
                    {
                        if (!GetActiveAbilityActive())
                        {
                            DepleteBreath(1f);
                        }
                    }

                    if (characterContentObject.Character == CharacterType.Shark)
                    {
                        RegainBreath(3.5f);
                    }
                }
            }
        }
    }
    #endregion

    #region Health
    /// <summary>
    /// Sets maximum and current health from the character content. Local players in a game also
    /// bind to the HUD health display for their local index.
    /// </summary>
    private void SetupHealth()
    {
        SetHealthMax((int)characterContentObject.Health);
        SetHealth((int)characterContentObject.Health);

        if (GetIsLocal() && Singleton<MainManager>.Instance.GetGameRoomStateIsGame())
        {
            gamePlayerDisplayController = GameManager.Instance.GetGameCanvas().GetGamePlayerDisplayHandler().GetLocalPlayerDisplay(localIndex);
            playerHealthController = gamePlayerDisplayController.GetPlayerHealthController();
        }

    }

    /// <summary>
    /// For non-local players only: stores the given display and health controller when the given
    /// display is null or no health controller has been stored yet.
    /// </summary>
    public void SetGamePlayerDisplayAndHealth(GamePlayerDisplayController _gamePlayerDisplay, PlayerHealthController _playerHealthController)
    {
        if ((_gamePlayerDisplay == null || playerHealthController == null) && !GetIsLocal())
        {
            gamePlayerDisplayController = _gamePlayerDisplay;
            playerHealthController = _playerHealthController;
        }
    }
    
    /// <summary>
    /// Clamps the heal to the trinket-adjusted maximum; for example, health 2.5, max 3 and a heal
    /// of 1 adds 0.5. At or above max nothing happens, not even the effect.
    /// </summary>
    public void Heal(float _heal, PlayerHealType _healType)
    {
        if (GetHealth() < GetTrinketHealthMax())
        {
            if (GetHealth() + _heal > GetTrinketHealthMax())
                _heal = GetTrinketHealthMax() - GetHealth();

            // Only the owner changes health; the heart effect is broadcast from every caller.
            if (GetIsOwned())
                AddHealth(_heal);

            CmdHeartEffect(_healType);
        }
    }

    /// <summary>
    /// Health change hook. On a drop, non-owners play the hurt effect here, because the owner
    /// already played it in Damaged. A rise above the trinket maximum is clamped back.
    /// </summary>
    protected override void OnHealthChange(float _oldHealth, float _newHealth)
    {
        if (_newHealth < _oldHealth)
        {
            if (!GetIsOwned())
                PlayerHurtEffect();
        }
        else if (_newHealth > GetTrinketHealthMax())
        {
            SetHealth(GetTrinketHealthMax());
        }
    }

    /// <summary>
    /// Waits 0.25 s after the CmdRecieveTrinket call in RecieveTrinket, then reads the
    /// trinket-adjusted max. If the max shrank below current health, health is clamped. Otherwise
    /// Romance Novel adds one heart and Macro Mush adds its fixed increase, and other trinkets
    /// change only the max.
    /// </summary>
    protected IEnumerator MaxHealthChange(TrinketType _trinket)
    {
        yield return CoolFunctions.GetWait(1f * 0.25f);
        float trinketHealthMax = GetTrinketHealthMax();
        float oldHealthMax = healthMax;
        SetHealthMax(trinketHealthMax);

        if (oldHealthMax > trinketHealthMax && health > trinketHealthMax)
        {
            SetHealth(trinketHealthMax);
        }
        else if (_trinket == TrinketType.RomanceNovel)
        {
            AddHealth(1);
        }
        else if (_trinket == TrinketType.MacroMush)
        {
            AddHealth(TrinketManager.MACROMUSH_HEALH_INCREASE);
        }
    }

    /// <summary>
    /// Relays the heal type so every client plays the matching heart particles.
    /// </summary>
    [Command(requiresAuthority = false)]
    protected void CmdHeartEffect(PlayerHealType _healType)
    {
        RpcHeartEffect(_healType);
    }

    [ClientRpc]
    protected void RpcHeartEffect(PlayerHealType _healType)
    {
        // The heal type picks both the particle material and the flash color; types without their
        // own material use the plain heart.
        if (_healType == PlayerHealType.RobotoLightning)
        {
            heartParticleEffect.SetParticleSystemMaterial(robotoLightningHeartMaterial);
            heartFlashColor = robotoLightningHeartMaterial.color;
        }
        else if (_healType == PlayerHealType.OrangeSoda)
        {
            heartParticleEffect.SetParticleSystemMaterial(orangeSodaHeartMaterial);
            heartFlashColor = orangeSodaHeartMaterial.color;
        }
        else
        {
            heartParticleEffect.SetParticleSystemMaterial(heartMaterial);
            heartFlashColor = heartMaterial.color;
        }
        heartFlashTime = HEART_FLASH_TIME;

        heartParticleEffect.PlayParticle();
    }
    #endregion

    #region Damaged
    /// <summary>
    /// Damage goes through if the player can be damaged or the enemy name is let through anyway,
    /// and zero damage is ignored. Multipliers stack: for example, 1 damage with a base multiplier
    /// of 1 and the BFF ring active becomes 0.75.
    /// </summary>
    public override void Damaged(EnemyType _enemyType, EnemyName _enemyName, float _damage)
    {
        if (CanBeDamaged(_enemyType) || LetDamageThrough(_enemyName))
        {
            if (_damage != 0)
            {
                _damage *= CalculateBaseDamageTaken();

                lastEnemyHitBy = _enemyName;

                if (bffRingActive)
                    _damage *= 0.75f;

                // Standing on a raft inside the raft grid with kits left tries to use raft kits
                // there; the count drops by the amount AttemptRaftKit reports.
                if (raftKitsLeft > 0 && raftChecker.GetCurrentRaft() != null && GetPlayerInRaftGrid())
                {
                    raftKitsLeft -= RaftManager.Instance.AttemptRaftKit(raftChecker.GetCurrentRaft().GetGridIndex(), GetStatIndex());
                }

                // Only the owner subtracts health and starts the local damage visuals; other
                // instances see the change through OnHealthChange.
                if (GetIsOwned())
                {
                    AddHealth(-_damage);

                    PlayerHurtEffect();

                    // Damaged visual on local player so they know and get iframe
                    base.Damaged(_enemyType, _enemyName, _damage);
                }

                // local and server get this one
                ResetDamageCooldowns();

                // The white flash runs on every instance for the length of the damage cooldown,
                // and any earlier flash is stopped first.
                StopFlash();
                flashCoroutine = StartCoroutine(Flash(FlashState.FullWhite, GetDamageCooldownMax()));
                UpdateEnemyDamageRecord(lastEnemyHitBy, _damage);
            }
        }
    }

    protected void PlayerHurtEffect()
    {
        characterContentObject.AudioHurt.PlaySpacialInstance(centerTransform, false);
        hurtSparkEffect.CallHurt(GetOutlineColor());
    }

    /// <summary>
    /// A Robot ignores shock status and lightning status from enemies, and takes half damage from
    /// lightning-type enemies. Debug invincibility blocks all contact damage.
    /// </summary>
    protected override void EnemyHurt(EnemyController _otherEnemy, float _damageMultiplier = 1, bool _ignoreStatusEffect = false)
    {
        if (GetDebugInvincibility())
            return;

        if (characterContentObject.Character == CharacterType.Robot)
        {
            if (_otherEnemy.GetStatusEffectDamage() == StatusEffectState.Shock || _otherEnemy.GetEnemyType() == EnemyType.Lightning)
                _ignoreStatusEffect = true;

            if (_otherEnemy.GetEnemyType() == EnemyType.Lightning)
                _damageMultiplier = .5f;
        }

        base.EnemyHurt(_otherEnemy, _damageMultiplier, _ignoreStatusEffect);
    }

    protected override void EnemyBulletHurt(EnemyBulletController _otherEnemy, float _damageMultiplier = 1, bool _ignoreStatusEffect = false)
    {
        if (GetDebugInvincibility())
            return;

        if (characterContentObject.Character == CharacterType.Robot)
        {
            if (_otherEnemy.GetStatusEffectDamage() == StatusEffectState.Shock || _otherEnemy.GetEnemyType() == EnemyType.Lightning)
                _ignoreStatusEffect = true;

            if (_otherEnemy.GetEnemyType() == EnemyType.Lightning)
                _damageMultiplier = .5f;
        }

        base.EnemyBulletHurt(_otherEnemy, _damageMultiplier, _ignoreStatusEffect);
    }

    /// <summary>
    /// Keeps per-enemy damage totals. A known enemy adds to its total, and a new enemy is appended
    /// while fewer than 15 entries exist. When full, a new enemy replaces the first entry with the
    /// lowest total, but only if this single hit is at least that large: with a minimum of 0.5, a
    /// hit of 1 replaces it and a hit of 0.25 is dropped.
    /// </summary>
    void UpdateEnemyDamageRecord(EnemyName _enemy, float _damage)
    {
        // try to find enemy
        int index = topEnemyDamageData.FindIndex(e => e.Enemy == _enemy);
        if (index != -1)
        {
            topEnemyDamageData[index].TotalDamage += _damage;
            return;
        }
        // add to list

        if (topEnemyDamageData.Count < ENEMY_DAMAGE_DATA_MAX)
        {
            topEnemyDamageData.Add(new EnemyDamageData(_enemy));
            topEnemyDamageData[topEnemyDamageData.Count - 1].TotalDamage = _damage;
            return;
        }

        // replace one if heavier
        int lowestDamageIndex = topEnemyDamageData.FindIndex(e => e.TotalDamage == topEnemyDamageData.Min(d => d.TotalDamage));

        if (_damage >= topEnemyDamageData[lowestDamageIndex].TotalDamage)
        {   
            // The replacement entry starts from this one hit's damage only.
            topEnemyDamageData[lowestDamageIndex] = new EnemyDamageData(_enemy);
            topEnemyDamageData[lowestDamageIndex].TotalDamage = _damage;
        }
    }

    /// <summary>
    /// The cooldown counts down only on the owned instance, which is the one that resets it in
    /// ResetDamageCooldowns.
    /// </summary>
    protected override void DamageCooldownUpdate()
    {
        // No function if player is not owned
        if (!base.isOwned)
            return;

        if (damageCooldown > 0)
            damageCooldown = damageCooldown - Time.deltaTime;
    }

    protected override void ResetDamageCooldowns()
    {
        if (GetIsOwned())
        {
            SetDamageCooldown(GetDamageCooldownMax());
        }
    }

    /// <summary>
    /// Every condition must hold, so a positive damageCooldown works as invincibility frames, and
    /// being inside a chest or in the safe biome blocks all damage.
    /// </summary>
    public override bool CanBeDamaged(EnemyType _enemyHurtBy = EnemyType.Blank)
    {
        return base.CanBeDamaged(_enemyHurtBy) && !GetDebugInvincibility() && aniState != PlayerAniState.InChest && !GameManager.Instance.IsSafeBiome() && damageCooldown <= 0;
    }
    #endregion

    #region Death
    /// <summary>
    /// Server side of death: logs the death message to all clients, adds one to this player's death
    /// stat, then broadcasts RpcDie.
    /// </summary>
    [Command(requiresAuthority = false)]
    protected override void CmdDie()
    {
        base.CmdDie();

        // death message
        GameManager.Instance.RpcTextLogMessage(TextLogMessageType.PlayerDie, playerIndex, TrinketType.BLANK);

        // stat iterate number of deaths
        GameStatsManager.Instance.AddDeaths(this.GetStatIndex());
        RpcDie();
    }

    [ClientRpc]
    protected override void RpcDie()
    {
        // Every client clears status effects and their particles; a dead Robot also sets off its
        // explosion on each client.
        base.RpcDie();

        statusEffectController.ClearStatusEffects();
        statusEffectController.ToggleAllParticles(false);

        if (characterContentObject.Character == CharacterType.Robot)
            RobotoDeathExplosion();
    }

    /// <summary>
    /// Owner-side death: dead animation and state, charge and weapon line cleared, and the killer
    /// reported to analytics.
    /// </summary>
    protected override void LocalDie()
    {
        base.LocalDie();

        SetAniState(PlayerAniState.Dead, 0, false);

        SetLivingState(LivingState.Dead);

        shootCharge = 0;
        weaponChargeBallTrans.localScale = Vector3.zero;
        ToggleWeaponLineRenderer(false);

        // analytics killed by messsage
        Singleton<AnalyticsManager>.Instance.PlayerDeath(this, lastEnemyHitBy.ToString());

        // ghost 
        if(!GameManager.Instance.GetGameOver() && !GameManager.Instance.IsSinglePlayer())
            StartCoroutine(BecomeGhost());

        // reset from chests
        if (!GetUsingChest() && PotentialTrinketPickupExists())
        {
            ChestTrinketOutsideRange(potentialTrinketPickup.GetComponent<ChestTrinketController>());
        }

        if (PotentialTrinketPickupExists())
        {
            BottleTrinketOutsideRange(potentialTrinketPickup.GetComponent<BottleTrinketController>());
        }

        if (potentialShopPickup != null)
        {
            ShopItemOutsideRange(potentialShopPickup.GetComponent<ShopItemController>());
        }
    }

    /// <summary>
    /// The use counter goes up before the index is built, so each explosion gets a new ability
    /// index from the player index and the count.
    /// </summary>
    void RobotoDeathExplosion()
    {
        abilityMoveUsedCount++;
        int newAbilityIndex = CoolFunctions.GetAbilityIndex(playerIndex, abilityMoveUsedCount);
        PlayerAttackController attack = PoolManager.Instance.GetRobotoDeathExplosion().Spawn(centerTransform.position).GetComponent<PlayerAttackController>();
        PlayerAttackActivationValues attackValues = new PlayerAttackActivationValues(isServer, GetIsOwned(), true, GetPlayerIndex(), newAbilityIndex);
        attack.Activate(attackValues);
    }
    #endregion

    #region Getters
    public bool GetRetryReadyUp()
    {
        return retryReadyUp;
    }

    public int GetCurrentMoney()
    {
        return GameStatsManager.Instance.GetCurrentMoney(GetStatIndex());
    }
    
    /// <summary>
    /// Coins are a shared total minus what this player has spent.
    /// </summary>
    public int GetCurrentCoins()
    {
        return (GameStatsManager.Instance.GetCoinsTotal() - GameStatsManager.Instance.GetCoinsSpent(GetStatIndex()));
    }
    
    public bool GetDebugInvincibility()
    {
        return debugInvincibility;
    }

    /// <summary>
    /// Character base health plus one per Romance Novel, plus the Macro Mush bonus per stack, minus
    /// the Sea Pickle penalty per stack, clamped to 0.5..HEALTH_MAX. For example, base 3 with two
    /// Romance Novels gives 5 before the clamp.
    /// </summary>
    public float GetTrinketHealthMax()
    {
        return Mathf.Clamp(characterContentObject.Health + GetTrinketCount(TrinketType.RomanceNovel) + (GetTrinketCount(TrinketType.MacroMush) * TrinketManager.MACROMUSH_HEALH_INCREASE) - GetTrinketCount(TrinketType.SeaPickle) * TrinketManager.SEAPICKLE_HEALH_DECREASE, 0.5f, HEALTH_MAX);
    }

    public float GetGhostSoulPower()
    {
        return ghostSoulPower;
    }

    public List<EnemyDamageData> GetTopEnemyDamageData()
    {
        return topEnemyDamageData;
    }
    #endregion

    #region Chest and Bottle
    /// <summary>
    /// Reading the flag outside the safe biome clears it first, so the event-ship state does not
    /// carry into combat biomes.
    /// </summary>
    public override bool GetOnEventShip()
    {
        if (onEventShip && !GameManager.Instance.IsSafeBiome())
            SetOnEventShip(false);

        return base.GetOnEventShip();
    }
    
    public int GetChestIndex()
    {
        return chestIndex;
    }

    /// <summary>
    /// True if the flag is set or the chest animation is playing, so either one counts as being
    /// inside a chest.
    /// </summary>
    public bool GetUsingChest()
    {
        return usingChest || aniState == PlayerAniState.InChest;
    }

    public bool PotentialTrinketPickupExists()
    {
        return potentialTrinketPickup != null;
    }
    
    /// <summary>
    /// Confirms the controller still carries the index the request was made with.
    /// </summary>
    public bool CheckChestAgainstIndex(ChestTrinketController _chest, int _chestIndex)
    {
        return (_chest.GetChestIndex() == _chestIndex);
    }


    #endregion

    #region Setters
    [Command(requiresAuthority = false)]
    public void CmdSetRetryReadyUp(bool _on)
    {
        RpcSetRetryReadyUp(_on);
    }

    /// <summary>
    /// Sets the ready flag on each client and, where a game-over display is bound, shows the ready
    /// state on it.
    /// </summary>
    [ClientRpc]
    public void RpcSetRetryReadyUp(bool _on)
    {
        retryReadyUp = _on;

        if (localGameOverPlayerDisplay != null)
            localGameOverPlayerDisplay.ReadyUp(retryReadyUp);
    }

    public void SetLocalGameOverPlayerDisplay(GameOverPlayerDisplayController _gameOverPlayerDisplay)
    {
        localGameOverPlayerDisplay = _gameOverPlayerDisplay;
    }

    public void SetDebugInvincibility(bool _on)
    {
        debugInvincibility = _on;
    }

    /// <summary>
    /// Ignored while inside a chest. Outside local-multiplayer chest rotation, the local player
    /// must also be allowed in a chest. Passing null clears the candidate and turns off
    /// canPickupTrinket.
    /// </summary>
    public void SetPotentialTrinketPickup(TrinketDropController _trinketDrop, bool _localMultiChestChoose = false)
    {
        if (!GetUsingChest() && (_localMultiChestChoose || (!_localMultiChestChoose && GameManager.Instance.GetLocalPlayerInChestValid(localIndex))))
        {
            potentialTrinketPickup = _trinketDrop;
            canPickupTrinket = PotentialTrinketPickupExists();
        }
    }

    public void SetUsingChest(bool _on)
    {
        usingChest = _on;
    }
    #endregion

    #region GamePlayerSetup
    /// <summary>
    /// Guarded by the setup flag, so SetupGamePlayer runs once, after the game has started.
    /// </summary>
    private void CheckGamePlayerSetup()
    {
        if (!GetPlayerSetup() && GameManager.Instance.GetStartGame())
        {
            SetupGamePlayer();
        }
    }

    /// <summary>
    /// Order matters: the index comes first, distance bounds are set before EntitySetup, and room
    /// references come before content setup. Only then is the setup flag set and the delayed
    /// follow-up started.
    /// </summary>
    public void SetupGamePlayer()
    {
        SetPlayerIndex(Singleton<MainManager>.Instance.GetLocalRoomPlayer().index);

        maxDistanceSize = GameManager.Instance.GetPlayerMaxDistanceSize();
        maxDistanceOffset = GameManager.Instance.GetPlayerMaxDistanceOffset();
        EntitySetup();
        SetupRoomPlayerRef();
        SetupPlayerContent(true);

        if (GetIsLocal())
        {
            // The local player reports entering the game scene and asks for raft state to be
            // resent.
            Singleton<MainManager>.Instance.GetLocalRoomPlayer().CmdSetEnteredGameScene(true);

            RaftManager.Instance.CallCmdRaftsDirty();
        }

        SetPlayerSetup(true);

        StartCoroutine(DelaySetupPlayer());
    }

    /// <summary>
    /// After one second the local player asks for the player list to be re-sorted and logs run
    /// start; every instance links the magnet to this player.
    /// </summary>
    protected IEnumerator DelaySetupPlayer()
    {
        yield return CoolFunctions.GetWait(1f);

        if (GetIsLocal())
        {
            GameManager.Instance.CmdReSortGamePlayers();
            Singleton<AnalyticsManager>.Instance.PlayerRunStart(this);
        }


        magnetController.SetPlayerRef(this);
    }

    /// <summary>
    /// The owner takes its own room player directly, then broadcasts its index so other clients
    /// find the same room player.
    /// </summary>
    private void SetupRoomPlayerRef()
    {
        if (GetIsOwned())
        {
            roomPlayerRef = Singleton<MainManager>.Instance.GetLocalRoomPlayer();
            CmdSetRoomPlayerRef(playerIndex);
            SetPlayerName(GetRoomPlayerProperties().PlayerName);
        }
    }

    [Command(requiresAuthority = false)]
    void CmdSetRoomPlayerRef(int _playerNumber)
    {
        RpcSetRoomPlayerRef(_playerNumber);
    }

    [ClientRpc]
    void RpcSetRoomPlayerRef(int _playerNumber)
    {
        // Each client looks up the room player by number and registers this player under
        // localIndex if it is found.
        roomPlayerRef = SRBTNetworkRoomManager.Instance.GetRoomPlayer(_playerNumber);
        if (roomPlayerRef != null)
            roomPlayerRef.SetGamePlayerRef(localIndex, this);
    }

    /// <summary>
    /// The argument is not used; the base always receives true, and the local player is registered
    /// with the game manager afterwards.
    /// </summary>
    protected override void SetupPlayerContent(bool _onlyIfLocal)
    {
        base.SetupPlayerContent(true);

        if (GetIsLocal())
            GameManager.Instance.SetLocalGamePlayer(this);
    }

    [ClientRpc]
    protected override void RpcSetupPlayerContent(int _characterIndex, int _weaponIndex, int _skinIndex, int _hammerIndex, int _bannerIndex)
    {
        base.RpcSetupPlayerContent(_characterIndex, _weaponIndex, _skinIndex, _hammerIndex, _bannerIndex);

        // Update UI for buildings
        if (Singleton<MainManager>.Instance.CheckIfLocalSinglePlayer())
            GameManager.Instance.GetGameCanvas().UpdateRaftsAvailableText((int)(buildCooldown / maxBuildCooldown));

        // Health is set up on every client once content arrives, because SetupHealth reads
        // characterContentObject.Health.
        SetupHealth();

        if (GetIsLocal())
            GameManager.Instance.GetGameCanvas().SetLocalHostGamePlayer(this);
    }
    #endregion

    #region Setup
    /// <summary>
    /// Hurt sparks and the breath icon use the character's ghost color at full opacity, and the
    /// offscreen indicator uses the skin icon.
    /// </summary>
    public override void SetupCharacterContent(int _characterIndex, int _skinIndex)
    {
        base.SetupCharacterContent(_characterIndex, _skinIndex);

        hurtSparkEffect.SetCharacterColor(CoolFunctions.ChangeColorAlpha(characterContentObject.GhostColor, 1));
        offscreenIndicator.PlayerActivate(skinContentObject.Icon);

        playerEffectIconHandler.SetupBreathIcon(characterContentObject.Character ,characterContentObject.GetBreathIcon(), CoolFunctions.ChangeColorAlpha(characterContentObject.GhostColor, 1));
    }
    #endregion

    #region Collisions
    /// <summary>
    /// Trigger handling splits by state: a living player reacts to enemies, attacks, pickups,
    /// chests and shop items, while a ghost collects only souls. A dead player reacts to nothing
    /// here.
    /// </summary>
    protected override void TriggerCollide(Collider2D _other)
    {
        base.TriggerCollide(_other);

        if (livingState == LivingState.Normal)
        {
            // Contact damage is handled by the owner only and returns at once, so one collider
            // cannot also count as another tag.
            if (_other.CompareTag("Enemy") && GetIsOwned())
            {
                EnemyController newEnemy = CheckForEnemyController(_other);

                if (newEnemy != null)
                {
                    if (!GetInvulnerability(newEnemy.GetEnemyType()))
                    {
                        EnemyHurt(newEnemy);
                        return;
                    }
                }
            }
            else if (_other.CompareTag("EnemyBullet") && !GetInvulnerability(EnemyType.Blank) && GetIsOwned())
            {
                EnemyBulletController newEnemy = CheckForEnemyBulletController(_other);

                if (newEnemy != null)
                {
                    EnemyBulletHurt(newEnemy);
                    return;
                }
            }
            else if (_other.CompareTag("PlayerAttack") && GetIsOwned())
            {
                // Friendly attacks hurt only outside the safe biome: weapons marked HurtPlayers
                // deal 0.5, and a player's own explosion deals 0.5 to itself unless the character
                // is a Penguin.
                if (!GameManager.Instance.IsSafeBiome() && _other.gameObject.GetComponentInParent<PlayerAttackController>() != null)
                {
                    PlayerAttackController attack = _other.gameObject.GetComponentInParent<PlayerAttackController>();

                    if (attack != null)
                    {
                        if (attack.GetWeaponContent().HurtPlayers)
                            Damaged(EnemyType.Other, attack.GetWeaponContent().EnemyAttackName, 0.5f);
                        else if (characterContentObject.Character != CharacterType.Penguin && attack.GetWeaponContent().Weapon == WeaponType.PlayerExplosion && attack.GetEntity() == this)
                            Damaged(EnemyType.Other, EnemyName.SelfInflictedExplosion, 0.5f);
                    }
                }
            }
            else if (_other.CompareTag("Pickup") && CoolFunctions.SmartDistance(centerTransform.position, _other.transform.position) < Mathf.Pow(PICKUP_CHECK_DISTANCE, 2))
            {
                if (_other.TryGetComponent<IPickup>(out IPickup newPickup))
                {
                    if (newPickup.GetAvailable())
                    {
                        PickupDropType dropType = newPickup.GetPickupDropType();
                        // Money and coins have no owner check here; each pickup is added to the
                        // stats and unspawned on collection.
                        if (dropType == PickupDropType.Money)
                        {
                            PickupMoneyController newMoney = _other.GetComponent<PickupMoneyController>();

                            if (newMoney != null)
                            {
                                ObtainMoney(newMoney.GetMoneyAmount());
                                Singleton<ContentManager>.Instance.PlayMoneyPickupAudio(newMoney.GetMoneyDropType());

                                newMoney.Unspawn();
                            }
                        }
                        else if (dropType == PickupDropType.Coin)
                        {
                            PickupMoneyController newMoney = _other.GetComponent<PickupMoneyController>();

                            if (newMoney != null)
                            {
                                ObtainCoin(newMoney.GetMoneyAmount());
                                Singleton<ContentManager>.Instance.PlayMoneyPickupAudio(newMoney.GetMoneyDropType());

                                newMoney.Unspawn();
                            }
                        }
                        else if (dropType == PickupDropType.Heart && CanGetHealth() && GetIsOwned())
                        {
                            PickupDropController newHealth = _other.GetComponent<PickupDropController>();

                            if (newHealth != null)
                            {
                                Singleton<ContentManager>.Instance.PlayPickupAudio(dropType);

                                newHealth.Unspawn();

                                Heal(1, PlayerHealType.Heart);
                            }
                        }
                        else if (dropType == PickupDropType.RaftWood && !GetIfRaftsAreMaxed() && GetIsOwned())
                        {
                            PickupDropController newWood = _other.GetComponent<PickupDropController>();

                            if (newWood != null)
                            {
                                Singleton<ContentManager>.Instance.PlayPickupAudio(dropType);

                                newWood.Unspawn();

                                ObtainRafts(1);
                            }
                        }
                    }
                }
            }
            else if (_other.CompareTag("Chest"))
            {
                // Chest-tagged colliders hold either a trinket drop or a shop item. Bottles become
                // candidates on any instance; chests only for the owner, and only if this local
                // player has not already taken from them.
                if (_other.TryGetComponent<TrinketDropController>(out TrinketDropController newPickup) && newPickup.GetAvailable())
                {
                    if (newPickup.GetPickupDropType() == PickupDropType.Bottle)
                    {
                        BottleTrinketController bottleTrinket = _other.GetComponent<BottleTrinketController>();
                        BottleTrinketInsideRange(bottleTrinket);
                    }
                    else if (newPickup.GetPickupDropType() == PickupDropType.Chest && GetIsOwned())
                    {
                        ChestTrinketController chestTrinket = _other.GetComponent<ChestTrinketController>();

                        if (!chestTrinket.GetLocalPlayerTrinketTaken(localIndex))
                        {
                            ChestTrinketInsideRange(chestTrinket);
                        }
                    }
                }
                else if (_other.TryGetComponent<ShopItemController>(out ShopItemController shopItem))
                {
                    if (shopItem.GetAvailable())
                    {
                        ShopItemInsideRange(shopItem);
                    }
                    else
                    {
                        ShopItemOutsideRange(shopItem);
                    }
                }
            }
        }
        else if(livingState == LivingState.Ghost)
        {
            if (GetIsOwned() && _other.CompareTag("Pickup") && CoolFunctions.SmartDistance(centerTransform.position, _other.transform.position) < Mathf.Pow(PICKUP_CHECK_DISTANCE, 2))
            {
                if (_other.TryGetComponent<IPickup>(out IPickup newPickup))
                {
                    if (newPickup.GetAvailable() && newPickup.GetPickupDropType() == PickupDropType.Soul)
                    {
                        LocalPickupDropController newSoul = _other.GetComponent<LocalPickupDropController>();

                        if (newSoul != null)
                        {
                            ObtainSoul();
                            newSoul.PickedUp();
                        }
                    }
                }
            }
        }

    }
    

    /// <summary>
    /// Leaving a chest-tagged collider clears bottle, chest and shop candidates. GetComponent may
    /// return null for the wrong kind, and each OutsideRange call checks for that.
    /// </summary>
    protected override void TriggerExit(Collider2D _other)
    {
        base.TriggerExit(_other);

        if (livingState == LivingState.Normal)
        {
            if (_other.CompareTag("Chest"))
            {
                BottleTrinketController bottleTrinket = _other.GetComponent<BottleTrinketController>();
                BottleTrinketOutsideRange(bottleTrinket);

                // While a chest is open its candidate is kept, so the menu still has its chest.
                if (!GetUsingChest() && GetIsOwned())
                {
                    ChestTrinketController chestTrinket = _other.GetComponent<ChestTrinketController>();
                    ChestTrinketOutsideRange(chestTrinket);
                }

                ShopItemController shopItem = _other.GetComponent<ShopItemController>();
                ShopItemOutsideRange(shopItem);
            }
        }
    }
    #endregion
    
    #region Network Trinkets and Chest Check
    /// <summary>
    /// Runs on the server against the server's copy of this player and its own candidate. The first
    /// player to reach an available bottle unspawns it and wins, and everyone else gets BLANK back.
    /// </summary>
    [Command(requiresAuthority = false)]
    void CmdVerifyBottle()
    {
        bool success = false;
        if (PotentialTrinketPickupExists())
        {
            BottleTrinketController bottle = potentialTrinketPickup.GetComponent<BottleTrinketController>();
            if (bottle != null)
            {
                TrinketType trinket = bottle.GetTrinketContent().Trinket;

                if (canPickupTrinket && bottle != null && bottle.GetAvailable())
                {
                    success = true;
                    potentialTrinketPickup.Unspawn();

                    TRpcResultBottle(trinket);
                }
            }
        }

        if (!success)
        {
            TRpcResultBottle(TrinketType.BLANK);
        }
    }

    /// <summary>
    /// Runs on the owning client. BLANK means the claim failed; any other type grants the trinket
    /// and clears the candidate.
    /// </summary>
    [TargetRpc]
    void TRpcResultBottle(TrinketType _trinketType)
    {
        if (_trinketType != TrinketType.BLANK)
        {
            ObtainTrinket(Singleton<ContentManager>.Instance.GetTrinketOfType(_trinketType), TrinketObtainMethod.Bottle);
            GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).Fade(InfoPopupType.Trinket);
            SetPotentialTrinketPickup(null, false);
        }
        else
        {
            Debug.Log("Failed to get trinket from bottle, someone else must have gotten it first!");
        }
    }

    /// <summary>
    /// Server check for opening a chest. &amp;&amp; binds tighter than ||, so a rotation request
    /// always passes the first test, while a normal request needs the local player to be allowed in
    /// a chest. On success the chest is marked opened and in use by playerIndex; the client always
    /// gets a reply.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdVerifyChest(int _chestIndex, bool _localMultiRotation)
    {
        bool success = false;
        if (!GetUsingChest() && (GameManager.Instance.GetLocalPlayerInChestValid(localIndex) && !_localMultiRotation || _localMultiRotation))
        {
            ChestTrinketController chest = PoolManager.Instance.GetChestFromDictionary(_chestIndex);

            if (chest != null && chest.GetAvailable() && !chest.GetChestInUse() && CheckChestAgainstIndex(chest, _chestIndex))
            {
                // In local multiplayer the server records which local player is in the chest,
                // except during rotation.
                if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer() && !_localMultiRotation)
                    GameManager.Instance.SetLocalPlayerInChestIndex(localIndex);

                if (!chest.GetFullOpened())
                    chest.SetChestOpened(true);

                chest.SetChestInUseIndex(playerIndex);
                success = true;
            }
        }

        TRpcChestResult(success, _chestIndex, _localMultiRotation);
    }

    /// <summary>
    /// Runs on the owning client. It opens the chest only if the candidate still matches, is
    /// available and the chest screen is not already on.
    /// </summary>
    [TargetRpc]
    void TRpcChestResult(bool _success, int _chestIndex, bool _localMultiRotation)
    {
        bool used = false;
        if (PotentialTrinketPickupExists() && !GetUsingChest())
        {
            ChestTrinketController chest = potentialTrinketPickup.GetComponent<ChestTrinketController>();
            bool multiplayerCheck = false;
            if (GameManager.Instance.GetLocalPlayerInChestValid(localIndex) && !_localMultiRotation || _localMultiRotation)
            {
                multiplayerCheck = true;
            }

            if (_success && chest != null && chest.GetAvailable() && CheckChestAgainstIndex(chest, _chestIndex) && multiplayerCheck && !GameManager.Instance.GetGameCanvas().GetChestTrinketScreen().GetOn())
            {
                StartCoroutine(UseChest(chest, _chestIndex));
                used = true;
            }
        }

        // If the server granted the chest but the client could not use it, the in-use mark is
        // released so the chest is not left locked.
        if (_success && !used)
            PoolManager.Instance.CmdResetChestInUseIndex(_chestIndex);
    }

    /// <summary>
    /// The nearest bottle wins. Its popup shows even when the trinket's stack is full, but it
    /// becomes the candidate only below StackMax.
    /// </summary>
    void BottleTrinketInsideRange(BottleTrinketController _bottleTrinket)
    {
        if (_bottleTrinket != null)
        {
            TrinketContentObject trinketContent = _bottleTrinket.GetTrinketContent();

            if (trinketContent != null)
            {
                if (!PotentialTrinketPickupExists() || CoolFunctions.SmartDistance(centerTransform.position, _bottleTrinket.GetTransform().position) < CoolFunctions.SmartDistance(centerTransform.position, potentialTrinketPickup.GetTransform().position))
                {
                    if (isOwned)
                        GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).TrinketPopup(InfoPopupType.Trinket, trinketContent);

                    if (GetTrinketCount(trinketContent.Trinket) < trinketContent.StackMax)
                        SetPotentialTrinketPickup(_bottleTrinket);
                }
            }
        }
    }

    /// <summary>
    /// Any bottle leaving range clears the current candidate, whatever its kind.
    /// </summary>
    void BottleTrinketOutsideRange(BottleTrinketController _bottleTrinket)
    {
        if (_bottleTrinket != null)
        {
            SetPotentialTrinketPickup(null);

            if(isOwned)
                GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).Fade(InfoPopupType.Trinket);
        }
    }

    /// <summary>
    /// The nearer chest replaces the current candidate; an equal distance keeps the old one.
    /// </summary>
    void ChestTrinketInsideRange(ChestTrinketController _chestTrinket)
    {
        if (!PotentialTrinketPickupExists() || CoolFunctions.SmartDistance(centerTransform.position, _chestTrinket.GetTransform().position) < CoolFunctions.SmartDistance(centerTransform.position, potentialTrinketPickup.GetTransform().position))
        {
            SetPotentialTrinketPickup(_chestTrinket);
        }
    }

    /// <summary>
    /// Only the chest that is the current candidate is released, so leaving a farther chest changes
    /// nothing.
    /// </summary>
    void ChestTrinketOutsideRange(ChestTrinketController _chestTrinket)
    {
        if(_chestTrinket != null && potentialTrinketPickup == _chestTrinket)
            SetPotentialTrinketPickup(null);
    }
    #endregion

    #region Chest Call
    /// <summary>
    /// Locks movement, then waits: FLASH_RATE for a first opening, 0.05 s for a chest already
    /// opened. If the player is still alive, they are moved into the chest's use point, given menu
    /// control and shown the trinket choice. If they died during the wait, the chest is cancelled.
    /// </summary>
    IEnumerator UseChest(ChestTrinketController _chestTrinket, int _chestIndex)
    {
        if (_chestTrinket != null && CheckChestAgainstIndex(_chestTrinket, _chestIndex))
        {
            // start chest effect
            SetUsingChest(true);
            lockMovement = true;

            if (!_chestTrinket.GetFullOpened())
            {
                yield return CoolFunctions.GetWait(FLASH_RATE);
            }
            else
            {
                yield return CoolFunctions.GetWait(0.05f);
            }
            
            if (livingState == LivingState.Normal)
            {
                SetAniState(PlayerAniState.InChest, 0, false);
                returnPosition = trans.position;
                trans.position = _chestTrinket.GetPlayerInUsePoint().position;

                Singleton<InputHandlerManager>.Instance.SetMenuPlayerInControl(localIndex, true);

                chestIndex = _chestTrinket.GetChestIndex();
                StartCoroutine(GameManager.Instance.GetGameCanvas().GetChestTrinketScreen().ChestTrinketPopup(_chestTrinket.GetTrinketContentList(), chestIndex));

                // In online single player, time is paused while the chest menu is open, and
                // ResetFromChest unpauses it.
                if (SRBTNetworkRoomManager.Instance.CheckIfOnlineSinglePlayer())
                    Singleton<Torrolin.Works.TimeManager>.Instance.Pause(true);
            }
            else
            {
                DeadCancelChest();
            }
		}
	}

    // called from chest trinket pick menu script
    public void CallChooseChestTrinket(int _index)
    {
        StartCoroutine(ChooseChestTrinket(_index));
    }

    /// <summary>
    /// Retries every 0.1 s until a trinket is taken or the attempt count passes
    /// CHEST_OBTAIN_ATTEMPT_MAX. On success the trinket is granted, the player goes back to
    /// returnPosition, analytics are logged and the chest marks this local player as served.
    /// </summary>
    IEnumerator ChooseChestTrinket(int _index, float _time = 0f, int _attempt = 0)
    {
        yield return CoolFunctions.GetWait(_time);

        ChestTrinketController chest = null;
        bool chose = false;
        bool failed = false;

        Debug.Log("Let's try to get a trinket!");

        if (GetUsingChest() && PotentialTrinketPickupExists() && potentialTrinketPickup.GetPickupDropType() == PickupDropType.Chest)
        {
            chest = potentialTrinketPickup.GetComponent<ChestTrinketController>();

            if (chest != null && !chest.GetLocalPlayerTrinketTaken(localIndex))
            {
                TrinketContentObject trinketContent = chest.GetTrinketContent(_index);
                if (trinketContent != null)
                {
                    chose = true;

                    ObtainTrinket(trinketContent, TrinketObtainMethod.Chest);
                    trans.position = returnPosition;

                    Singleton<AnalyticsManager>.Instance.ChestTrinketCall(this, chest.GetChestValues(), _index);

                    chest.PickedUp(_index, localIndex);
                }
            }
        }

        // Leaving the chest, by success or by running out of tries, resets chest state and gives
        // invincibility frames for a full damage cooldown.
        if (chose || _attempt > CHEST_OBTAIN_ATTEMPT_MAX)
        {
            failed = true;

            ResetFromChest();
            ResetDamageCooldowns();
            StopFlash();
            flashCoroutine = StartCoroutine(Flash(FlashState.IFrame, GetDamageCooldownMax()));

            if (chest != null)
            {
                // If nothing was chosen the chest's in-use mark is released; in local multiplayer
                // the chest then moves on to the next local player.
                if (!chose)
                    chest.CmdResetChestInUseIndex();

                if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer())
                    chest.ChooseNextLocalPlayer(this.localIndex);
            }
        }

        if (!chose && !failed)
            StartCoroutine(ChooseChestTrinket(_index, 0.1f, _attempt + 1));

        if (_attempt > 80)
            Debug.LogError("Player was forced out of chest for some reason?");
    }

    /// <summary>
    /// Clears every piece of chest state, including the candidate, so the interact press cannot
    /// reopen the same chest at once.
    /// </summary>
    void ResetFromChest()
    {
        SetUsingChest(false);
        lockMovement = false;
        chestIndex = -1;
        potentialTrinketPickup = null;
        SetAniState(PlayerAniState.Idle, 0, false);

        if (SRBTNetworkRoomManager.Instance.CheckIfOnlineSinglePlayer())
            Singleton<Torrolin.Works.TimeManager>.Instance.Unpause();
    }

    /// <summary>
    /// Used when the player dies before entering: releases the chest, clears the candidate and
    /// movement lock, restarts the damage cooldown and fades the chest screen.
    /// </summary>
    void DeadCancelChest()
    {
        if (GetUsingChest())
        {
            if (PotentialTrinketPickupExists() && potentialTrinketPickup.GetPickupDropType() == PickupDropType.Chest)
            {
                ChestTrinketController chest = potentialTrinketPickup.GetComponent<ChestTrinketController>();

                if (chest != null)
                {
                    chest.CmdResetChestInUseIndex();
                }

                potentialTrinketPickup = null;
            }

            SetUsingChest(false);
            lockMovement = false;

            ResetDamageCooldowns();

            GameManager.Instance.GetGameCanvas().GetChestTrinketScreen().Fade();
        }
    }

    /// <summary>
    /// Drops the chosen trinket from the chest as a bottle and marks it taken by this local player,
    /// instead of adding it to the inventory.
    /// </summary>
    public void DropChestTrinket(int _index)
    {
        if (PotentialTrinketPickupExists() && potentialTrinketPickup.GetPickupDropType() == PickupDropType.Chest)
        {
            ChestTrinketController chest = potentialTrinketPickup.GetComponent<ChestTrinketController>();

            // Detect chest can only be fired by a local player. However, it must be checked that 
            // the local player is still valid to interact with the trinket chest
            if (!chest.GetLocalPlayerTrinketTaken(localIndex) && chest.GetTrinketContent(_index) != null)
            {
                chest.ChestBottleDrop(_index, true);
                chest.PickedUp(_index, localIndex);

                potentialTrinketPickup = null;

                GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).Fade(InfoPopupType.Trinket);
            }
        }
    }

    /// <summary>
    /// True only while the chest screen is on and the current candidate is a chest.
    /// </summary>
    protected bool IsLookingAtChestMenu()
    {
        return GameManager.Instance.GetGameCanvas().GetChestTrinketScreen().GetOn() && PotentialTrinketPickupExists() && potentialTrinketPickup.GetPickupDropType() == PickupDropType.Chest;
    }
    #endregion

    #region Trinket Effects
    /// <summary>
    /// Starts the 2 s life-steal cooldown, so fang procs cannot follow each other faster than that.
    /// </summary>
    void PlasticFangTrinketProc(Vector2 _pos)
    {
        lifeStealCooldown = LIFE_STEAL_COOLDOWN;

        Singleton<ContentManager>.Instance.PlayAudioPlasticFangs();

        PoolManager.Instance.TrinketProcPlasticFangs(_pos);
    }

    /// <summary>
    /// Each kill adds equation value times the weapon's base cooldown to shootCooldown, and the
    /// same amount to charge for charge-shot weapons; for example, 0.2 times 0.5 gives 0.1.
    /// Overheat weapons instead lose half the equation value from the meter, never going below 0.
    /// </summary>
    void GranolaBarProc()
    {
        shootCooldown += TrinketManager.TrinketEquationGranolaBar(GetTrinketCount(TrinketType.GranolaBar)) * currentWeaponContentObject.ShootCooldown;

        if (currentWeaponContentObject.ChargeShot) {
            shootCharge = shootCharge + (TrinketManager.TrinketEquationGranolaBar(GetTrinketCount(TrinketType.GranolaBar)) * currentWeaponContentObject.ShootCooldown);
        }
        if (currentWeaponContentObject.Overheat && overheatMeter > 0)
        {
            overheatMeter = Mathf.Max(overheatMeter - (TrinketManager.TrinketEquationGranolaBar(GetTrinketCount(TrinketType.GranolaBar)) / 2), 0);
        }
    }

    /// <summary>
    /// Digested Raft turns a kill's build fill into build progress, scaled by the hyperbolic
    /// equation with parameter 0.125. For example, a fill of 0.5 adds 0.5 times that multiplier,
    /// and nothing is added while rafts are maxed.
    /// </summary>
    void KillRegenBuildCooldown(float _enemyBuildFill)
    {
        if (!GetIfRaftsAreMaxed() && GetTrinketCount(TrinketType.DigestedRaft) > 0)
        {
            float multiplier = TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.DigestedRaft), 0.125f, true);
            buildCooldown += (_enemyBuildFill * multiplier);
        }
    }

    // torrolin card
    [Server]
    bool TryTorrolinCreditCard(Vector3 _pos)
    {
        if (GetTrinketCount(TrinketType.TorrolinCreditCard) > 0 && Random.Range(0f, 1f) < TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.TorrolinCreditCard), 0.15f, false))
        {
            PoolManager.Instance.RpcSpawnTorrolinCreditCardProc(_pos);
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// The server relays the nail so it spawns on every client; isServer lets the server's copy act
    /// differently.
    /// </summary>
    [Command(requiresAuthority = false)]
    void CmdLuckyNail(Vector3 _pos, float _defaultAngle)
    {
        RpcLuckyNail(_pos, _defaultAngle);
    }

    [ClientRpc]
    void RpcLuckyNail(Vector3 _pos, float _defaultAngle)
    {
        LuckyNailController nail = PoolManager.Instance.GetLuckyNailPool().Spawn(_pos).GetComponent<LuckyNailController>();
        
        nail.Activate(isServer, _defaultAngle);
    }
    #endregion

    #region TrinketObtain
    /// <summary>
    /// Logs the source, records the trinket, and sends a text-log line marked as a shop purchase
    /// when bought. A Raft Kit also adds one use for this wave.
    /// </summary>
    public void ObtainTrinket(TrinketContentObject _trinketContent, TrinketObtainMethod _trinketObtainMethod)
    {
        TrinketType trinket = _trinketContent.Trinket;
        DebugTrinketObtainMethod(_trinketObtainMethod);

        RecieveTrinket(trinket);
        Singleton<ContentManager>.Instance.PlayAudioTrinketPickup();

        // text log message
        TextLogMessageType logMessageType = TextLogMessageType.TrinketPickup;
        if (_trinketObtainMethod == TrinketObtainMethod.Shop)
        {
            logMessageType = TextLogMessageType.ShopPurchaseTrinket;
        }
        GameManager.Instance.CmdTextLogMessage(logMessageType, playerIndex, trinket);

        //kits
        if (trinket == TrinketType.RaftKit)
            raftKitsLeft++;
    }

    /// <summary>
    /// The trinket manager counts the trinket under this player's stat index. The popup is tilted
    /// by a random angle, and health max is recomputed after a delay.
    /// </summary>
    private void RecieveTrinket(TrinketType _trinket)
    {
        // brains
        TrinketManager.Instance.CmdRecieveTrinket(GetStatIndex(), _trinket);

        // visuals
        float expressionAngle = Random.Range(-TRINKET_OBTAIN_EXPRESSION_ANGLE, TRINKET_OBTAIN_EXPRESSION_ANGLE);
        PoolManager.Instance.CmdTrinketObtainedPopup(_trinket, expressionAngle, trinketObtainExpression.position);

        // max health calculation
        StartCoroutine(MaxHealthChange(_trinket));
    }

    protected void DebugTrinketObtainMethod(TrinketObtainMethod _trinketObtainMethod)
    {
        switch (_trinketObtainMethod)
        {
            case TrinketObtainMethod.Bottle:
                Debug.Log("Trinket obtained from method: Bottle");
                break;

            case TrinketObtainMethod.Chest:
                Debug.Log("Trinket obtained from method: Chest");
                break;

            case TrinketObtainMethod.Shop:
                Debug.Log("Trinket obtained from method: Shop");
                break;

            case TrinketObtainMethod.Debug:
                Debug.Log("Trinket obtained from method: Debug");
                break;

            default:
                break;
        }
    }
    #endregion
    
    #region Trinket Logic    
    /// <summary>
    /// Trinket counts live in the trinket manager under this player's stat index, not on the
    /// player.
    /// </summary>
    public override int GetTrinketCount(TrinketType _trinket)
    {
        return TrinketManager.Instance.GetTrinketCount(GetStatIndex(), _trinket);
    }

    protected void TrinketCooldowns()
    {
        if (lifeStealCooldown > 0)
            lifeStealCooldown -= Time.deltaTime;
    }

    /// <summary>
    /// Runs on the owning client after a kill: Digested Raft build progress, Granola Bar cooldown
    /// relief, then a Plastic Fangs roll if the life-steal cooldown is over.
    /// </summary>
    [TargetRpc]
    public void TRpcKillEnemyEffect(float _enemyBuildFill, Vector2 _pos)
    {
        KillRegenBuildCooldown(_enemyBuildFill);

        if (GetTrinketCount(TrinketType.GranolaBar) > 0)
            GranolaBarProc();

        if (lifeStealCooldown <= 0)
        {
            // Fangs trigger when the roll is above the equation value for the current stack,
            // healing 0.25 and starting the cooldown.
            if (GetTrinketCount(TrinketType.PlasticFangs) > 0 && Random.Range(0f, 1f) > (TrinketManager.TrinketEquationPlasticFangs(GetTrinketCount(TrinketType.PlasticFangs))))
            {
                Heal(0.25f, PlayerHealType.PlasticFangs);
                PlasticFangTrinketProc(_pos);
            }
        }
    }
    #endregion

    #region Get Items
    /// <summary>
    /// Compares against the base maximum from GetHealthMax, not the trinket-adjusted one.
    /// </summary>
    private bool CanGetHealth()
    {
        return GetHealth() < GetHealthMax();
    }

    /// <summary>
    /// Souls are only for ghosts, and everything else needs a living player; hearts also need room
    /// for health, and wood needs raft capacity.
    /// </summary>
    public bool CanPickup(PickupDropType _dropType)
    {
        if (_dropType == PickupDropType.Soul && livingState == LivingState.Ghost)
            return true;
        
        if (livingState != LivingState.Normal)
            return false;

        if (_dropType == PickupDropType.Heart)
            return CanGetHealth();

        if (_dropType == PickupDropType.RaftWood)
            return !GetIfRaftsAreMaxed();

        return true;
    }

    public void ObtainMoney(int _amount)
    {
        GameStatsManager.Instance.AddMoney(_amount);
    }
    
    public void ObtainCoin(int _amount)
    {
        GameStatsManager.Instance.AddCoin(_amount);
    }

    /// <summary>
    /// Adds GHOST_SOUL_PICKUP_VALUE with no cap; GhostLogic treats 1 or more as full.
    /// </summary>
    public void ObtainSoul()
    {
        ghostSoulPower = ghostSoulPower + GHOST_SOUL_PICKUP_VALUE;
    }

    /// <summary>
    /// One raft equals one full maxBuildCooldown; for example, 2 wood adds twice the maximum.
    /// </summary>
    public void ObtainRafts(int _raftAmount)
    {
        buildCooldown += maxBuildCooldown * _raftAmount;
    }
    #endregion

    #region Shop Items
    /// <summary>
    /// Dollars are checked against money and coins against coins; any other currency can never be
    /// afforded.
    /// </summary>
    protected bool CheckIfCanAfford(ShopItemController _shopItem)
    {
        if (_shopItem.GetCurrencyType() == CurrencyType.Dollars && GetCurrentMoney() >= _shopItem.GetTrueMoneyWorth())
            return true;
        else if (_shopItem.GetCurrencyType() == CurrencyType.Coins && GetCurrentCoins() >= _shopItem.GetTrueMoneyWorth())
            return true;
        else
            return false;
    }

    /// <summary>
    /// Runs on the server with its own copy of the shop candidate. It checks that the item is
    /// available and affordable, charges the player unless the credit card fires, marks the item
    /// bought, then tells the owner which reward to apply.
    /// </summary>
    [Command(requiresAuthority = false)]
    void CmdVerifyShopItemBuy()
    {
        if (potentialShopPickup != null && potentialShopPickup.GetAvailable() && CheckIfCanAfford(potentialShopPickup))
        {
            int costAmount = potentialShopPickup.GetTrueMoneyWorth();
            Vector3 creditCardPos = potentialShopPickup.GetTransform().position + new Vector3(0.25f, 1.25f, 0);

            // A free purchase records no spending; otherwise the matching money or coin spend stat
            // goes up.
            if (TryTorrolinCreditCard(creditCardPos))
                costAmount = 0;
            else if (potentialShopPickup.GetCurrencyType() == CurrencyType.Dollars)
                GameStatsManager.Instance.AddMoneySpent(GetStatIndex(), costAmount);
            else if (potentialShopPickup.GetCurrencyType() == CurrencyType.Coins)
                GameStatsManager.Instance.AddCoinsSpent(GetStatIndex(), costAmount);

            potentialShopPickup.OnlineBuyItem(playerIndex);

            // A host that owns this player also runs the local purchase step directly.
            if (GetIsOwned())
                potentialShopPickup.LocalBuyItem(localIndex);

            ShopItemController shopItem = potentialShopPickup.GetComponent<ShopItemController>();
            if (shopItem != null)
            {
                ShopItemType shopItemType = shopItem.GetShopItemType();
                if (shopItemType == ShopItemType.Wood)
                {
                    TrpcSuccessShopWoodBuy(shopItem.GetAmount());
                }
                else if (potentialShopPickup.GetShopItemType() == ShopItemType.Raft)
                {
                    TrpcSuccessShopRaftBuy(shopItem.GetRaftType(), costAmount);
                }
                else if (potentialShopPickup.GetShopItemType() == ShopItemType.Weapon)
                {
                    TrpcSuccessShopWeaponBuy(shopItem.GetWeaponType(), costAmount);
                }
                else
                {
                    TrpcSuccessShopItemBuy(shopItemType, shopItem.GetTrinketType());
                }

                // analytics
                MerchantShipController merchant = GameManager.Instance.GetEventShipController().GetComponent<MerchantShipController>();
                if (merchant != null)
                {
                    if (shopItem.GetComponent<TableShopItemController>() != null)
                    {
                        Singleton<AnalyticsManager>.Instance.TableShopPurchaseCall(this, MerchantShipController.ConvertShopItemToString(potentialShopPickup, true), merchant.GetShopShipItemValues());
                    }
                    else
                    {
                        string otherItemStr = merchant.GetOtherPassengerShopItemName(potentialShopPickup);
                        Singleton<AnalyticsManager>.Instance.PassengerShopPurchaseCall(this, potentialShopPickup.GetShopEventType().ToString(), MerchantShipController.ConvertShopItemToString(potentialShopPickup, true), otherItemStr);
                    }
                }
            }
        }
        else
        {
            TrpcFailShopItemBuy();
        }
    }

    /// <summary>
    /// Hearts heal one. Bottles and random bottles grant the trinket and advance purchase missions,
    /// and a random bottle's popup then shows what was received. The shop candidate is cleared
    /// afterwards.
    /// </summary>
    [TargetRpc]
    void TrpcSuccessShopItemBuy(ShopItemType _shopItemType, TrinketType _trinket)
    {
        if (_shopItemType == ShopItemType.Heart)
            Heal(1, PlayerHealType.Heart);
        else if (_shopItemType == ShopItemType.Bottle || _shopItemType == ShopItemType.RandomBottle)
        {
            ObtainTrinket(Singleton<ContentManager>.Instance.GetTrinketOfType(_trinket), TrinketObtainMethod.Shop);

            MissionProgressValues missionVals = new MissionProgressValues(MissionTaskType.Purchase, PickupDropType.Bottle);
            Singleton<MissionManager>.Instance.CallMissionUpdate(missionVals);
        }

        GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).Fade(InfoPopupType.ShopItem);

        if (_shopItemType == ShopItemType.RandomBottle)
            GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).TrinketPopup(InfoPopupType.RandomTrinket, Singleton<ContentManager>.Instance.GetTrinketOfType(_trinket));

        potentialShopPickup = null;
        canBuyShopItem = false;
    }

    [TargetRpc]
    void TrpcSuccessShopWoodBuy(int _amount)
    {
        ObtainRafts(_amount);
    }

    /// <summary>
    /// Installs the bought super raft's content and closes the shop popup.
    /// </summary>
    [TargetRpc]
    void TrpcSuccessShopRaftBuy(RaftType _raft, int _money)
    {
        SetupSuperRaftContent(Singleton<ContentManager>.Instance.GetRaftOfType(_raft));
        GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).Fade(InfoPopupType.ShopItem);

        potentialShopPickup = null;
        canBuyShopItem = false;
    }

    /// <summary>
    /// Equips the weapon and sends its order to the room player so the choice is kept for this
    /// local index.
    /// </summary>
    [TargetRpc]
    void TrpcSuccessShopWeaponBuy(WeaponType _weapon, int _money)
    {
        SetupWeaponContent(Singleton<ContentManager>.Instance.GetWeaponOfType(_weapon), true);
        roomPlayerRef.CmdSetWeaponIndex(localIndex, weaponContentObject.WeaponOrder);
        GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).Fade(InfoPopupType.ShopItem);

        potentialShopPickup = null;
        canBuyShopItem = false;
    }

    /// <summary>
    /// Plays the error sound and clears the candidate, so the player must step back into range to
    /// try again.
    /// </summary>
    [TargetRpc]
    void TrpcFailShopItemBuy()
    {
        Singleton<ContentManager>.Instance.PlayAudioBuyItemError();

        Debug.Log("Shop item buy was unsuccessful!");

        GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).Fade(InfoPopupType.ShopItem);
        potentialShopPickup = null;
        canBuyShopItem = false;
    }

    /// <summary>
    /// The nearer shop item becomes the candidate. The buy flag is set only when the item's
    /// currency covers its price, and a heart also needs health below the maximum.
    /// </summary>
    void ShopItemInsideRange(ShopItemController _shopItem)
    {
        if (potentialShopPickup == null || CoolFunctions.SmartDistance(centerTransform.position, _shopItem.GetTransform().position) < CoolFunctions.SmartDistance(centerTransform.position, potentialShopPickup.GetTransform().position))
        {
            potentialShopPickup = _shopItem;

            // if enough money, and or health to allow buy proceed
            if ((_shopItem.GetCurrencyType() == CurrencyType.Dollars && GetCurrentMoney() >= _shopItem.GetTrueMoneyWorth()) || (_shopItem.GetCurrencyType() == CurrencyType.Coins && GetCurrentCoins() >= _shopItem.GetTrueMoneyWorth()))
            {
                if (_shopItem.GetShopItemType() == ShopItemType.Heart && GetHealth() >= GetHealthMax())
                {
                    // no buy cannot afford (health)
                    canBuyShopItem = false;
                }
                else
                {
                    canBuyShopItem = true;
                }
            }
        }

        if (potentialShopPickup != null)
        {
            // Only the owner sees the popup. Wood shows its amount, rafts and weapons show their
            // type, and anything else shows its trinket type.
            if (GetIsOwned())
            {
                ShopItemType shopType = potentialShopPickup.GetShopItemType();
                CurrencyType currencyType = potentialShopPickup.GetCurrencyType();
                int worth = potentialShopPickup.GetTrueMoneyWorth();

                if (shopType == ShopItemType.Wood)
                {
                    GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).ShopPopup(shopType, currencyType, worth, potentialShopPickup.GetAmount());
                }
                else if (shopType == ShopItemType.Raft)
                    GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).ShopPopup(shopType, currencyType, potentialShopPickup.GetRaftType(), worth);
                else if (shopType == ShopItemType.Weapon)
                    GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).ShopPopup(shopType, currencyType, potentialShopPickup.GetWeaponType(), worth);
                else if (potentialShopPickup != null)
                    GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).ShopPopup(shopType, currencyType, potentialShopPickup.GetTrinketType(), worth);
            }
        }
    }

    /// <summary>
    /// Any shop item leaving range clears the candidate and the buy flag, whichever item it was.
    /// </summary>
    void ShopItemOutsideRange(ShopItemController _shopItem)
    {
        if (_shopItem != null)
        {
            potentialShopPickup = null;
            canBuyShopItem = false;

            if (isOwned)
                GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).Fade(InfoPopupType.ShopItem);
        }
    }
    #endregion

    #region Tutorial
    /// <summary>
    /// While the tutorial is on, the open-chest prompt shows only for an untaken, unused chest
    /// candidate when the player is not inside it. The shop prompt shows whenever a shop candidate
    /// exists and the info popup is closed.
    /// </summary>
    protected override void CheckTutorialPrompts()
    {
        if (Singleton<OptionsManager>.Instance.GetTutorialActive())
        {
            if (!GameManager.Instance.GetGameOver() && canPickupTrinket && aniState != PlayerAniState.InChest && PotentialTrinketPickupExists() && potentialTrinketPickup.GetPickupDropType() == PickupDropType.Chest && !potentialTrinketPickup.GetComponent<ChestTrinketController>().GetChestInUse() && !potentialTrinketPickup.GetComponent<ChestTrinketController>().GetLocalPlayerTrinketTaken(localIndex))
                Singleton<MainManager>.Instance.GetTutorialInfoController().TutorialPrompt_OpenChest();
            else if (Singleton<MainManager>.Instance.GetTutorialInfoController().GetTutorialPromptType() == TutorialPromptType.OpenChest)
                Singleton<MainManager>.Instance.GetTutorialInfoController().HideTutorialPrompt(TutorialPromptType.OpenChest);
           
            if (potentialShopPickup != null && !GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).GetOn())
                Singleton<MainManager>.Instance.GetTutorialInfoController().TutorialPrompt_ShopItem();
            else
                Singleton<MainManager>.Instance.GetTutorialInfoController().HideTutorialPrompt(TutorialPromptType.ShopItem);
        }

        base.CheckTutorialPrompts();
    }
    #endregion

    #region Disconnect
    /// <summary>
    /// Destruction is delayed by 0.75 s.
    /// </summary>
    public void PlayerDisconnect()
    {
        Debug.Log("PLAYER HAS BEEN DISCONNECTED MID-GAME!");

        StartCoroutine(DelayDestroySelf());
    }

    /// <summary>
    /// Unregisters from the game manager before the base dropout runs.
    /// </summary>
    public override void Dropout()
    {
        GameManager.Instance.RemoveDisconnectedPlayer(this);
        base.Dropout();
    }

    void GameDisconnectLogic()
    {
    }

    /// <summary>
    /// Checks the object still exists after the wait, then unregisters and destroys it.
    /// </summary>
    IEnumerator DelayDestroySelf()
    {
        yield return CoolFunctions.GetWait(0.75f);
        if(gameObject != null)
        {
            GameManager.Instance.RemoveDisconnectedPlayer(this);
            Destroy(gameObject);
        }
    }
    #endregion

    #region Enemy Visible
    /// <summary>
    /// The owner shows the Lag Light only outside the safe biome while alive. Every living instance
    /// box-casts 1 by 1 from the shoot point, 15 units along the facing angle on the enemy hurtbox
    /// layer, and tells each active enemy hit what kind of vision applies, along with the trinket
    /// count.
    /// </summary>
    protected void EnemyVisionLogic()
    {
        int trinketAmount = GetTrinketCount(TrinketType.LagLight);
        bool showLight = (trinketAmount > 0 && !GameManager.Instance.IsSafeBiome() && livingState != LivingState.Dead);

        if (GetIsOwned())
            lagLightSR.enabled = showLight;

        // show to local player
        if (livingState != LivingState.Dead)
        {
            Vector2 castSize = new Vector2(1f, 1);
            RaycastHit2D[] hitList = Physics2D.BoxCastAll(weaponShootPoint.position, castSize, facingAngle, CoolFunctions.DegreeToVector3(facingAngle), 15f, enemyHurtBoxLayer);
            if (hitList.Length > 0)
            {
                for (int i = 0; i < hitList.Length; i++)
                {
                    if (hitList[i].collider != null)
                    {
                        EnemyController enemy = hitList[i].collider.GetComponentInParent<EnemyController>();

                        if (enemy != null && enemy.gameObject.activeSelf)
                        {
                            enemy.SetPlayerVisionType(showLight ? PlayerVisionType.PlayerHasSlowVision : PlayerVisionType.PlayerHasVision, trinketAmount);
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region UpdateToGameManager

    void CommunicateWithGameCanvas()
    {
    }
    #endregion
    #region Control Logic

    /// <summary>
    /// Interact is read only for the owned player while the room is in the game state.
    /// </summary>
    protected override void CheckInputs()
    {
        base.CheckInputs();

        if(GetIsOwned() && Singleton<MainManager>.Instance.GetGameRoomStateIsGame() && Singleton<InputHandlerManager>.Instance.GetInput_Interact(InputPressType.Pressed, localIndex))
            InteractPress();
    }

    /// <summary>
    /// A bottle goes straight to the server check. A chest first needs the player outside any
    /// chest, not yet served by it, and allowed in a chest.
    /// </summary>
    protected void InteractPress()
    { 
        if (canPickupTrinket && PotentialTrinketPickupExists())
        {
            if (potentialTrinketPickup.GetPickupDropType() == PickupDropType.Bottle) {
                CmdVerifyBottle();
            }
            else if (potentialTrinketPickup.GetPickupDropType() == PickupDropType.Chest)
            {
                ChestTrinketController chestTrinket = potentialTrinketPickup.GetComponent<ChestTrinketController>();
                if (!GetUsingChest() && !chestTrinket.GetLocalPlayerTrinketTaken(localIndex) && GameManager.Instance.GetLocalPlayerInChestValid(localIndex))
                {
                    CmdVerifyChest(chestTrinket.GetChestIndex(), false);
                }
            }
        }

        // Shop input is ignored while the random-trinket popup is showing.
        if (potentialShopPickup != null && GameManager.Instance.GetGameCanvas().GetInfoPopup(localIndex).GetInfoPopupType() != InfoPopupType.RandomTrinket)
        {
            if (canBuyShopItem)
            {
                // Buying the super raft or weapon already owned plays the error sound and never
                // reaches the server.
                if (potentialShopPickup.GetShopItemType() == ShopItemType.Raft && potentialShopPickup.GetComponent<ShopItemController>().GetRaftType() == GetSuperRaftContentObject().RaftType)
                {
                    // player is trying to purchase a super raft they already have.
                    Singleton<ContentManager>.Instance.PlayAudioBuyItemError();
                }
                else if (potentialShopPickup.GetShopItemType() == ShopItemType.Weapon && potentialShopPickup.GetComponent<ShopItemController>().GetWeaponType() == GetCurrentWeaponContentObject().Weapon)
                {
                    // player is purchasing the weapon they already have
                    Singleton<ContentManager>.Instance.PlayAudioBuyItemError();
                }
                else
                {
                    CmdVerifyShopItemBuy();
                }
            }
            else
            {
                Singleton<ContentManager>.Instance.PlayAudioBuyItemError();
            }
        }
    }
    #endregion
    
    #region DebugOptions
    /// <summary>
    /// After wave 1 in daily mode, the player's combined score is uploaded. Raft kits are refilled,
    /// the owner rolls Orange Soda, and the event-ship flag is cleared.
    /// </summary>
    public void NewWave()
    {
        // save session stats
        if (GameManager.Instance.WaveNumber > 1 && Singleton<OptionsManager>.Instance.GetDailyActive())
        {
            SquadRunStatEntry squadEntry = GameStatsManager.Instance.GenerateSquadRunEntry();
            PlayerRunStatEntry playerEntry = GameStatsManager.Instance.GeneratePlayerRunEntry(this, GetStatIndex());

            int totalScore = Singleton<StatsManager>.Instance.CalculateTotalScore(playerEntry, squadEntry);
            GameStatsManager.Instance.UploadPlayerChallengeScores(totalScore, false);
        }

        raftKitsLeft = GetTrinketCount(TrinketType.RaftKit);


        // Player Next Wave Effect
        if (GetIsOwned())
            StartCoroutine(TryOrangeSoda());

        SetOnEventShip(false);
    }

    /// <summary>
    /// Brings a ghost back with an empty soul meter, full breath and no portal. The owner sets
    /// health to half the trinket-adjusted max, so a max of 4 gives 2.
    /// </summary>
    public void TryToRevive()
    {
        if (livingState == LivingState.Ghost && !GameManager.Instance.GetGameOver())
        {
            ghostSoulPower = 0;
            breathLeft = BREATH_MAX;
            SetLivingState(LivingState.Normal);

            if (ghostSlowPortal != null)
            {
                DestroyGhostPortal();
            }

            if (GetIsOwned())
            {
                SetHealth(GetTrinketHealthMax() * 0.5f);
            }

            audioRevive.PlayOneShot();

            if (GetIsOwned())
            {
                GameManager.Instance.CmdTextLogMessage(TextLogMessageType.PlayerRevive, playerIndex, TrinketType.BLANK);
            }

            PoolManager.Instance.SpawnBuildPoofEffect(RaftBuildPoofType.Ghost, centerTransform.position, 3f, true);
        }
    }
    #endregion
    
    #region Orange Soda Logic

    /// <summary>
    /// After 0.25 s, a living player rolls the Orange Soda chance, which grows with stacks through
    /// the hyperbolic equation with parameter 0.15, and heals ORANGE_SODA_HEAL on success.
    /// </summary>
    IEnumerator TryOrangeSoda()
    {
        yield return CoolFunctions.GetWait(0.25f);
        if (GetLivingState() == LivingState.Normal && GetTrinketCount(TrinketType.OrangeSoda) > 0 && Random.Range(0f, 1f) < TrinketManager.EquationHyperbolicUp(GetTrinketCount(TrinketType.OrangeSoda), 0.15f, false))
        {
            Heal(TrinketManager.ORANGE_SODA_HEAL, PlayerHealType.OrangeSoda);

            Singleton<ContentManager>.Instance.PlayAudioOrangeSoda();
        }
    }

    #endregion
    #region Debug System
    /// <summary>
    /// With debug enabled in config, pressing L kills the owned player by setting health to zero.
    /// </summary>
    void DebugActions()
    {
        if(Singleton<Torrolin.Works.ConfigManager>.Instance.GetDebug() && Input.GetKeyDown(KeyCode.L) && GetIsOwned())
        {
            SetHealth(0);
        }
    }
    #endregion

    // private visuals
    [Command]
    void CmdDestroyObject(GameObject _object)
    {
        NetworkServer.Destroy(_object);
    }

    /// <summary>
    /// Starts or stops the particles only when the state actually changes, so repeated calls do not
    /// restart them.
    /// </summary>
    public void ToggleSweat(bool _on)
    {
        if (_on && !sweatParticleEffect.isPlaying)
            sweatParticleEffect.Play();
        else if(!_on && sweatParticleEffect.isPlaying)
            sweatParticleEffect.Stop();
    }
}
