/*
 * Runs a networked rescue barrel that floats on water, drifts with the wind, shows an NPC icon
 * when it first reaches land, and breaks to hand its NPC over. Clients get the NPC type from
 * RpcSetBarrelContent, which resets state, loads content and ends in SetupBarrel; Update does
 * nothing until that sets setup. GroundLogic picks Land or Water from the raft check, and
 * AniStateLogic turns that into the barrel animation state. Rescued air-drops the barrel to the
 * rescue spot, and its landing makes the server send RpcPoolDestroySelf, which plays the break
 * effects and, in a safe biome, passes the NPC type to the event ship.
 */
using Mirror;
using System.Collections;
using UnityEngine;

public class BarrelRescueController : HelperAllyController
{
    [Header("NPC")]
    [SyncVar][SerializeField] private NPCType npcType;
    [SerializeField] private NPCContentObject npcContent;
    [Header("Barrel")]
    [SerializeField] private BarrelRescueState barrelState;
    [SerializeField] private BarrelRescueContentObject barrelContent;
    [SerializeField] private BarrelRescueAnimatorController barrelAnimator;
    [SerializeField] private BubbleDialogueController bubbleDialogueController;
    [SerializeField] private SpriteRenderer helpBubble;
    [SerializeField] private FMODAudio audioBarrelBreak;
    /// <summary>
    /// Makes the landing talk run once per spawn; ResetValues clears it.
    /// </summary>
    private bool barrelTalkRequested;
    /// <summary>
    /// Gates player-touch reminders: false from reset until 5 seconds after the first landing talk,
    /// and false again while each reminder plays.
    /// </summary>
    private bool canBarrelRemind;

    private Vector3 windDirectionOnSpawn = Vector3.zero;

    protected override void Update()
    {
        if (setup)
        {
            base.Update();
            // Hides the speech bubble while airborne, for example during the rescue air drop.
            if (GetGroundState() == GroundState.Air
                && bubbleDialogueController.GetBubbleOn())
            {
                bubbleDialogueController.Disappear();
            }
            helpBubble.enabled = GetGroundState() == GroundState.Water;
        }
    }
    

    protected override void AniStateLogic()
    {
        if (groundState == GroundState.Water)
        {
            SetBarrelState(BarrelRescueState.Water);
        }
        else if (groundState == GroundState.Land)
        {
            SetBarrelState(BarrelRescueState.Idle);
            // Runs every frame on land, but BarrelRequestTalk's flag lets it act only once per
            // spawn.
            BarrelRequestTalk();
        }
        else
        {
            SetBarrelState(BarrelRescueState.Air);
        }

        if (barrelContent != null)
        {
            barrelAnimator.SetAniState(barrelState);
        }
    }

    protected override void GroundLogic()
    {
        // While airborne the ground state is left as it is, so the raft check cannot pull the
        // barrel out of Air mid-drop.
        if (groundState != GroundState.Air)
        {
            if (raftChecker.GetOnGround())
            {
                SetGroundState(GroundState.Land);
                BarrelSafeLogic(true);
            }
            else
            {
                SetGroundState(GroundState.Water);
                BarrelSafeLogic(false);
            }
        }
    }

    private void BarrelSafeLogic(bool _safe)
    {

    }

    protected override void MoveWithWind(float _speed)
    {
        if (groundState == GroundState.Water)
        {
            // Ignores _speed and uses the barrel's own swim speed scaled down, e.g. SwimSpeed 20
            // drifts at 2.
            base.MoveWithWind(barrelContent.SwimSpeed * 0.1f);
        }
        else
        {
            // Out of water the barrel is pinned in place unless it is already moving.
            if (!moving) rb.velocity = Vector2.zero;
        }
    }

    protected override void TriggerCollide(Collider2D _other)
    {
        // A reminder needs setup done, a living barrel, an open cooldown, a Player-tagged collider
        // with a PlayerBase parent, and UI display switched on.
        if (setup && livingState == LivingState.Normal
            && canBarrelRemind
            && _other.CompareTag("Player") && _other.GetComponentInParent<PlayerBase>() != null
            && OptionsManager.Instance.GetDisplayUI())
        {
            StartCoroutine(BarrelBiomeReminder(1));
        }
    }

    protected override void ResetValues()
    {
        base.ResetValues();
        // Rotates straight down by the wind angle about Z; a 90 degree wind turns (0,-1,0) into
        // (1,0,0).
        windDirectionOnSpawn = Quaternion.Euler(new Vector3(0, 0, GameManager.Instance.GetWindDirection())) * new Vector3(0, -1, 0);
        barrelTalkRequested = false;
        canBarrelRemind = false;
        SetBarrelState(BarrelRescueState.Water);
    }

    [ClientRpc]
    public void RpcSetBarrelContent(NPCType _npcType)
    {
        SetNPCType(_npcType);
        ResetValues();
        SetPlayerIndex(205);
        npcContent = ContentManager.Instance.GetNPC(_npcType);
        SetupBarrel();
    }

    private void SetupBarrel()
    {
        EntitySetup();
        barrelAnimator.SetBarrelContent(barrelContent);
        // Registers this as the current barrel; RpcPoolDestroySelf clears it again.
        PoolManager.Instance.SetCurrentBarrel(this);
        // The int cast drops any fraction of the content's health, e.g. 12.7 becomes 12.
        healthMax = (int)barrelContent.Health;
        health = healthMax;
        offscreenIndicator.Activate(OffscreenIndicatorType.Egg);
        setup = true;
    }

    [Command(requiresAuthority = false)]
    protected override void CmdDie()
    {
        livingState = LivingState.Dead;
        StartCoroutine(DieDestroySelf());
    }

    [ClientRpc]
    protected override void RpcPoolDestroySelf()
    {
        audioBarrelBreak.PlayOneShot();
        PoolManager.Instance.SpawnBarrelBreakEffect(trans.position, 3f);
        PoolManager.Instance.SetCurrentBarrel(null);
        PoolOffscreenPosition();

        // The NPC is handed to the event ship only in a safe biome; elsewhere the barrel just
        // breaks.
        if (GameManager.Instance.IsSafeBiome())
        {
            GameManager.Instance.GetEventShipController().SetupRescueNPC(npcType);
        }

        base.RpcPoolDestroySelf();
    }

    #region GETTER SETTER
    public NPCType GetNPCType() { return npcType; }
    public override void SetGroundState(GroundState _groundState)
    {
        // Emerge and submerge sounds play only on a real change, so the per-frame calls from
        // GroundLogic stay silent.
        if (_groundState != groundState)
        {
            if(_groundState == GroundState.Land)
            {
                barrelAnimator.PlayAudioEmerge();
            }
            else if(_groundState == GroundState.Water)
            {
                barrelAnimator.PlayAudioSubmerge();
            }
        }
        base.SetGroundState(_groundState);
    }
    private void SetBarrelState(BarrelRescueState _state) { barrelState = _state; }

    public void SetNPCType(NPCType _npcType)
    {
        npcType = _npcType;
    }
    #endregion

    [Server]
    public void Rescued()
    {
        // Server only; the drop lands at the ship's rescue spot, and that landing triggers
        // LandFromAir.
        RpcAirDrop(SpawnDropStyle.Point, GameManager.Instance.GetEventShipController().GetRescueSpot().position, SpawnDropObjectStyle.Entity);
    }

    protected override void LandFromAir()
    {
        base.LandFromAir();
        // Only the server sends the destroy RPC, so clients landing the same barrel do not break
        // it twice.
        if (isServer)
        {
            RpcPoolDestroySelf();
        }
    }

    private void BarrelRequestTalk()
    {
        if (!barrelTalkRequested)
        {
            barrelTalkRequested = true;
            // The icon shows for 5 seconds, and the coroutine opens reminders after the same
            // delay.
            bubbleDialogueController.BarrelShowNPCIcon(npcType, 5, true);
            StartCoroutine(BarrelTalkSound(5));
        }
    }

    private IEnumerator BarrelTalkSound(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        canBarrelRemind = true;
    }

    private IEnumerator BarrelBiomeReminder(float _time)
    {
        canBarrelRemind = false;
        bubbleDialogueController.BarrelShowNPCIcon(npcType, _time, false);
        // Waits 0.2 seconds past the icon's duration before another touch can show it again.
        yield return CoolFunctions.GetWait(_time + 0.2f);
        canBarrelRemind = true;
    }
}
