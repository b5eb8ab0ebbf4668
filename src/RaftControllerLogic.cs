/*
 * Runs one tile of a raft grid. The tile's RaftValues struct is replaced as a whole through
 * SetRaftValues or UpdateRaftValues. Changes are not made by editing that struct here: they are
 * sent to RaftManager as commands carrying this tile's gridIndex. Update is empty, so the
 * per-frame work happens only when a caller runs RaftUpdate. That method feeds the animator,
 * charges Computer rafts, paints the ownership sprite, aims and fires Turret rafts, toggles the
 * magnet child and moves the sprite for sway and build bob. Trigger contacts are handled only on
 * the server. Grid indices run in columns of GetGridHeight() entries, so vertical neighbours are
 * at plus or minus one and horizontal neighbours at plus or minus the height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using JamesFrowen.Spawning;

public class RaftController : MonoBehaviour
{
    // References
    [Header("References")]
    [SerializeField] private RaftAnimatorController raftAnimator;
    /// <summary>
    /// Base sprite renderer; SetupRaft gives it its starting colour and shared material.
    /// </summary>
    [SerializeField] private SpriteRenderer sr;
    /// <summary>
    /// Child transform that RaftUpdate moves every call for the sway and the build bob.
    /// </summary>
    [SerializeField] private Transform srTrans;
    /// <summary>
    /// Spawn position for every turret bullet built in ShootAction.
    /// </summary>
    [SerializeField] private Transform extraSRTrans;
    /// <summary>
    /// Tinted by ShowPlayerOwnership according to the current ownership mode.
    /// </summary>
    [SerializeField] private SpriteRenderer playerOwnershipSprite;
    /// <summary>
    /// Its sorting order is derived from the world y position in SetLayeringOrder.
    /// </summary>
    [SerializeField] protected SortingGroup sortingGroup;
    [SerializeField] protected Transform pickUpPoint;
    /// <summary>
    /// Active only while this tile is a Turret raft; it supplies the candidate enemy list for
    /// FindClosestEnemy.
    /// </summary>
    [SerializeField] protected EnemySearchController enemySearcher;
    /// <summary>
    /// Active only while this tile is a Magnet raft; MagnetRaftLogic toggles it.
    /// </summary>
    [SerializeField] protected RaftMagnetController raftMagnet;

    // Values
    [Header("Values")]
    [SerializeField] private RaftContentObject raftContentObject;
    /// <summary>
    /// Last colour state applied. On blank tiles RaftColorLogic recolours only when the incoming
    /// state differs from this one. RaftAnimatorLogic reads it to choose between the Donter and
    /// Helper UI states.
    /// </summary>
    [SerializeField] private RaftBuildColorState buildColorState;
    [SerializeField] private RaftPlayerOwnershipType playerOwnershipType;
    /// <summary>
    /// Position of this tile in RaftManager.rafts, passed with every RaftManager command. It is
    /// assigned by SetupRaft.
    /// </summary>
    [SerializeField] private int gridIndex;
    /// <summary>
    /// Local player area index; -1 means no area, which gives the Null UI state and a clear
    /// ownership sprite.
    /// </summary>
    [SerializeField] private int playerIndexArea;

    // Tweens
    [Header("Tweens")]
    [SerializeField] private float buildBobRate = 0.5f;
    /// <summary>
    /// Depth the sprite sinks at the moment of building; each RaftUpdate then moves it back toward
    /// zero by buildBobRate.
    /// </summary>
    [SerializeField] private float buildBobDistance = 0.75f;

    // Colors
    [Header("Colors")]
    [SerializeField] private Color whiteColorAlpha = Color.white;
    [SerializeField] private Color highlightColor = Color.yellow;
    /// <summary>
    /// Colour for the CantBuild state on blank tiles; SetOutOfRaftColor replaces it.
    /// </summary>
    private Color outOfRaftColor = Color.white;

    // Local variables
    protected const float RAFT_AIM_MIN = 20f;
    /// <summary>
    /// Aim speeds are multiplied by Time.deltaTime to form the LerpAngle fraction; the faster one
    /// applies while a target is held.
    /// </summary>
    protected const float RAFT_SHOOT_AIM_SPEED = 30f;
    protected const float RAFT_IDLE_AIM_SPEED = 15f;
    /// <summary>
    /// Special progress added per qualifying electric hit on an idle Computer raft.
    /// </summary>
    private const float ROBOTO_ABILITY_CHARGE = 0.15f;

    private BoxCollider2D bc;
    /// <summary>
    /// Cleared for 0.5 s by ChargeCooldown, so a held overlap adds charge at most once per window.
    /// </summary>
    private bool canBeCharged = true;

    /// <summary>
    /// Subtracted from the sprite's local y, so a positive value sinks the sprite below its sway
    /// position.
    /// </summary>
    private float buildBopAmount;
    private bool highlightRaft;
    private Color clearColor = Color.clear;

    public RaftValues raftValues;

    /// <summary>
    /// Set when the player area changes, so ShowPlayerOwnership repaints even if the ownership mode
    /// stays the same.
    /// </summary>
    private bool playerIndexAreaChangeFlag;

    /// <summary>
    /// Current turret target; null makes FindClosestEnemy search again once the hold time has
    /// passed.
    /// </summary>
    protected EnemyController closestEnemy;
    /// <summary>
    /// Facing angles in degrees, kept in 0 to 360 by ClampAngle360; facingAngle eases toward
    /// facingAngleGoTo.
    /// </summary>
    protected float facingAngle, facingAngleGoTo;
    /// <summary>
    /// targetCooldown counts seconds since the target last changed; shootCooldownMax is the number
    /// of seconds required between turret shots.
    /// </summary>
    protected float targetCooldown, shootCooldownMax = 3f;

    protected bool shooting, shootAiming;
    protected float shootCooldown;
    /// <summary>
    /// Incremented for every bullet so that each bullet gets its own attack index.
    /// </summary>
    protected int bulletCount;

    /// <summary>
    /// Indices of attackers with lasting hitboxes that already damaged this raft, so their
    /// continued overlap is ignored until ResetEnemyIndexesHurtBy clears the list.
    /// </summary>
    protected List<int> enemyIndexesHurtBy = new List<int>();

    /// <summary>
    /// Debug ownership tints for player indices 0 to 3; debugColorPlayerNone covers every other
    /// index.
    /// </summary>
    private Color debugColorPlayer1 = new Color(1f, 0f, 0f, 0.75f);
    private Color debugColorPlayer2 = new Color(0f, 0f, 1f, 0.75f);
    private Color debugColorPlayer3 = new Color(0f, 1f, 0f, 0.75f);
    private Color debugColorPlayer4 = new Color(1f, 1f, 0f, 0.75f);
    private Color debugColorPlayerNone = new Color(1f, 1f, 1f, 0.6f);

    /// <summary>
    /// Cached transform used by most methods, so Awake must run before RaftUpdate or any trigger
    /// callback.
    /// </summary>
    private Transform trans;

    void Awake()
    {
        bc = GetComponent<BoxCollider2D>();
        trans = transform;
    }

    /// <summary>
    /// Intentionally empty; the per-frame work lives in RaftUpdate so that the owner controls when
    /// and in what order tiles update.
    /// </summary>
    void Update()
    {
    }

    public void RaftUpdate()
    {
        // Uses the buildColorState left by the last RaftColorLogic call, so the colours shown lag
        // one call behind any colour change made after this.
        RaftAnimatorLogic();
        ExtraSpriteLogic();
        ShowPlayerOwnership(playerIndexArea);
        TargetEnemyLogic();
        MagnetRaftLogic();

        // Build Bop
        if (buildBopAmount > 0)
        {
            // The fraction is applied per call, not per second. With a rate of 0.5 the bob halves
            // each call, for example 0.75, 0.375, 0.1875, so it approaches zero without a timed
            // end.
            buildBopAmount = Mathf.Lerp(buildBopAmount, 0, buildBobRate);
        }

        // Jiggle Anim
        float finalDir = 1;
        // Without a GameManager, finalDir stays 1 and the sway runs at base speed. The offset
        // below is a sine of fixedTime times finalDir plus the world x, so tiles in different
        // columns sway out of step. The amplitude is 1/30 of a unit, and buildBopAmount is
        // subtracted from the result.
        if (GameManager.Instance != null)
        {
            float dir = GameManager.Instance.GetWindDirection();
            float speed = GameManager.Instance.GetWindSpeed();
            // Wind direction below 180 flips the sign, which reverses the sway; the wind speed
            // sets how fast the sine advances.
            finalDir = dir < 180 ? -speed : speed;
        }
        // Offset
        srTrans.localPosition = new Vector2(0, Mathf.Sin((Time.fixedTime * 1f * finalDir) + (trans.position.x / 1f)) / 30f - buildBopAmount);
    }

    /// <summary>
    /// Runs every physics step while a collider overlaps, so the same contact can arrive many
    /// times. Repeats are limited by enemyIndexesHurtBy, canBeCharged and the phase checks.
    /// </summary>
    void OnTriggerStay2D(Collider2D _other)
    {
        // Clients do nothing here; raft changes come back to them through RaftManager.
        if (Singleton<MainManager>.Instance.GetIsServer())
        {
            // If Computer
            if (GetRaftType() == RaftType.Computer && GetRaftPhase() == RaftPhase.Ready)
            {
                // Enemy
                if (_other.CompareTag("Enemy"))
                {
                    // The enemy is found only through its hurt hitbox component; Enemy-tagged
                    // colliders without one, or whose hitbox has no controller, are ignored.
                    EnemyHurtHitBoxController _eHurtHitbox = _other.GetComponent<EnemyHurtHitBoxController>();
                    EnemyController _enemy = null;

                    if (_eHurtHitbox != null && _eHurtHitbox.GetEnemyController() != null)
                    {
                        _enemy = _eHurtHitbox.GetEnemyController();
                    }

                    if (_enemy != null)
                    {
                        if (_enemy.GetCanDamagePlayers() || _enemy.GetCanDamageRafts())
                        {
                            // A ready Computer raft moves to Action on contact with any enemy that
                            // can damage players or rafts, Lightning enemies excepted.
                            if (_enemy.GetEnemyType() != EnemyType.Lightning)
                            {
                                RaftManager.Instance.CmdSetRaftPhase(gridIndex, RaftPhase.Action);
                            }
                        }
                    }
                }
            }

            // Player Attacks
            if (_other.CompareTag("PlayerAttack"))
            {
                // May be null; DestroyRaft then returns false without doing anything.
                PlayerAttackController _playerAttack = _other.GetComponentInParent<PlayerAttackController>();
                // Runs for every raft type, before the Computer charge check below.
                DestroyRaft(_playerAttack);

                // Charging Anim
                if (GetRaftType() == RaftType.Computer && GetRaftPhase() == RaftPhase.Idle && canBeCharged)
                {
                    // The attack component is fetched again from the collider or one of its
                    // parents. The special progress check below uses this second lookup.
                    _playerAttack = _other.GetComponentInParent<PlayerAttackController>();

                    // Starts the 0.5 s lockout before any progress is added, so one charge per
                    // window is possible however many frames the attack overlaps.
                    StartCoroutine(ChargeCooldown());

                    // Roboto Special Progress
                    if (_playerAttack != null && _playerAttack.GetWeaponContent().Weapon == WeaponType.RobotoElectricExplode)
                    {
                        // Each qualifying hit adds 0.15, so a second hit in the same 0.5 s window
                        // adds nothing.
                        RaftManager.Instance.AddRaftSpecialProgress(gridIndex, ROBOTO_ABILITY_CHARGE);
                    }
                }
            }

            // Freeze
            if (_other.CompareTag("Freeze"))
            {
                // Only Default rafts freeze; every other type ignores Freeze colliders.
                if (GetRaftType() == RaftType.Default)
                {
                    RaftManager.Instance.CmdSetRaftType(gridIndex, RaftType.Frozen);
                }
            }
        }
    }

    /// <summary>
    /// Stores the new values and, for a blank tile, sets the UI state to Null when any of the
    /// MAX_PLAYER_COUNT slots cannot build here. An empty player slot also counts as unable, since
    /// CheckIfAbleToBuildOnBlank returns false for it. The next RaftUpdate sets the UI state again
    /// through RaftAnimatorLogic.
    /// </summary>
    public void UpdateRaftValues(RaftValues _raftValues)
    {
        SetRaftValues(_raftValues);

        if (GetRaftType() == RaftType.Null)
        {
            bool _showBlend = false;
            for (int i = 0; i < MainManager.MAX_PLAYER_COUNT; i++)
            {
                if (!CheckIfAbleToBuildOnBlank(i))
                {
                    _showBlend = true;
                }
            }

            if (_showBlend)
            {
                raftAnimator.SetUIAniState(RaftUIState.Null);
            }
        }
    }

    /// <summary>
    /// Building is allowed in either of two cases. In the first, the whole grid is empty, the tile
    /// is a corner or middle index and no tutorial is active; this case does not check the tile's
    /// type. In the second, the tile is blank and the player either holds a Dendrokinesis trinket
    /// or has at least one non-blank orthogonal neighbour. Both cases also need the player within
    /// build range unless _ignoreDistance is set. A missing player always yields false.
    /// </summary>
    public bool CheckIfAbleToBuildOnBlank(int _playerIndex, bool _ignoreDistance = false)
    {
        PlayerBase _player = Singleton<MainManager>.Instance.TryGetPlayer(_playerIndex);
        if (_player != null)
        {
            bool _buildCheck = false;
            if (RaftManager.Instance.GetEmptyRaftGrid() && RaftManager.Instance.GetGridIndexCornerMiddle(gridIndex) && !Singleton<OptionsManager>.Instance.GetTutorialActive())
            {
                _buildCheck = true;
            }
            else
            {
                if (GetRaftType() == RaftType.Null)
                {
                    if (_player.GetTrinketCount(TrinketType.Dendrokinesis) > 0)
                    {
                        _buildCheck = true;
                    }
                    else
                    {
                        // Raft Below
                        if (gridIndex - 1 >= 0 && RaftManager.Instance.rafts[gridIndex - 1].GetRaftType() != RaftType.Null && gridIndex % RaftManager.Instance.GetGridHeight() != 0)
                        {
                            // The modulo test keeps the neighbour in the same column. With height
                            // 5, tile 5 gives 5 % 5 == 0, so tile 4, the top of the previous
                            // column, is not counted.
                            _buildCheck = true;
                        }

                        // Raft Above
                        if (gridIndex + 1 < RaftManager.Instance.rafts.Length && RaftManager.Instance.rafts[gridIndex + 1].GetRaftType() != RaftType.Null && (gridIndex + 1) % RaftManager.Instance.GetGridHeight() != 0)
                        {
                            // Same column rule upward. With height 5, tile 4 gives (4 + 1) % 5 ==
                            // 0, so tile 5, the bottom of the next column, is not counted.
                            _buildCheck = true;
                        }

                        // Raft Left
                        if (gridIndex - RaftManager.Instance.GetGridHeight() >= 0 && RaftManager.Instance.rafts[gridIndex - RaftManager.Instance.GetGridHeight()].GetRaftType() != RaftType.Null)
                        {
                            // Stepping back by the grid height moves one column over; only the
                            // array bounds need checking.
                            _buildCheck = true;
                        }

                        // Raft Right
                        if (gridIndex + RaftManager.Instance.GetGridHeight() < RaftManager.Instance.rafts.Length && RaftManager.Instance.rafts[gridIndex + RaftManager.Instance.GetGridHeight()].GetRaftType() != RaftType.Null)
                        {
                            _buildCheck = true;
                        }
                    }
                }
            }

            // Check if able to build
            if (_buildCheck)
            {
                // The distance is compared with the squared range; for example, a build range of 3
                // admits any distance value below 9.
                if (_ignoreDistance || CoolFunctions.SmartDistance(trans.position, _player.GetTransform().position) < Mathf.Pow(_player.GetRaftBuildRange(), 2))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Has no neighbour rules, unlike the build check. The type must be upgradable for the player's
    /// living state, and the player must be within the squared build range.
    /// </summary>
    public bool CheckIfAbleToUpgradeRaft(int _playerIndex)
    {
        PlayerBase _player = Singleton<MainManager>.Instance.TryGetPlayer(_playerIndex);
        if (_player != null)
        {
            if (GetIfRaftIsUpgradable(GetRaftType(), _player.GetLivingState() == LivingState.Normal))
            {
                if (CoolFunctions.SmartDistance(trans.position, _player.GetTransform().position) < Mathf.Pow(_player.GetRaftBuildRange(), 2))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// A player whose living state is not Normal may upgrade only Ghost rafts. A living player may
    /// upgrade Default, Flimsy, Frozen, Ghost, Kit and PowderKegEmpty rafts.
    /// </summary>
    public static bool GetIfRaftIsUpgradable(RaftType _raftType, bool _living)
    {
        // Spooky
        if (!_living)
        {
            if (_raftType == RaftType.Ghost)
            {
                return true;
            }

            return false;
        }

        if (_raftType == RaftType.Default || _raftType == RaftType.Flimsy || _raftType == RaftType.Frozen || _raftType == RaftType.Ghost || _raftType == RaftType.Kit || _raftType == RaftType.PowderKegEmpty)
        {
            return true;
        }

        return false;
    }

    // --- RAFT LOGIC ---
    private void RaftAnimatorLogic()
    {
        // The UI state comes from the player area and the stored colour state; the other animator
        // inputs are read directly from raftValues and the facing angle.
        RaftUIState _raftUIState = RaftUIAnimatorLogic(playerIndexArea, buildColorState);

        raftAnimator.SetUIAniState(_raftUIState);
        raftAnimator.SetAniState(GetRaftType(), GetRaftPhase(), GetRaftHealth());
        raftAnimator.SetRaftBuildColorState(buildColorState);
        raftAnimator.SetFacingAngle(GetFacingAngle());
    }

    /// <summary>
    /// Colour state for a blank tile as seen by one player. Outside the Build command state the
    /// result is always Default. The last else-if covers exactly what the earlier branches leave,
    /// so every Build case gets assigned.
    /// </summary>
    public RaftBuildColorState BlankRaftLogic(PlayerBase _playerRef)
    {
        RaftBuildColorState _raftBuildColorState = RaftBuildColorState.Default;

        if (_playerRef.GetCommandState() == CommandState.Build)
        {
            // Highlight needs both spare rafts and the highlight flag. With spare rafts but no
            // flag the state stays Default, and with none left it is CantBuild.
            if (_playerRef.GetRaftsAvailable() > 0 && highlightRaft)
            {
                _raftBuildColorState = RaftBuildColorState.Highlight;
            }
            else if (_playerRef.GetRaftsAvailable() > 0)
            {
                _raftBuildColorState = RaftBuildColorState.Default;
            }
            else if (_playerRef.GetRaftsAvailable() <= 0)
            {
                _raftBuildColorState = RaftBuildColorState.CantBuild;
            }
        }

        return _raftBuildColorState;
    }

    /// <summary>
    /// NotSetup is treated as Default. A built tile always stores the incoming state and picks its
    /// sprite colour by type: whiteColorAlpha for Ghost and plain white otherwise. A blank tile
    /// recolours only when the state actually changes, using the highlight, whiteColorAlpha or
    /// outOfRaftColor colour.
    /// </summary>
    public void RaftColorLogic(RaftBuildColorState _raftColorState)
    {
        // Safety catch for later in the function
        if (_raftColorState == RaftBuildColorState.NotSetup)
        {
            _raftColorState = RaftBuildColorState.Default;
        }

        // Color Opacity
        if (GetRaftType() != RaftType.Null)
        {
            buildColorState = _raftColorState;
            if (GetRaftType() == RaftType.Ghost)
            {
                raftAnimator.SetSpriteColor(whiteColorAlpha);
            }
            else
            {
                raftAnimator.SetSpriteColor(Color.white);
            }
        }
        else
        {
            if (buildColorState != _raftColorState)
            {
                if (_raftColorState == RaftBuildColorState.Highlight)
                {
                    buildColorState = RaftBuildColorState.Highlight;
                    raftAnimator.SetSpriteColor(highlightColor);
                }
                else if (_raftColorState == RaftBuildColorState.Default)
                {
                    buildColorState = RaftBuildColorState.Default;
                    raftAnimator.SetSpriteColor(whiteColorAlpha);
                }
                else if (_raftColorState == RaftBuildColorState.CantBuild)
                {
                    buildColorState = RaftBuildColorState.CantBuild;
                    raftAnimator.SetSpriteColor(outOfRaftColor);
                }
            }
        }
    }

    /// <summary>
    /// The mode is worked out every call: Debug when the debug option is on, Clear with no area or
    /// in local single player, and Multiplayer otherwise. The sprite is rewritten only when the
    /// mode or the area changed, or on every call in Debug mode.
    /// </summary>
    private void ShowPlayerOwnership(int _localIndex)
    {
        // Setting
        RaftPlayerOwnershipType _cachedType = playerOwnershipType;
        if (Singleton<DebugPlusManager>.Instance.GetShowRaftOwnership())
        {
            playerOwnershipType = RaftPlayerOwnershipType.Debug;
        }
        else if (_localIndex == -1 || RaftManager.Instance.GetIsLocalSinglePlayer())
        {
            playerOwnershipType = RaftPlayerOwnershipType.Clear;
        }
        else
        {
            playerOwnershipType = RaftPlayerOwnershipType.Multiplayer;
        }

        // Logic
        if (_cachedType != playerOwnershipType || playerIndexAreaChangeFlag || playerOwnershipType == RaftPlayerOwnershipType.Debug)
        {
            // Cleared before painting, so an area change triggers exactly one repaint.
            playerIndexAreaChangeFlag = false;
            switch (playerOwnershipType)
            {
                case RaftPlayerOwnershipType.Clear:
                    SetPlayerOwnershipSpriteColor(clearColor);
                    break;
                case RaftPlayerOwnershipType.Multiplayer:
                    // The tint follows the local player colour for the area index.
                    SetPlayerOwnershipSpriteColor(Singleton<OptionsManager>.Instance.GetLocalPlayerColor(_localIndex));
                    break;

                case RaftPlayerOwnershipType.Debug:
                    DebugShowRaftOwnership();
                    break;
            }
        }
    }

    /// <summary>
    /// With an area, CantBuild maps to Donter and every other state to Helper; with _localIndex -1
    /// the result is Null.
    /// </summary>
    private RaftUIState RaftUIAnimatorLogic(int _localIndex, RaftBuildColorState _raftColorState)
    {
        if (_localIndex != -1)
        {
            if (_raftColorState == RaftBuildColorState.CantBuild)
            {
                return RaftUIState.Donter;
            }
            else
            {
                return RaftUIState.Helper;
            }
        }

        return RaftUIState.Null;
    }

    // Raft Color State
    public static RaftBuildColorState GetBestRaftColorState(RaftBuildColorState _bestRaftState, RaftBuildColorState _raftColorState)
    {
        RaftBuildColorState _state = _bestRaftState;

        // Highlight
        if (_raftColorState == RaftBuildColorState.Highlight || _bestRaftState == RaftBuildColorState.Highlight)
        {
            return RaftBuildColorState.Highlight;
        }

        // Default
        if (_raftColorState == RaftBuildColorState.Default && _bestRaftState != RaftBuildColorState.Highlight)
        {
            return RaftBuildColorState.Default;
        }

        // Not Buildable
        if (_raftColorState == RaftBuildColorState.CantBuild && _bestRaftState == RaftBuildColorState.NotSetup)
        {
            return RaftBuildColorState.CantBuild;
        }

        return _state;
    }

    /// <summary>
    /// Same merge for UI states, with the priority Helper over Null over Donter over NotSetup. For
    /// example, a best of Donter merged with Null gives Null.
    /// </summary>
    private RaftUIState GetBestRaftUIState(RaftUIState _bestUIState, RaftUIState _uiState)
    {
        if (_uiState == RaftUIState.Helper || _bestUIState == RaftUIState.Helper)
        {
            return RaftUIState.Helper;
        }

        if (_uiState == RaftUIState.Null && _bestUIState != RaftUIState.Helper)
        {
            return RaftUIState.Null;
        }

        if (_uiState == RaftUIState.Donter && _bestUIState == RaftUIState.NotSetup)
        {
            return RaftUIState.Donter;
        }

        return _bestUIState;
    }

    /// <summary>
    /// Must run before any grid lookup or command, since every one of them uses gridIndex. The
    /// material is assigned as shared, so it is not copied per renderer.
    /// </summary>
    public void SetupRaft(int _index, Material _mat)
    {
        gridIndex = _index;
        sr.color = whiteColorAlpha;
        sr.sharedMaterial = _mat;
    }

    public void SetLayeringOrder()
    {
        // Lower tiles get a sorting order from their y position, so they draw in front of higher
        // ones.
        CoolFunctions.SortingOrderUpdate(sortingGroup, trans.position.y);
    }

    /// <summary>
    /// Only the red channel is compared, so a new colour with the same red value leaves the old one
    /// in place. The alpha is always taken from whiteColorAlpha.
    /// </summary>
    public void SetOutOfRaftColor(Color _color)
    {
        // Change progress color
        if (_color.r != outOfRaftColor.r)
        {
            outOfRaftColor = new Color(_color.r, _color.g, _color.b, whiteColorAlpha.a);
        }
    }

    /// <summary>
    /// Rejected when the enemy is null, already recorded or a cutscene is running. Enemies with a
    /// lasting raft hitbox are recorded, so their continued overlap does no further harm until a
    /// reset; other enemies can strike on every call. Returns true when the destroy command was
    /// sent.
    /// </summary>
    public bool DestroyRaft(EnemyController _enemy, bool _fullDestroyMetal)
    {
        if (_enemy != null && !enemyIndexesHurtBy.Contains(_enemy.GetEnemyIndex()) && Singleton<CutsceneManager>.Instance.GetInCutscene() == false)
        {
            if (_enemy.GetEnemyContentObject().LastingRaftHitbox)
            {
                enemyIndexesHurtBy.Add(_enemy.GetEnemyIndex());
            }

            RaftManager.Instance.CmdDestroyRaft(gridIndex, _enemy.GetEnemyType(), trans.position, _fullDestroyMetal);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Needs a weapon that can hurt rafts. The hit is reported to RaftManager as an Explosion, and
    /// no _fullDestroyMetal value is passed. Lasting hitboxes are recorded by the attack's index in
    /// the same list used for enemies.
    /// </summary>
    public bool DestroyRaft(PlayerAttackController _playerAttack)
    {
        if (_playerAttack != null && !enemyIndexesHurtBy.Contains(_playerAttack.GetEnemyIndex()) && _playerAttack.GetWeaponContent().HurtRafts && Singleton<CutsceneManager>.Instance.GetInCutscene() == false)
        {
            if (_playerAttack.GetWeaponContent().LastingHitbox)
            {
                enemyIndexesHurtBy.Add(_playerAttack.GetEnemyIndex());
            }

            RaftManager.Instance.CmdDestroyRaft(gridIndex, EnemyType.Explosion, trans.position);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Has no duplicate check: every call outside a cutscene sends a destroy command with the
    /// bullet's enemy type.
    /// </summary>
    public void DestroyRaft(EnemyBulletController _enemyBullet, bool _fullDestroyMetal)
    {
        if (Singleton<CutsceneManager>.Instance.GetInCutscene() == false)
        {
            RaftManager.Instance.CmdDestroyRaft(gridIndex, _enemyBullet.GetEnemyType(), trans.position, _fullDestroyMetal);
        }
    }

    // --- GETTERS ---
    public RaftValues GetRaftValues()
    {
        return raftValues;
    }

    public RaftType GetRaftType()
    {
        return raftValues.Type;
    }

    public RaftPhase GetRaftPhase()
    {
        return raftValues.Phase;
    }

    public int GetRaftHealth()
    {
        return raftValues.Health;
    }

    public float GetRaftProgress()
    {
        return raftValues.Progress;
    }

    public int GetGridIndex()
    {
        return gridIndex;
    }

    public Transform GetTransform()
    {
        return trans;
    }

    /// <summary>
    /// Asks RaftManager by grid index instead of reading raftValues.PlayerIndex.
    /// </summary>
    public int GetPlayerIndex()
    {
        return RaftManager.Instance.GetRaftPlayerIndex(gridIndex);
    }

    public Transform GetPickUpPoint()
    {
        return pickUpPoint;
    }

    /// <summary>
    /// Uses the same column rules as the build check. The result is null at a column edge and may
    /// be a blank raft.
    /// </summary>
    public RaftController GetRaftBelow()
    {
        if (gridIndex - 1 >= 0 && gridIndex % RaftManager.Instance.GetGridHeight() != 0)
        {
            return RaftManager.Instance.rafts[gridIndex - 1];
        }

        return null;
    }

    public RaftController GetRaftAbove()
    {
        if (gridIndex + 1 < RaftManager.Instance.rafts.Length && (gridIndex + 1) % RaftManager.Instance.GetGridHeight() != 0)
        {
            return RaftManager.Instance.rafts[gridIndex + 1];
        }

        return null;
    }

    public RaftController GetRaftLeft()
    {
        if (gridIndex - RaftManager.Instance.GetGridHeight() >= 0)
        {
            return RaftManager.Instance.rafts[gridIndex - RaftManager.Instance.GetGridHeight()];
        }

        return null;
    }

    public RaftController GetRaftRight()
    {
        if (gridIndex + RaftManager.Instance.GetGridHeight() < RaftManager.Instance.rafts.Length)
        {
            return RaftManager.Instance.rafts[gridIndex + RaftManager.Instance.GetGridHeight()];
        }

        return null;
    }

    public float GetFacingAngle()
    {
        return facingAngle;
    }

    public bool GetHighlightRaft()
    {
        return highlightRaft;
    }

    // --- SETTERS ---
    public void SetRaftValues(RaftValues _raftValues)
    {
        // RaftValues is a struct, so this stores a copy and later changes to the caller's variable
        // do not reach this tile.
        raftValues = _raftValues;
    }

    /// <summary>
    /// In multiplayer the highlight takes the local player's colour with an adjusted alpha. In
    /// local single player the current highlightColor is kept. The colour is pushed to the animator
    /// on every call.
    /// </summary>
    public void SetHighlightRaft(bool _on, int _localIndex)
    {
        highlightRaft = _on;

        // Color
        if (!RaftManager.Instance.GetIsLocalSinglePlayer())
        {
            highlightColor = CoolFunctions.ChangeColorAlpha(Singleton<OptionsManager>.Instance.GetLocalPlayerColor(_localIndex));
        }
        raftAnimator.SetHighlightColor(highlightColor);
    }

    public void SetFacingAngle(float _angle)
    {
        facingAngle = _angle;
    }

    /// <summary>
    /// Resets the hold timer, so a new target is kept for at least the hold time before the
    /// distance check can drop it; after clearing, the next search waits the same time.
    /// </summary>
    public void SetTargetEnemy(EnemyController _target)
    {
        closestEnemy = _target;
        targetCooldown = 0;
    }

    public void SetPlayerIndexArea(int _playerIndexArea)
    {
        if (_playerIndexArea != playerIndexArea)
        {
            playerIndexAreaChangeFlag = true;
        }

        playerIndexArea = _playerIndexArea;
    }

    /// <summary>
    /// Looks up content by type; PlayBuildRaftEffect and the turret logic both read the result.
    /// </summary>
    public void SetupRaftContent(RaftType _raftType)
    {
        raftContentObject = Singleton<ContentManager>.Instance.GetRaftOfType(_raftType);
    }

    public void SetPlayerOwnershipSpriteColor(Color _color)
    {
        // Writes only on change, which avoids setting the renderer colour every frame.
        if (playerOwnershipSprite.color != _color)
        {
            playerOwnershipSprite.color = _color;
        }
    }

    public void ResetEnemyIndexesHurtBy()
    {
        enemyIndexesHurtBy.Clear();
    }

    // --- VISUALS ---
    public void PlayBuildRaftEffect(RaftType _raftType, float _playerPosX, SpecialRaftBuildType _specialRaftBuildType = SpecialRaftBuildType.Blank)
    {
        SetupRaftContent(_raftType);
        buildBopAmount = buildBobDistance;

        // Spawn Visual
        PrefabPoolBehaviour _behav = PoolManager.Instance.GetRaftBuildEffectPool().Spawn(trans.position);
        Animator _ani = _behav.GetComponent<Animator>();
        // The effect is mirrored when the player's x is less than the raft's x.
        _behav.GetComponent<SpriteRenderer>().flipX = _playerPosX < trans.position.x;

        // The pooled effect is returned to its pool after 0.75 s.
        StartCoroutine(UnspawnBuildRaftEffect(_behav));

        if (_specialRaftBuildType == SpecialRaftBuildType.Net)
        {
            _ani.SetTrigger("Net");
        }
        else if (_specialRaftBuildType == SpecialRaftBuildType.DeluxeWood)
        {
            PoolManager.Instance.SpawnBuildPoofEffect(RaftBuildPoofType.Deluxe, trans.position, 3f);
            _ani.SetTrigger("Deluxe Build");
        }
        else if (_specialRaftBuildType == SpecialRaftBuildType.MysteryWood)
        {
            PoolManager.Instance.SpawnBuildPoofEffect(RaftBuildPoofType.Mystery, trans.position, 3f);
            _ani.SetTrigger("Mystery Build");
        }
        else if (raftContentObject.BuildPoofType == RaftBuildPoofType.Default)
        {
            PoolManager.Instance.SpawnBuildPoofEffect(RaftBuildPoofType.Default, trans.position, 3f);
            _ani.SetTrigger("Build");
        }
        else if (raftContentObject.BuildPoofType == RaftBuildPoofType.Ghost)
        {
            PoolManager.Instance.SpawnBuildPoofEffect(RaftBuildPoofType.Ghost, trans.position, 3f);
            _ani.SetTrigger("Build");
        }
        else if (raftContentObject.BuildPoofType == RaftBuildPoofType.Super)
        {
            PoolManager.Instance.SpawnBuildPoofEffect(RaftBuildPoofType.Super, trans.position, 3f);
            _ani.SetTrigger("Super Build");
        }

        // SFX
        Singleton<ContentManager>.Instance.PlayAudioRaftPlace(_raftType, trans);
    }

    private IEnumerator UnspawnBuildRaftEffect(PrefabPoolBehaviour _behav)
    {
        yield return CoolFunctions.GetWait(0.75f);

        _behav.Unspawn();
    }

    /// <summary>
    /// Only Buddy rafts respond; RaftManager sets nearby Buddy rafts to Action.
    /// </summary>
    public void CallBetaHiFive()
    {
        if (GetRaftType() == RaftType.Buddy)
        {
            RaftManager.Instance.CmdSetNearbyBuddyRaftsHiFive(gridIndex, RaftPhase.Action);
        }
    }

    /// <summary>
    /// Puts a Computer raft into Ready; OnTriggerStay2D then moves it to Action when a harmful
    /// enemy touches it.
    /// </summary>
    public void CallRobotoShocked()
    {
        if (GetRaftType() == RaftType.Computer)
        {
            RaftManager.Instance.CmdSetRaftPhase(gridIndex, RaftPhase.Ready);
        }
    }

    /// <summary>
    /// An idle Computer raft asks RaftManager to charge its progress on every call and shows the
    /// resulting value through the animator.
    /// </summary>
    private void ExtraSpriteLogic()
    {
        // Roboto
        if (GetRaftType() == RaftType.Computer)
        {
            if (GetRaftPhase() == RaftPhase.Idle)
            {
                RaftManager.Instance.ChargeRaftSpecialProgress(gridIndex);
                raftAnimator.SetRaftProgress(RaftManager.Instance.GetRaftProgress(gridIndex));
            }
        }
    }

    private IEnumerator ChargeCooldown()
    {
        canBeCharged = false;
        yield return CoolFunctions.GetWait(0.5f);

        canBeCharged = true;
    }

    /// <summary>
    /// SetActive is called only when the state needs changing.
    /// </summary>
    private void MagnetRaftLogic()
    {
        if (GetRaftType() == RaftType.Magnet)
        {
            if (raftMagnet.gameObject.activeSelf == false)
            {
                raftMagnet.gameObject.SetActive(true);
            }
        }
        else
        {
            if (raftMagnet.gameObject.activeSelf)
            {
                raftMagnet.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// For Turret rafts this ensures the searcher is active and the content matches the type. It
    /// then eases the facing angle, updates the target and fires when ready. For any other type it
    /// deactivates the searcher and clears both shooting flags.
    /// </summary>
    private void TargetEnemyLogic()
    {
        if (GetRaftType() == RaftType.Turret)
        {
            if (enemySearcher.gameObject.activeSelf == false)
            {
                enemySearcher.gameObject.SetActive(true);
            }

            // Set content
            if (raftContentObject == null || raftContentObject.RaftType != GetRaftType())
            {
                // Reloads content when the type changed since it was last loaded, so the weapon
                // matches the current raft.
                SetupRaftContent(GetRaftType());
            }

            // The fraction is deltaTime times the speed; at 60 frames per second that is 0.5 of
            // the gap per frame while aiming and 0.25 when idle.
            SetFacingAngle(Mathf.LerpAngle(GetFacingAngle(), facingAngleGoTo, Time.deltaTime * ((shootAiming) ? RAFT_SHOOT_AIM_SPEED : RAFT_IDLE_AIM_SPEED)));
            SetFacingAngle(CoolFunctions.ClampAngle360(GetFacingAngle()));

            // A shoot radius of 1 is compared as a squared distance of 1; targets are held for at
            // least 0.25 s.
            FindClosestEnemy(1f, 0.25f);

            // Shooting the target
            ShootCooldown();
            // No aiming or firing during cutscenes; the angle keeps easing toward its last goal.
            if (closestEnemy != null && Singleton<CutsceneManager>.Instance.GetInCutscene() == false)
            {
                shootAiming = true;

                facingAngleGoTo = CoolFunctions.GetAngleBetweenTwoPoints(trans.position, closestEnemy.GetCenterTransform().position);
                facingAngleGoTo = CoolFunctions.ClampAngle360(facingAngleGoTo);

                // Fires once the content has a weapon, the 3 s cooldown is full and the facing
                // angle is within 20 degrees of the goal angle.
                if (raftContentObject != null && raftContentObject.RaftWeapon != null && shootCooldown >= shootCooldownMax && Mathf.Abs(GetFacingAngle() - facingAngleGoTo) < RAFT_AIM_MIN)
                {
                    ShootAction(raftContentObject.RaftWeapon);
                }
                else
                {
                    shooting = false;
                }
            }
            else
            {
                NotShooting();
            }
        }
        else
        {
            if (enemySearcher.gameObject.activeSelf)
            {
                enemySearcher.gameObject.SetActive(false);
            }

            NotShooting();
        }
    }

    /// <summary>
    /// Searches only when no target is held, the searcher has enemies and the hold time has passed.
    /// It picks the enemy at the smallest distance, skipping null and Lightning entries.
    /// </summary>
    protected virtual void FindClosestEnemy(float _shootRadius, float _targetCooldownMax)
    {
        TargetCooldown(_targetCooldownMax);

        // Get List
        if (closestEnemy == null && enemySearcher.GetEnemyCount() > 0 && targetCooldown >= _targetCooldownMax)
        {
            int _savedIndex = 0;
            float _savedShortest = Mathf.Infinity;
            for (int i = 0; i < enemySearcher.GetEnemyCount(); i++)
            {
                EnemyController _enemy = enemySearcher.GetEnemyList()[i];

                if (_enemy != null && _enemy.GetEnemyType() != EnemyType.Lightning)
                {
                    float _distance = CoolFunctions.SmartDistance(trans.position, _enemy.GetCenterTransform().position);
                    if (_savedShortest > _distance)
                    {
                        _savedShortest = _distance;
                        _savedIndex = i;
                    }
                }
            }

            SetTargetEnemy(enemySearcher.GetEnemyList()[_savedIndex]);
        }
        // Check Distance
        else
        {
            if (closestEnemy != null)
            {
                // Because && binds tighter than ||, an inactive target is dropped at once, while
                // an active one is dropped only after the hold time and when it is beyond the
                // squared radius.
                if (!closestEnemy.isActiveAndEnabled || targetCooldown >= _targetCooldownMax && CoolFunctions.SmartDistance(trans.position, closestEnemy.GetCenterTransform().position) > Mathf.Pow(_shootRadius, 2))
                {
                    // Removing the target from the searcher keeps it out of the next search.
                    enemySearcher.RemoveEnemy(closestEnemy);
                    SetTargetEnemy(null);
                }
            }
        }
    }

    /// <summary>
    /// Accumulates only while below the maximum, so the timer can overshoot by at most one frame.
    /// </summary>
    protected void TargetCooldown(float _targetMax)
    {
        if (targetCooldown < _targetMax)
        {
            targetCooldown += Time.deltaTime;
        }
    }

    /// <summary>
    /// Runs only on the server and while RaftManager allows turret rafts to fire. The cooldown is
    /// reset first. Each bullet gets its own random angle and speed spread; for example, with
    /// BulletOffshoot 10 every angle lies within 10 degrees of the facing. All bullets go to
    /// RaftManager in one package with base damage 1, charge 0 and no critical hit.
    /// </summary>
    protected void ShootAction(WeaponContentObject _weapon)
    {
        if (Singleton<MainManager>.Instance.GetIsServer() && RaftManager.Instance.GetTurretRaftsCanShoot())
        {
            shooting = true;
            shootCooldown = 0;

            float _newAngle = GetFacingAngle();

            int _bulletAmount = _weapon.BulletAmount;
            BulletPackage _bp = new BulletPackage();
            _bp.BulletValues = new BulletValues[_bulletAmount];

            for (int i = 0; i < _bulletAmount; i++)
            {
                bool _isCritical = false;

                // Bullet Values
                float _randomOffshoot = _weapon.BulletOffshoot;
                float _newBulletAngle = _newAngle + Random.Range(-_randomOffshoot, _randomOffshoot);
                float _newBulletSpeed = _weapon.BulletSpeed + Random.Range(-_weapon.BulletOffspeed, _weapon.BulletOffspeed);

                BulletValues _bv = CreateBulletValues(extraSRTrans.position, 1, _newBulletSpeed, _newBulletAngle, 0, _isCritical);

                _bp.BulletValues[i] = _bv;
            }

            RaftManager.Instance.ServerBulletShoot(_bp, gridIndex, GetRaftType());
        }
    }

    protected void ShootCooldown()
    {
        if (shootCooldown < shootCooldownMax)
        {
            shootCooldown += Time.deltaTime;
        }
    }

    private void NotShooting()
    {
        shooting = false;
        shootAiming = false;
    }

    /// <summary>
    /// bulletCount is incremented before use, so the first bullet gets count 1. Its attack index is
    /// derived from the owning player index and that count.
    /// </summary>
    protected BulletValues CreateBulletValues(Vector2 _spawnPos, float _baseDamage, float _speed, float _angle, float _charge, bool _critical)
    {
        BulletValues _bv = new BulletValues();

        bulletCount++;

        _bv.SpawnPos = _spawnPos;
        _bv.PlayerIndex = GetPlayerIndex();
        _bv.AttackIndex = CoolFunctions.GetBulletIndex(GetPlayerIndex(), bulletCount);
        _bv.BaseDamage = _baseDamage;
        _bv.Speed = _speed;
        _bv.Angle = _angle;
        _bv.Critical = _critical;
        _bv.StatusEffect = StatusEffectState.Normal;
        _bv.Charge = _charge;

        return _bv;
    }

    /// <summary>
    /// Built tiles take the tint for owner index 0 to 3, and any other index, such as -1, takes the
    /// neutral tint. Blank tiles are cleared.
    /// </summary>
    private void DebugShowRaftOwnership()
    {
        if (GetRaftType() != RaftType.Null)
        {
            // Normal Players
            switch (GetPlayerIndex())
            {
                case 0:
                    playerOwnershipSprite.color = debugColorPlayer1;
                    break;
                case 1:
                    playerOwnershipSprite.color = debugColorPlayer2;
                    break;
                case 2:
                    playerOwnershipSprite.color = debugColorPlayer3;
                    break;
                case 3:
                    playerOwnershipSprite.color = debugColorPlayer4;
                    break;
                default:
                    playerOwnershipSprite.color = debugColorPlayerNone;
                    break;
            }
        }
        else
        {
            playerOwnershipSprite.color = clearColor;
        }
    }
}

// Raft Values
[System.Serializable]
public struct RaftValues
{
    public RaftType Type;
    public RaftPhase Phase;
    public int PlayerIndex;
    public int Health;
    public float Progress;

    /// <summary>
    /// A fresh raft starts Idle with no owner (-1), 1 health and no progress.
    /// </summary>
    public RaftValues(RaftType _raftType)
    {
        Type = _raftType;
        Phase = RaftPhase.Idle;
        PlayerIndex = -1;
        Health = 1;
        Progress = 0;
    }
}
