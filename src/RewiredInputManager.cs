/*
 * Singleton that hands out the Rewired InputManager and ControlMapper references assigned in the
 * Inspector, so other code reaches them through Instance.
 */
using Rewired.UI.ControlMapper;
using UnityEngine;

public class RewiredInputManager : Singleton<RewiredInputManager>
{
    [Header("References")]
    [SerializeField]
    private Rewired.InputManager inputManager;

    [SerializeField]
    private ControlMapper controlMapper;

    public Rewired.InputManager GetInputManager()
    {
        return inputManager;
    }

    public ControlMapper GetControlMapper()
    {
        return controlMapper;
    }
}
