using UnityEngine;

/// <summary>
/// Reports whether anything is inside the trigger. Any single exit clears it, even while other
/// colliders remain, until the next stay event.
/// </summary>
public class ColliderEventTriggerController : MonoBehaviour
{
    [SerializeField]
    private bool active;

    // Entering Colliders Methods

    // Stay In Trigger
    protected void OnTriggerStay2D(Collider2D _other)
    {
        active = true;
    }

    // Exit Trigger
    protected void OnTriggerExit2D(Collider2D _other)
    {
        active = false;
    }

    // Getters

    public bool GetActive()
    {
        return active;
    }
}
