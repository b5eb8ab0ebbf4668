/// <summary>
/// Lists sixteen tutorial prompt kinds; Interact is 0, the default, and Null is 15.
/// </summary>
public enum TutorialPromptType
{
    Interact,
    OpenChest,
    Capstan,
    ShopItem,
    Movement,
    Aim,
    Shoot,
    Ability,
    Build,
    SuperBuild,
    Breath,
    CommandSwap,
    FloatingObjects,
    FloatingObjectsRepeat,
    GameEnd,
    Null
}
