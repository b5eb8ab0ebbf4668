/*
 * Supplies locker sprites for four animation states plus a backing sprite. Open and Close are
 * frame sequences, while Opened and Closed are single resting sprites.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "Locker Sprite Content", menuName = "Other Sprites/Locker Sprite")]
public class LockerSpriteContentObject : ScriptableObject
{
    [Header("Shark Sprites")]
    [SerializeField] protected Sprite[] sprOpen = new Sprite[4];
    [SerializeField] protected Sprite[] sprClose = new Sprite[3];
    [SerializeField] protected Sprite sprOpened;
    [SerializeField] protected Sprite sprClosed;
    [SerializeField] protected Sprite sprBacking;

    #region GETTERS
    public Sprite GetSprite(LockerAniState _aniState, int _frame)
    {
        // Open and Close clamp the frame to their last sprite. Opened ignores the frame, and every
        // other state falls back to the closed sprite.
        switch (_aniState)
        {
            case LockerAniState.Open:
                return sprOpen[Mathf.Min(sprOpen.Length - 1, _frame)];
            case LockerAniState.Close:
                return sprClose[Mathf.Min(sprClose.Length - 1, _frame)];
            case LockerAniState.Opened:
                return sprOpened;
            default:
                return sprClosed;
        }
    }
    public int GetSpriteLength(LockerAniState _aniState)
    {
        switch (_aniState)
        {
            case LockerAniState.Open:
                return sprOpen.Length;
            case LockerAniState.Close:
                return sprClose.Length;
            default:
                // Resting and unlisted states report one frame, so a frame loop over them runs
                // once.
                return 1;
        }
    }
    public Sprite GetBackingSprite()
    {
        return sprBacking;
    }
    #endregion
}
