using UnityEngine.UI;

/// <summary>
/// A menu button that its menu switches on and off through SetInteractable.
/// </summary>
public class BasicButtonController : Button
{
    public void SetInteractable(bool _on)
    {
        interactable = _on;
    }
}
