/*
 * Networked trinket pickup. Once activated, it checks every frame for players inside its circle
 * collider and scales a reveal bubble up or down, and in FixedUpdate it drifts with the wind.
 * Whether any player is near is held in a SyncVar that only the server writes, while whether the
 * local player is near is worked out on each instance. It counts as available only after it has
 * landed. It reacts only to raft magnets, and applies magnet force only in water.
 */
using UnityEngine;
using DG.Tweening;
using Mirror;

public class TrinketDropController : PickupDropController
{
    [Header("Trinket Drop Values")]
    [SerializeField] protected RarityType rarity = RarityType.Null;
    [SerializeField] protected LayerMask playerLayer = new LayerMask();

    [Header("Trinket Drop References")]
    [SerializeField] protected OffscreenIndicatorController offscreenIndicator = null;
    [SerializeField] protected Transform revealBubbleParent = null;
    [SerializeField] protected ParticleSystem shineParticleSystem = null;
    protected Transform shineParticleTrans = null;

    [Header("Tweening")]
    [SerializeField] protected DG.Tweening.Ease growEase = DG.Tweening.Ease.Unset;
    [SerializeField] protected DG.Tweening.Ease shrinkEase = DG.Tweening.Ease.Unset;

    [Header("Reveal Variables")]
    [SerializeField] protected float revealBubbleMaxScale = 4.0f;
    [SerializeField] protected float growTime = 0.25f;
    [SerializeField] protected float shrinkTime = 0.25f;
    /// <summary>
    /// The server writes this through CmdSetAnyPlayerReveal in ToggleRevealBubble, and the SyncVar
    /// carries the value to clients.
    /// </summary>
    [SyncVar][SerializeField] protected bool anyPlayerReveal = false;
    [SerializeField] protected bool localPlayerReveal = false;
    [SerializeField] protected bool grow = false;

    protected bool landSuccess = false;

    protected override void Awake()
    {
        base.Awake();

        shineParticleTrans = shineParticleSystem.transform;
    }

    public override void Activate()
    {
        base.Activate();

        // All reveal and landing state is reset, so a reused drop starts hidden, with the bubble
        // at zero scale.
        localPlayerReveal = false;
        anyPlayerReveal = false;
        grow = false;
        landSuccess = false;

        revealBubbleParent.localScale = Vector3.zero;

        offscreenIndicator.Activate(OffscreenIndicatorType.Bottle);

        // Update and FixedUpdate run the reveal and wind logic only once setup is true.
        setup = true;
    }

    /// <summary>
    /// Return if this trinket is available
    /// </summary>
    /// <returns></returns>
    public override bool GetAvailable()
    {
        return base.GetAvailable() && groundState == GroundState.Land;
    }

    protected override void Update()
    {
        base.Update();

        if (setup)
        {
            //Check for players around and reveal bubble
            ToggleRevealBubble();
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (setup)
        {
            //Move the trinket slightly in the wind
            MoveWithWind();
        }
    }

    /// <summary>
    /// Set any player reveal
    /// </summary>
    /// <param name="_on"></param>
    [Command(requiresAuthority = false)]
    public void CmdSetAnyPlayerReveal(bool _on)
    {
        anyPlayerReveal = _on;
    }

    /// <summary>
    /// Toggles reveal bubble when player gets close or far
    /// </summary>
    protected virtual void ToggleRevealBubble()
    {
        bool someonesReveal = false;
        bool localReveal = false;
        // Player-layer colliders are searched in a circle matching the drop's own circle collider,
        // at its offset and radius.
        Collider2D[] hitColl = Physics2D.OverlapCircleAll(trans.position + CoolFunctions.GetVector3FromVector2(cc.offset, 0.0f), cc.radius, playerLayer);
        if(hitColl.Length > 0)
        {
            // Each hit's player index is recorded, or -1 for a hit with no PlayerBase parent.
            int[] playerIndexArray = new int[hitColl.Length];
            for(int i = 0; i < playerIndexArray.Length; i++)
            {
                if(hitColl[i].GetComponentInParent<PlayerBase>() != null)
                {
                    playerIndexArray[i] = hitColl[i].GetComponentInParent<PlayerBase>().GetPlayerIndex();
                    someonesReveal = true;
                    // A hit that belongs to the local room player sets localReveal, which decides
                    // whether this instance hides or shows the bubble.
                    if(playerIndexArray[i] == GameManager.Instance.GetLocalRoomPlayerIndex())
                    {
                        localReveal = true;
                    }
                }
                else
                {
                    playerIndexArray[i] = -1;
                }
            }
        }
        localPlayerReveal = localReveal;

        // Only the server sends the command, and only when the value changes, so it is not sent
        // every frame.
        if(someonesReveal)
        {
            if(!anyPlayerReveal && isServer)
                CmdSetAnyPlayerReveal(true);
        }
        else
        {
            if(anyPlayerReveal && isServer)
                CmdSetAnyPlayerReveal(false);
        }

        RevealBubbleSizeLogic(someonesReveal);
    }

    /// <summary>
    /// logic to determine the size of the reveal bubble
    /// </summary>
    /// <param name="_someonesRevealing"></param>
    protected virtual void RevealBubbleSizeLogic(bool _someonesRevealing)
    {
        // There are three cases. If the local player is near, the bubble hides at once. If only
        // someone else is near, it grows once to revealBubbleMaxScale. If nobody is near, it
        // shrinks once. The grow flag stops each tween restarting every frame. For example, with
        // only player A near, A's instance hides the bubble while B's grows it, once the SyncVar
        // reads true.
        if(anyPlayerReveal && localPlayerReveal)
        {
            grow = false;
            revealBubbleParent.DOKill();
            revealBubbleParent.localScale = Vector3.zero;
        }
        else if(anyPlayerReveal && !localPlayerReveal && !grow && _someonesRevealing)
        {
            grow = true;
            revealBubbleParent.DOKill();
            revealBubbleParent.DOScale(revealBubbleMaxScale, growTime).SetEase(growEase);
        }
        else if(!anyPlayerReveal && !localPlayerReveal && grow)
        {
            grow = false;
            revealBubbleParent.DOKill();
            revealBubbleParent.DOScale(0.0f, shrinkTime).SetEase(shrinkEase);
        }
    }

    protected void OnTriggerStay2D(Collider2D _other)
    {
        GhostSlowStart(_other);

        // Only the server acts here, only while the trinket is not in the air, and only before
        // LandFromAir has set landSuccess.
        if(isServer && groundState != GroundState.Air && !landSuccess)
        {
            // Touching a raft whose type is not Null calls RpcAirDrop with the closest-raft style
            // from the current position.
            if(_other.CompareTag("Raft") && (_other.GetComponent<RaftController>() != null && _other.GetComponent<RaftController>().GetRaftType() != RaftType.Null))
            {
                RpcAirDrop(SpawnDropStyle.ClosestRaftUpOffset, trans.position, SpawnDropObjectStyle.Bump);
            }
        }
    }

    protected void OnTriggerExit2D(Collider2D _other)
    {
        GhostSlowEnd(_other);
    }

    /// <summary>
    /// Entering a Slow-tagged trigger that has an ISlow sets ghostSlow to its slow power, and
    /// GhostSlowEnd puts it back to 1 when the trinket leaves.
    /// </summary>
    protected void GhostSlowStart(Collider2D _other)
    {
        if(_other.CompareTag("Slow"))
        {
            ISlow iSlow = _other.GetComponent<ISlow>();
            if(iSlow != null)
            {
                ghostSlow = iSlow.GetSlowPower();
            }
        }
    }

    protected void GhostSlowEnd(Collider2D _other)
    {
        if(_other.CompareTag("Slow"))
        {
            ISlow iSlow = _other.GetComponent<ISlow>();
            if(iSlow != null)
            {
                ghostSlow = 1.0f;
            }
        }
    }

    protected override void LandFromAir()
    {
        base.LandFromAir();

        landSuccess = true;
    }

    /// <summary>
    /// Set magnet target
    /// </summary>
    /// <param name="_magnetType"></param>
    /// <param name="_targetTrans"></param>
    /// <param name="_on"></param>
    /// <param name="_magnetIndex"></param>
    /// <returns></returns>
    public override bool SetMagnetTarget(MagnetType _magnetType, Transform _targetTrans, bool _on, int _magnetIndex = -1)
    {
        // Only raft magnets reach the base; the && short-circuits, so any other type returns false
        // without calling the base.
        return (_magnetType == MagnetType.MagnetRaft) && base.SetMagnetTarget(_magnetType, _targetTrans, _on, _magnetIndex);
    }

    /// <summary>
    /// Magnet logic
    /// </summary>
    protected override void MagnetLogic()
    {
        // On the server, magnet force applies only in water; on land or in the air it is stopped.
        // Clients do nothing here.
        if(isServer)
        {
            if(GetGroundState() == GroundState.Water)
            {
                base.MagnetLogic();
            }
            else
            {
                StopMagnetForce();
            }
        }
    }
}
