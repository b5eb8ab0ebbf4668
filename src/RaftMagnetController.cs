/*
 * Draws pickups and helper allies toward the parent transform while they stay in a circle trigger,
 * registering this magnet under its type and an index built from the raft's grid index. On each
 * trigger-stay call, a target within its scaled radius gets this magnet as its target, one outside
 * loses it, and leaving the trigger also removes it. A successful grab while the raft is idle puts
 * the raft into its action phase and restarts the magnet raft's sound, throttled by a cooldown.
 */
using Steamworks;
using TMPro;
using UnityEngine;

public class RaftMagnetController : MonoBehaviour
{
    private const float MAGNET_RAFT_PROC_COOLDOWN = .5f;
    /// <summary>
    /// Added to the raft's grid index, so grid index 2 gives magnet index 32.
    /// </summary>
    private const int MAGNET_RADIUS_INDEX_OFFSET = 30;

    [Header("References")]
    [SerializeField] private RaftController raft = default;
    [SerializeField] private Transform parentTrans = default;
    private Transform trans = default;
    private CircleCollider2D cc = default;

    [Header("Values")]
    [SerializeField] private MagnetType magnetType = MagnetType.MagnetRaft;
    private int magnetIndex = 0;
    /// <summary>
    /// Set to the full cooldown on each proc and counted down only while positive.
    /// </summary>
    private float magnetRaftProcCooldown = 0;
    // Start is called before the first frame update
    void Start()
    {
        TrySetup();
        trans = transform;
        cc = GetComponent<CircleCollider2D>();
    }

    /// <summary>
    /// Leaves magnetIndex at 0 when no raft is set, and can be called again to recompute it.
    /// </summary>
    public void TrySetup()
    {
        if (raft != null)
        {
            magnetIndex = raft.GetGridIndex() + MAGNET_RADIUS_INDEX_OFFSET;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnTriggerStay2D(Collider2D _other)
    {
        bool pickupObtained = PickupTriggerLogic(_other);
        bool helperObtained = HelperTriggerLogic(_other);

        if (raft != null)
        {
            // The countdown runs only in the else branch, so it advances only on trigger-stay
            // calls that don't proc, once per staying collider.
            if ((pickupObtained || helperObtained) && magnetRaftProcCooldown <= 0 && raft.GetRaftPhase() == RaftPhase.Idle)
            {
                magnetRaftProcCooldown = MAGNET_RAFT_PROC_COOLDOWN;
                RaftManager.Instance.SetRaftPhase(raft.GetGridIndex(), RaftPhase.Action);
                RaftContentObject obj = ContentManager.Instance.GetRaftOfType(RaftType.Magnet);

                if (obj != null)
                {
                    obj.GetAudioProc().StopInstance();
                    obj.GetAudioProc().PlaySpacialInstance(trans, false);
                }
            }
            else if (magnetRaftProcCooldown > 0)
            {
                magnetRaftProcCooldown -= Time.deltaTime;
            }
        }
    }

    private bool PickupTriggerLogic(Collider2D _other)
    {
        bool obtained = false;

        if (_other.gameObject.TryGetComponent<IPickup>(out IPickup pickup) && pickup.GetAvailable())
        {
            // The distance is compared with the square of the scaled radius, so a radius of 2 and
            // a multiplier of 1.5 give a threshold of 9.
            if (CoolFunctions.SmartDistance(parentTrans.position, pickup.GetTransform().position) <= Mathf.Pow(cc.radius * pickup.GetMagnetRadiusDistance(), 2))
            {
                obtained = pickup.SetMagnetTarget(magnetType, parentTrans, true, magnetIndex);
            }
            else
            {
                pickup.RemoveSelfAsMagnetTarget(magnetType, magnetIndex);
            }
        }

        return obtained;
    }

    private bool HelperTriggerLogic(Collider2D _other)
    {
        bool obtained = false;

        if (_other.CompareTag("Helper"))
        {
            HelperAllyController helperAlly = _other.gameObject.GetComponentInParent<HelperAllyController>();

            if (helperAlly != null)
            {
                if (CoolFunctions.SmartDistance(parentTrans.position, helperAlly.GetTransform().position) <= Mathf.Pow(cc.radius * helperAlly.GetMagnetRadiusDistance(), 2))
                {
                    obtained = helperAlly.SetMagnetTarget(magnetType, parentTrans, true, magnetIndex);
                }
                else
                {
                    helperAlly.RemoveSelfAsMagnetTarget(magnetType, magnetIndex);
                }
            }
        }

        return obtained;
    }

    private void OnTriggerExit2D(Collider2D _other)
    {
        // A pickup is not also checked for the Helper tag here, unlike in OnTriggerStay2D.
        if (_other.gameObject.TryGetComponent<IPickup>(out IPickup pickup))
        {
            pickup.RemoveSelfAsMagnetTarget(magnetType, magnetIndex);
        }
        else if (_other.CompareTag("Helper"))
        {
            HelperAllyController helperAlly = _other.gameObject.GetComponentInParent<HelperAllyController>();

            if (helperAlly != null)
            {
                helperAlly.RemoveSelfAsMagnetTarget(magnetType, magnetIndex);
            }
        }
    }

    public void ToggleCollider(bool _on)
    {
        // cc is only assigned in Start, so this needs Start to have run first.
        cc.enabled = _on;
    }
}
