/*
 * Marks a player as on or off the event ship on each physics step they stay in this trigger while
 * active; enterShip decides which.
 */
using UnityEngine;

public class EventShipEnterController : MonoBehaviour
{
    [SerializeField]
    private bool enterShip = true;

    [SerializeField]
    private bool active = true;

    private void OnTriggerStay2D(Collider2D _other)
    {
        if (active && _other.CompareTag("Player") && _other.GetComponentInParent<GamePlayer>() != null)
        {
            _other.GetComponentInParent<GamePlayer>().SetOnEventShip(enterShip);
        }
    }

    public void SetActive(bool _active)
    {
        active = _active;
    }
}
