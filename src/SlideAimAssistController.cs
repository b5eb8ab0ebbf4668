/*
 * Picks an aim target from whatever stays inside this object's 2D trigger. While active, each stay
 * event replaces Target when there is none or the other collider is nearer, but only for a Raft of
 * the wanted RaftType or anything tagged Enemy. Leaving the trigger, turning the collider off, or
 * deactivating clears the target.
 */
using Mirror;
using UnityEngine;

public class SlideAimAssistController : MonoBehaviour
{
    public float AimSpeed = 2f;

    public Transform Target;

    [SerializeField] private RaftType searchForRaftState = RaftType.Buddy;
    [SerializeField] private bool active = false;

    private Collider2D cc;
    private Transform trans;

    private void Awake()
    {
        cc = GetComponent<Collider2D>();
        trans = transform;
    }

    private void OnTriggerStay2D(Collider2D _other)
    {
        if (active)
        {
            // Distance is compared before the tag check, so a nearer collider of another kind
            // changes nothing and the current target is kept.
            if (Target == null || CoolFunctions.SmartDistance(trans.position, Target.position) > CoolFunctions.SmartDistance(trans.position, _other.transform.position))
            {
                if (_other.CompareTag("Raft") && _other.gameObject.GetComponent<RaftController>() != null && _other.gameObject.GetComponent<RaftController>().GetRaftType() == searchForRaftState)
                {
                    Target = _other.transform;
                }
                else if (_other.CompareTag("Enemy"))
                {
                    Target = _other.transform;
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D _other)
    {
        if (Target == _other.transform)
        {
            Target = null;
        }
    }

    /// <summary>
    /// Turning on only enables the collider; SetActive(true) is still needed before targets are
    /// picked.
    /// </summary>
    public void ToggleCollider(bool _on)
    {
        if (_on)
        {
            cc.enabled = true;
        }
        else
        {
            active = false;
            cc.enabled = false;
            Target = null;
        }
    }

    public Transform GetTransform()
    {
        return trans;
    }

    public void SetActive(bool _on)
    {
        active = _on;
        if (!active)
        {
            Target = null;
        }
    }
}
