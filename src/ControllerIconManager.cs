/*
 * Builds TextMeshPro sprite tags that show the key or button bound to an input action on the
 * current input device. GetBindingIconText picks the keyboard-and-mouse or Xbox icon set from
 * whether InputHandlerManager reports keyboard or mouse in the active menu. It takes the sprite
 * asset at that enum's index in the list and joins a device prefix with an action name to form the
 * sprite name. The two private lookups hold fixed name tables; an action with no entry for the
 * device yields only the prefix.
 */
using System.Collections.Generic;
using TMPro;

public class ControllerIconManager : Singleton<ControllerIconManager>
{
    /// <summary>
    /// Indexed by (int)ControllerIconType, so list order must match the enum: the PC asset at the
    /// KeyboardMouse value, the Xbox asset at the Xbox value.
    /// </summary>
    public List<TMP_SpriteAsset> controllerIconTMPSprites = new List<TMP_SpriteAsset>();

    /// <summary>
    /// Example: with keyboard or mouse active and Interact requested, the name is "Keyboard_" plus
    /// "E", so the result is a tag that names the PC asset and the sprite Keyboard_E.
    /// </summary>
    public string GetBindingIconText(InputActionType _inputActionType)
    {
        ControllerIconType _iconType = Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu() ? ControllerIconType.KeyboardMouse : ControllerIconType.Xbox;
        // Throws if the list has no entry at the enum's integer value; the tag refers to the
        // chosen asset only by its name.
        TMP_SpriteAsset _currentSpriteAsset = controllerIconTMPSprites[(int)_iconType];

        // Prefix and action name are joined with no separator, so each sprite in an asset must be
        // named prefix plus action, such as Gamepad_RightTrigger.
        string _name = GetControllerInputName(_iconType) + GetInputActionName(_iconType, _inputActionType);
        // Produces text of the form <sprite="asset" name="sprite">, which TextMeshPro replaces
        // with that sprite from that asset when the string is rendered.
        return "<sprite=\"" + _currentSpriteAsset.name + "\" name=\"" + _name + "\">";
    }

    /// <summary>
    /// Returns the sprite-name prefix for a device; a type that matches neither case gives an empty
    /// prefix.
    /// </summary>
    private string GetControllerInputName(ControllerIconType _controllerType)
    {
        string _returnString = "";
        switch(_controllerType)
        {
            case ControllerIconType.KeyboardMouse:
                _returnString = "Keyboard_";
                break;
            case ControllerIconType.Xbox:
                _returnString = "Gamepad_";
                break;
        }
        return _returnString;
    }

    /// <summary>
    /// Maps an action to its sprite name on the given device; any action with no case for that
    /// device returns an empty string. Some actions share a sprite: Build and Fire both use the
    /// left mouse button or the right trigger, and ActiveAbility and SuperBuild both use the right
    /// mouse button or the left trigger.
    /// </summary>
    private string GetInputActionName(ControllerIconType _controllerType, InputActionType _inputActionType)
    {
        string _returnString = "";
        switch (_controllerType)
        {
            case ControllerIconType.KeyboardMouse:
                switch(_inputActionType)
                {
                    case InputActionType.Interact:
                        // Appending to the empty starting string gives the same result as
                        // assigning.
                        _returnString += "E";
                        break;
                    case InputActionType.Ping:
                        _returnString = "MouseMiddleClick";
                        break;
                    case InputActionType.Emote:
                        _returnString = "T";
                        break;
                    case InputActionType.Back:
                        _returnString = "Backspace";
                        break;
                    case InputActionType.MoveDown:
                        _returnString = "S";
                        break;
                    case InputActionType.MoveUp:
                        _returnString = "W";
                        break;
                    case InputActionType.MoveLeft:
                        _returnString = "A";
                        break;
                    case InputActionType.MoveRight:
                        _returnString = "D";
                        break;
                    case InputActionType.Aim:
                        _returnString = "Mouse";
                        break;
                    case InputActionType.CommandSwap:
                        _returnString = "Space";
                        break;
                    case InputActionType.ActiveAbility:
                        _returnString = "MouseRightClick";
                        break;
                    case InputActionType.SuperBuild:
                        _returnString = "MouseRightClick";
                        break;
                    case InputActionType.Build:
                        _returnString = "MouseLeftClick";
                        break;
                    case InputActionType.Fire:
                        _returnString = "MouseLeftClick";
                        break;
                    case InputActionType.LookBeyond:
                        _returnString = "Shift";
                        break;
                    case InputActionType.ShowCharacterInfo:
                        _returnString = "F1";
                        break;
            }
                break;

            // Every type other than KeyboardMouse, Xbox included, falls through to these gamepad
            // names.
            default:
                switch (_inputActionType)
                {
                    case InputActionType.Interact:
                        _returnString += "FaceButtonSouth";
                        break;
                    case InputActionType.Ping:
                        _returnString = "FaceButtonNorth";
                        break;
                    case InputActionType.Emote:
                        _returnString = "FaceButtonWest";
                        break;
                    case InputActionType.Back:
                        _returnString = "FaceButtonEast";
                        break;
                    // Only the gamepad table has a single Move entry and lacks MoveUp, MoveDown,
                    // MoveLeft and MoveRight; the keyboard table is the reverse, so Move on
                    // keyboard yields just "Keyboard_".
                    case InputActionType.Move:
                        _returnString = "LeftJoystick";
                        break;
                    case InputActionType.Aim:
                        _returnString = "RightJoystick";
                        break;
                    case InputActionType.CommandSwap:
                        _returnString = "LeftBumper";
                        break;
                    case InputActionType.ActiveAbility:
                        _returnString = "LeftTrigger";
                        break;
                    case InputActionType.SuperBuild:
                        _returnString = "LeftTrigger";
                        break;
                    case InputActionType.Build:
                        _returnString = "RightTrigger";
                        break;
                    case InputActionType.Fire:
                        _returnString = "RightTrigger";
                        break;
                    case InputActionType.LookBeyond:
                        _returnString = "LeftJoystickPress";
                        break;
                    case InputActionType.ShowCharacterInfo:
                        _returnString = "Select";
                        break;
                }
                break;
        }
        return _returnString;

    }
}
