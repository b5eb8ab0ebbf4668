/*
 * Runs a networked sailor ally that spawns adrift, cries for help in water, and is rescued by a
 * harpoon or lost when it dies. A ClientRpc resets it, loads its content and then sets setup,
 * after which Update runs the base loop. GroundLogic picks land or water, AniStateLogic derives
 * the synced state, and MovementLogic walks it on land or pins it to its harpoon. On the server a
 * coroutine randomly toggles moving, and death or rescue pools it and reports to the rescue ship.
 */
using Torrolin.Works;
using Mirror;
using UnityEngine;

public class SailorController : HelperAllyController
{
    private const float SAILOR_DAMAGE_COOLDOWN = 3f;

    [HeaderAttribute("Sailor Values")]

    [SyncVar, SerializeField]
    private SailorState state = SailorState.Idle;
    [SerializeField]
    private BiomeType sailorBiomeHome = BiomeType.PalmWaves;
    [SerializeField]
    private SailorContentObject sailorContent = null;
    [SerializeField]
    private SailorAnimatorController sailorAnimator = null;
    [SerializeField]
    private BubbleDialogueController bubbleDialogueController = null;
    [SerializeField]
    private SpriteRenderer helpBubble = null;

    /// <summary>
    /// Set by the first run on land, so the biome bubble and talk sound play once per spawn.
    /// </summary>
    private bool sailorTalkRequested = false;
    private bool canSailorRemind = false;
    /// <summary>
    /// The harpoon holding the sailor; non-null means harpooned, and MovementLogic copies its
    /// position each step.
    /// </summary>
    private Transform rescueHarpoon = null;
    private RarityType sailorTrinketReward = RarityType.Common;

    private Vector3 windDirectionOnSpawn = Vector3.zero;

    private int biomesTraveled = 0;

    [HeaderAttribute("Audio")]

    [SerializeField]
    private FMODAudio audioWaterCry = null;
    [SerializeField]
    private FMODAudio audioBlip = null;

    protected override void Awake()
    {
        base.Awake();
        characterName = "Sailor";
    }
    protected override void Update()
    {
        // Base logic waits until SetupSailor has loaded content and set setup.
        if (setup)
            base.Update();
    }
    protected override void AniStateLogic()
    {
        // Priority: harpooned or stunned first, then drowning in water, then running or idle on
        // land; in the air the previous state is kept.
        if (GetSailorActive())
        {
            if (IsSailorHarpooned() || CheckIfStunned())
            {
                SetSailorState(SailorState.Stunned);
            }
            else if(groundState == GroundState.Water)
            {
               SetSailorState(SailorState.Drowning);
            }
            else if (groundState == GroundState.Land)
            {
                if (moving)
                {
                    SailorRequestTalk();
                    SetSailorState(SailorState.Run);
                }
                else
                {
                    SetSailorState(SailorState.Idle);
                }
            }
        }

        if (sailorContent != null)
            sailorAnimator.SetAniState(state);
        FaceRightUpdate(false);
    }
    protected override void GroundLogic()
    {
        // While airborne the ground state is left as is; landing hides the help bubble and stops
        // crying.
        if (groundState != GroundState.Air)
        {
            if (raftChecker.GetOnGround())
            {
                SetGroundState(GroundState.Land);
                SailorSafeLogic(true);
            }
            else
            {
                SetGroundState(GroundState.Water);
                // A harpooned sailor in water keeps whatever bubble and crying state it had.
                if (!IsSailorHarpooned())
                    SailorSafeLogic(false);
            }
        }
    }
    private void SailorSafeLogic(bool _safe)
    {
        if(_safe)
            SoundStopCrying();
        else
            SoundStartCrying();

        helpBubble.enabled = !_safe;
    }
    protected override void MoveWithWind(float _speed)
    {
        // Adrift unhooked, the sailor moves by a tenth of its own swim speed, and the _speed
        // argument is ignored.
        if (groundState == GroundState.Water && !IsSailorHarpooned())
        {
            base.MoveWithWind(sailorContent.SwimSpeed * 0.1f);
        }
        else if (!moving)
        {
            // On land or harpooned, a sailor that chose not to move is held still instead of
            // drifting.
            rb.velocity = Vector2.zero;
        }
    }
    //Setup
    [ClientRpc() ]
    public void RpcSetSailorContentWithIndex(SailorSpawnValues _sailorSetupValues)
    {
        // ResetValues runs first so a pooled sailor drops the previous spawn's harpoon, flags and
        // sounds before new content loads; the type variant below differs only in how the content
        // is looked up.
        ResetValues();

        SetPlayerIndex(_sailorSetupValues.PlayerIndex);

        sailorContent = Singleton<ContentManager>.Instance.GetSailor(_sailorSetupValues.SailorIndex);
        SetupSailor(_sailorSetupValues);
    }
    [ClientRpc()]
    public void RpcSetSailorContentWithType(SailorSpawnValues _sailorSetupValues)
    {
        ResetValues();

        SetPlayerIndex(_sailorSetupValues.PlayerIndex);

        sailorContent = Singleton<ContentManager>.Instance.GetSailor(_sailorSetupValues.SailorType);
        SetupSailor(_sailorSetupValues);
    }

    private void SetupSailor(SailorSpawnValues _sailorSpawnValues)
    {
        // setup is set last, so Update keeps base logic idle until health, the indicator and the
        // movement coroutine are in place.
        EntitySetup();

        sailorAnimator.SetSailorContent(sailorContent);

        sailorBiomeHome = _sailorSpawnValues.BiomeType;
        sailorTrinketReward = _sailorSpawnValues.Rarity;

        PoolManager.Instance.SetCurrentSailor(this);

        // Only the server records the home biome as the sailor choice; CmdDie resets it to Blank.
        if (isServer)
            GameManager.Instance.SetSailorChoice(sailorBiomeHome);

        healthMax = (int)sailorContent.Health;
        // healthMax is read right after it is assigned, so health starts full.
        health = healthMax;

        offscreenIndicator.Activate(OffscreenIndicatorType.Egg);

        StartCoroutine(ChooseMovementAction());

        setup = true;
    }
    protected override void ResetValues()
    {
        base.ResetValues();

        // Rotates the downward vector by the wind angle about z: a wind direction of 90 gives (1,
        // 0, 0) and 180 gives (0, 1, 0).
        windDirectionOnSpawn = Quaternion.Euler(new Vector3(0f, 0f, GameManager.Instance.GetWindDirection())) * new Vector3(0f, -1f, 0f); ;

        sailorTalkRequested = false;
        biomesTraveled = 0;
        rescueHarpoon = null;
        canSailorRemind = false;
        SoundStopCrying();
        SoundStopTalking();
        SetSailorState(SailorState.Drowning);
    }
    protected override void MovementLogic()
    {
        if (!Singleton<TimeManager>.Instance.GetPaused() && livingState == LivingState.Normal && !CheckIfStunned())
        {
            if (groundState == GroundState.Land && !IsSailorHarpooned())
            {
                if (moving)
                {
                    // GroundSpeed is divided by 100 into a step length; for example 250 gives a
                    // target of 2.5 units added to the position per call, before the slow
                    // multiplier.
                    currentSpeed = Mathf.Lerp(currentSpeed, sailorContent.GroundSpeed / 100f, MOVE_ACCEL);
                }
                else
                {
                    currentSpeed = Mathf.Lerp(currentSpeed, 0f, MOVE_DECEL);
                }
                moveDirection = CoolFunctions.ClampAngle360(moveDirection);

                float moveSpeed = currentSpeed * GetStatusSlowSpeed();

                // The probe looks 0.5 units ahead whatever the speed, and a step is taken only
                // when that point is raft land.
                float posCheckLength = 0.5f;
                float movePosCheckX = trans.position.x + CoolFunctions.LengthDirX(posCheckLength, moveDirection);
                float movePosCheckY = trans.position.y + CoolFunctions.LengthDirY(posCheckLength, moveDirection);

                float movePosGoX = trans.position.x + CoolFunctions.LengthDirX(moveSpeed, moveDirection);
                float movePosGoY = trans.position.y + CoolFunctions.LengthDirY(moveSpeed, moveDirection);

                movePosCheck = new Vector2(movePosCheckX, movePosCheckY);
                movePosGo = new Vector2(movePosGoX, movePosGoY);

                if (RaftCheckerController.CheckForRaftLand(groundLayer, movePosCheck))
                {
                    rb.MovePosition(movePosGo);
                }
                else
                {
                    // Blocked, the sailor turns instead of moving: integer Random.Range excludes
                    // its maximum, so ranTurn is 50 to 99 and the turn falls in [-ranTurn,
                    // ranTurn), e.g. 70 gives -70 to 69 degrees.
                    int ranTurn = Random.Range(50, 100);

                    moveDirection = moveDirection + Random.Range(-ranTurn, ranTurn);
                }
            }
            else if (IsSailorHarpooned())
            {
                // A harpooned sailor follows the harpoon by copying its position, whether on land
                // or in water.
                rb.position = rescueHarpoon.position;
            }
        }
    }
    private System.Collections.IEnumerator ChooseMovementAction()
    {
        if (isServer)
        {
            while (state != SailorState.Dead)
            {
                // Each decision waits a random time between MovementActionTime.x and .y; the loop
                // ends once the state is Dead.
                yield return CoolFunctions.GetWait(Random.Range(sailorContent.MovementActionTime.x, sailorContent.MovementActionTime.y));

                FindClosestPlayer();

                // Integer Random.Range(0, 3) yields 0, 1 or 2, so the sailor starts moving one
                // time in three, and never in a safe biome.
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
    }
    /// <summary>
    /// requiresAuthority is false, so any client may request the death; the server marks the sailor
    /// dead, clears the sailor choice and starts the destroy coroutine.
    /// </summary>
    [Command(requiresAuthority = false)] protected override void CmdDie()
    {
        SetSailorState(SailorState.Dead);
        livingState = LivingState.Dead;

        GameManager.Instance.SetSailorChoice(BiomeType.Blank);

        StartCoroutine(DieDestroySelf());
    }
    [ClientRpc] protected override void RpcPoolDestroySelf()
    {
        // Only the server reports to the rescue ship and pool manager; every peer then moves the
        // sailor offscreen before base pooling runs.
        if (isServer)
        {
            if (GameManager.Instance.GetSailorRescueShip().GetSailorToRescue() == this)
                GameManager.Instance.GetSailorRescueShip().SailorFailure();

            PoolManager.Instance.CheckToRemoveCurrentSailor(this);
        }

        PoolOffscreenPosition();

        base.RpcPoolDestroySelf();
    }
    protected override void TriggerCollide(Collider2D _other)
    {
        if (setup && livingState == LivingState.Normal)
        {
            if (isServer)
            {
                // Damage is settled only on the server: enemies and enemy bullets hit at full
                // multiplier, player attacks at half, and only outside a safe biome from weapons
                // flagged HurtPlayers.
                if (!invulnerable)
                {
                    if (_other.CompareTag("Enemy"))
                    {
                        EnemyController ec = CheckForEnemyController(_other);
                        if (ec != null)
                        {
                            EnemyHurt(ec, 1f, false);
                        }
                    }
                    else if (_other.CompareTag("EnemyBullet"))
                    {
                        EnemyBulletController ec = CheckForEnemyBulletController(_other);
                        if (ec != null)
                        {
                            EnemyBulletHurt(ec, 1f, false);
                        }
                    }
                    else if (_other.CompareTag("PlayerAttack"))
                    {
                        if (!GameManager.Instance.IsSafeBiome())
                        {
                            if (_other.gameObject.GetComponentInParent<PlayerAttackController>() != null)
                            {
                                PlayerAttackController pac = _other.gameObject.GetComponentInParent<PlayerAttackController>();
                                if (pac != null)
                                {
                                    if (pac.GetWeaponContent().HurtPlayers)
                                    {
                                        Damaged(EnemyType.Other, pac.GetWeaponContent().EnemyAttackName, 0.5f);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Player contact replays the biome reminder when allowed and UI is shown; this check
            // and harpoon contact run on every peer, not only the server.
            if (canSailorRemind && _other.CompareTag("Player"))
            {
                if (_other.GetComponentInParent<PlayerBase>() != null)
                {
                    if(Singleton<OptionsManager>.Instance.GetDisplayUI())
                    {
                        StartCoroutine(SailorBiomeReminder(1f));
                    }
                }
            }
            if (_other.CompareTag("Harpoon"))
            {
                SailorHarpooned(_other.transform);
            }
        }
    }
    
    public SailorState GetSailorState()
    {
        return state;
    }
    public bool GetSailorActive()
    {
        bool active = false;
        if (state != SailorState.Dead)
        {
            active = true;
        }
        return active;
    }

    protected override float GetDamageCooldownMax()
    {
        return SAILOR_DAMAGE_COOLDOWN;
    }
    
    public override void SetGroundState(GroundState _groundState)
    {
        // Emerge or submerge audio plays only when the ground state actually changes.
        if(_groundState != groundState)
        {
            if(_groundState == GroundState.Land)
            {
                sailorAnimator.PlayAudioEmerge();
            }
            else if(_groundState == GroundState.Water)
            {
                sailorAnimator.PlayAudioSubmerge();
            }
        }

        base.SetGroundState(_groundState);
    }
    private void SetSailorState(SailorState _state)
    {
        state = _state;
    }
    protected override void OnHealthChange(float _oldHealth, float _newHealth)
    {
        if (_newHealth < _oldHealth)
        {
            sailorContent.AudioHurt.PlaySpacialInstance(centerTransform, false);
            currentScaleSize = squishSize;
        }
        else if (health > healthMax)
        {
            health = healthMax;
        }
    }
    private void SailorRequestTalk()
    {
        if (!sailorTalkRequested)
        {
            sailorTalkRequested = true;

            bubbleDialogueController.SailorShowBiomeIcon(sailorBiomeHome, 5f, true);

            // The talk sound lasts as long as the 5 s bubble, and reminders become possible only
            // after it ends.
            StartCoroutine(SailorTalkSound(5f));
        }
    }
    private System.Collections.IEnumerator SailorTalkSound(float _time)
    {
        SoundStartTalking();
        yield return CoolFunctions.GetWait(_time);
        SoundStopTalking();
        canSailorRemind = true;
    }
    private System.Collections.IEnumerator SailorBiomeReminder(float _time)
    {
        canSailorRemind = false;
        bubbleDialogueController.SailorShowBiomeIcon(sailorBiomeHome, _time, false);
        // The extra 0.2 s spaces reminders out: a 1 s reminder blocks the next one for 1.2 s.
        yield return CoolFunctions.GetWait(_time + 0.2f);
        canSailorRemind = true;
    }

    private bool IsSailorHarpooned()
    {
        return rescueHarpoon != null;
    }

    [Server] public RarityType GetSailorTrinketReward()
    {
        return sailorTrinketReward;
    }
    [Server] public int GetSailorBiomesTraveled()
    {
        return biomesTraveled;
    }
    [Server] public void RescueSuccess()
    {
        RpcPoolDestroySelf();
    }
    [Server] public void NewBiomeTraveled()
    {
        biomesTraveled++;
    }

    private void SailorHarpooned(Transform _harpoon)
    {
        // The rescue ship hears of the secured sailor only on the first harpoon; later hits just
        // switch the harpoon followed, while stats and missions update on every hit.
        if(rescueHarpoon == null)
        {
            GameManager.Instance.GetSailorRescueShip().SailorSecured();
        }

        rescueHarpoon = _harpoon;

        StatRecordRescueSailor();
    }

    private void StatRecordRescueSailor()
    {
        GameStatsManager.Instance.TryUnlockSailorAchievement();

        Singleton<MissionManager>.Instance.CallMissionUpdate(MissionTaskType.SailorRescue, 1);
    }

    private void SoundStartCrying()
    {
        // When looping sounds are to stop, crying is stopped instead; otherwise it starts only if
        // not already playing, so repeated calls do not stack instances.
        if (Singleton<MainManager>.Instance.GetStopLoopingSounds())
        {
            SoundStopCrying();
        }
        else
        {
            if (!audioWaterCry.IsInstancePlaying())
            {
                audioWaterCry.PlaySpacialInstance(centerTransform, false);
            }
        }
    }
    private void SoundStartTalking()
    {
        if (Singleton<PauseManager>.Instance.Paused || GameManager.Instance.GetGameOver())
        {
            SoundStopTalking();
        }
        else
        {
            if (!audioBlip.IsInstancePlaying())
            {
                audioBlip.PlaySpacialInstance(centerTransform, false);
            }
        }
    }
    private void SoundStopCrying()
    {
        if (audioWaterCry.IsInstancePlaying())
        {
            audioWaterCry.StopInstance();
        }
    }
    private void SoundStopTalking()
    {
        if (audioBlip.IsInstancePlaying())
        {
            audioBlip.StopInstance();
        }
    }
}

public struct SailorSpawnValues
{
    public int SailorIndex;
    public SailorType SailorType;

    public int PlayerIndex;
    public RarityType Rarity;
    public BiomeType BiomeType;

    /// <summary>
    /// A struct constructor must assign every field, so this one sets SailorType to Frog and the
    /// other sets SailorIndex to -1; each Rpc reads only the field it needs.
    /// </summary>
    public SailorSpawnValues(int _sailorIndex, int _playerNumber, RarityType _rarity, BiomeType _biomeType)
    {
        SailorIndex = _sailorIndex;
        PlayerIndex = _playerNumber;
        Rarity = _rarity;
        BiomeType = _biomeType;
        SailorType = SailorType.Frog;
    }
    public SailorSpawnValues(SailorType _sailorType, int _playerNumber, RarityType _rarity, BiomeType _biomeType)
    {
        SailorType = _sailorType;
        PlayerIndex = _playerNumber;
        Rarity = _rarity;
        BiomeType = _biomeType;
        SailorIndex = -1;
    }
}
