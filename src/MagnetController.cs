/*
 * Sizes a trigger circle each frame and, while pickups stay inside it, decides whether each pickup
 * should be pulled toward parentTrans or released. A player magnet follows the owning player's
 * living state: a normal player attracts everything except souls, and a ghost attracts only souls.
 * Each player pull is gated by the player's CanPickup and a squared-distance check. A ghost-portal
 * magnet uses the same distance check but passes the portal's CanPickup result along to the
 * pickup. magnetIndex, derived from the player's index, tags every SetMagnetTarget and
 * RemoveSelfAsMagnetTarget call.
 */
using UnityEngine;
using static GameManager;

public class MagnetController : MonoBehaviour
{
    /// <summary>
    /// -1 means no index yet; TrySetup keeps retrying while a Player magnet still holds -1.
    /// </summary>
    [SerializeField]
    private int magnetIndex = -1;

    [Header("Values")]
    [SerializeField]
    private MagnetType magnetType = MagnetType.Player;

    [Header("References")]
    [SerializeField]
    private GamePlayer player = null;
    [SerializeField]
    private GhostSlowPortalController ghostPortal = null;
    [SerializeField]
    private Transform parentTrans = null;
    private CircleCollider2D cc = null;

    private const float BASE_PLAYER_RADIUS = 10f;
    /// <summary>
    /// Radius used in safe biomes, replacing the trinket-scaled value.
    /// </summary>
    private const float MAX_RADIUS = 40f;

    private int superMagnets = 0;

    private void Start()
    {
        TrySetup();
        cc = GetComponent<CircleCollider2D>();
    }

    public void TrySetup()
    {
        if (player != null)
        {
            if (magnetType == MagnetType.Player)
                magnetIndex = player.GetPlayerIndex();
            else if (magnetType == MagnetType.GhostPortal)
                magnetIndex = player.GetPlayerIndex() + 10;
        }

        // Retries through Invoke every 0.25 s until a player has been assigned; ghost-portal
        // magnets never retry.
        if (magnetType == MagnetType.Player && magnetIndex == -1)
            Invoke("TrySetup", 0.25f);
    }

    private void Update()
    {
        PlayerMagnetLogic();
    }

    private void PlayerMagnetLogic()
    {
        // With no player, the radius keeps whatever value it last had.
        if (player != null)
        {
            if (GameManager.Instance != null && GameManager.Instance.IsSafeBiome())
            {
                cc.radius = MAX_RADIUS;
            }
            else
            {
                // Outside safe biomes, the 10-unit base radius is scaled by a TrinketManager
                // factor computed from the SuperMagnet trinket count, with 0.15 passed as the
                // step.
                superMagnets = player.GetTrinketCount(TrinketType.SuperMagnet);
                cc.radius = BASE_PLAYER_RADIUS *
                    TrinketManager.EquationLinearUp(superMagnets, 0.15f, true);
            }
        }
    }

    private void OnTriggerStay2D(Collider2D _other)
    {
        PickupTriggerLogic(_other);
    }

    private void PickupTriggerLogic(Collider2D _other)
    {
        if (_other.gameObject.TryGetComponent(out IPickup pickup) && pickup.GetAvailable())
        {
            //player mag
            if (magnetType == MagnetType.Player && player != null)
            {
                if (player.GetLivingState() == LivingState.Normal)
                {
                    //alive player interactions
                    if (pickup.GetPickupDropType() != PickupDropType.Soul)
                        PlayerDecideToMagnet(pickup);
                }
                else if (player.GetLivingState() == LivingState.Ghost)
                {
                    //dead player
                    if (pickup.GetPickupDropType() == PickupDropType.Soul)
                        PlayerDecideToMagnet(pickup);
                }
            }
            //ghost mag
            else if (magnetType == MagnetType.GhostPortal)
            {
                // The left side is compared against a squared value: radius 10 and a pickup
                // multiplier of 0.5 give a limit of 25.
                if (CoolFunctions.SmartDistance(parentTrans.position,
                    pickup.GetTransform().position) <= Mathf.Pow(cc.radius * pickup.GetMagnetRadiusDistance(), 2))
                {
                    // Here the portal's CanPickup result is handed to the pickup as a flag instead
                    // of deciding whether to target it.
                    pickup.SetMagnetTarget(magnetType,
                        parentTrans, ghostPortal.CanPickup(pickup.GetPickupDropType()), magnetIndex);
                }
                else
                    pickup.RemoveSelfAsMagnetTarget(magnetType, magnetIndex);
            }
        }
    }

    /// <summary>
    /// Leaving the trigger releases the pickup whatever its availability or type.
    /// </summary>
    private void OnTriggerExit2D(Collider2D _other)
    {
        if (_other.gameObject.TryGetComponent(out IPickup pickup))
        {
            pickup.RemoveSelfAsMagnetTarget(magnetType, magnetIndex);
        }
    }

    public void SetPlayerRef(GamePlayer _gamePlayer)
    {
        player = _gamePlayer;
        TrySetup();
    }

    public void ToggleCollider(bool _on)
    {
        cc.enabled = _on;
    }

    private void PlayerDecideToMagnet(IPickup _pickup)
    {
        // Both conditions must pass, or any earlier pull from this magnet is removed.
        if (player.CanPickup(_pickup.GetPickupDropType()) &&
            CoolFunctions.SmartDistance(parentTrans.position,
            _pickup.GetTransform().position) <= Mathf.Pow(cc.radius * _pickup.GetMagnetRadiusDistance(), 2))
        {
            _pickup.SetMagnetTarget(magnetType, parentTrans, true, magnetIndex);
        }
        else
            _pickup.RemoveSelfAsMagnetTarget(magnetType, magnetIndex);
    }
}
