/*
 * Tells a SuperKrakenBossController whether a player is close enough to bite. OnTriggerStay2D
 * reports true every physics step that a player stays inside the trigger box, and OnTriggerExit2D
 * reports false. SetActive gates both callbacks. SetPhaseCollider resizes and moves the box for
 * each boss phase.
 */
using UnityEngine;
using DG.Tweening;

public class SuperKrakenBiteCheckerController : MonoBehaviour
{
    /// <summary>
    /// While false, both trigger callbacks return early, so the boss keeps the last reported value.
    /// </summary>
    [SerializeField]
    private bool active = true;
    [Header("Values")]
    [SerializeField]
    private SuperKrakenBossController krakenRef;
    [Header("Box Collider Size/Offsets")]
    [SerializeField]
    private Vector2 phase1Size = Vector2.zero;
    [SerializeField]
    private Vector2 phase1Offset = Vector2.zero;
    [SerializeField]
    private Vector2 phase2Size = Vector2.zero;
    [SerializeField]
    private Vector2 phase2Offset = Vector2.zero;
    [SerializeField]
    private Vector2 phase3Size = Vector2.zero;
    [SerializeField]
    private Vector2 phase3Offset = Vector2.zero;
    private BoxCollider2D bc;


    private void Awake()
    {
        bc = GetComponent<BoxCollider2D>();
    }

    private void OnTriggerStay2D(Collider2D _other)
    {
        if (!active)
            return;

        // Needs both the Player tag and a GamePlayer in the parents.
        if (_other.CompareTag("Player") && _other.GetComponentInParent<GamePlayer>() != null)
        {
            krakenRef.SetBiteInRange(true);
        }
    }

    private void OnTriggerExit2D(Collider2D _other)
    {
        if (!active)
            return;

        if (_other.CompareTag("Player") && _other.GetComponentInParent<GamePlayer>() != null)
        {
            // Any one player leaving sets false even if another stays inside. The next stay
            // callback sets it true again.
            krakenRef.SetBiteInRange(false);
        }
    }

    public void SetActive(bool _active)
    {
        active = _active;
    }
    /// <summary>
    /// Phases without a case leave the collider's size and offset unchanged.
    /// </summary>
    public void SetPhaseCollider(BossPhaseState _phaseState)
    {
        switch (_phaseState)
        {
            case BossPhaseState.Phase1:
                bc.size = phase1Size;
                bc.offset = phase1Offset;
                break;
            case BossPhaseState.Phase2:
                bc.size = phase2Size;
                bc.offset = phase2Offset;
                break;
            case BossPhaseState.Phase3:
                bc.size = phase3Size;
                bc.offset = phase3Offset;
                break;
        }
    }
}
