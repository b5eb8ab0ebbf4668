/*
 * While a collider tagged Player with a parent HubPlayer stays in this trigger, it tells that
 * HubPlayer that the tutorial dock blocks it.
 */
using UnityEngine;

public class TutorialDockBlockerController : MonoBehaviour {
    private void OnTriggerStay2D(Collider2D _other) {
        if (_other.CompareTag("Player") && _other.GetComponentInParent<HubPlayer>() != null) {
            _other.GetComponentInParent<HubPlayer>().TutorialDockBlocked();
        }
    }
}
