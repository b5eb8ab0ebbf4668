/*
 * Supplies sprites for a laser drawn as a top part and a bottom part that move through the same
 * states together. Both parts are read with the same state and frame. GetSpriteLength counts only
 * the top arrays, so the top sequence decides how many frames a state runs.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "Laser Sprite Content", menuName = "Other Sprites/Laser Sprite")]
public class TwoPartLaserSpriteContentObject : ScriptableObject
{
    [Header("Top Sprites")]
    [SerializeField] protected Sprite[] sprTopFlash = new Sprite[6];
    [SerializeField] protected Sprite[] sprTopStart = new Sprite[5];
    [SerializeField] protected Sprite[] sprTopIdle = new Sprite[15];
    [SerializeField] protected Sprite[] sprTopEnd = new Sprite[3];

    [Header("Bot Sprites")]
    [SerializeField] protected Sprite[] sprBotStart = new Sprite[5];
    [SerializeField] protected Sprite[] sprBotIdle = new Sprite[15];
    [SerializeField] protected Sprite[] sprBotEnd = new Sprite[3];

    #region GETTERS
    public Sprite GetTopSprite(TwoPartLaserState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case TwoPartLaserState.Flash:
                return sprTopFlash[Mathf.Min(sprTopFlash.Length - 1, _frame)];
            case TwoPartLaserState.Start:
                return sprTopStart[Mathf.Min(sprTopStart.Length - 1, _frame)];
            case TwoPartLaserState.End:
                return sprTopEnd[Mathf.Min(sprTopEnd.Length - 1, _frame)];
            default:
                return sprTopIdle[Mathf.Min(sprTopIdle.Length - 1, _frame)];
        }
    }
    public Sprite GetBotSprite(TwoPartLaserState _aniState, int _frame)
    {
        // The bottom part has no flash sequence and returns null for that state, so the caller has
        // to cope with a missing bottom sprite while the top flashes.
        switch (_aniState)
        {
            case TwoPartLaserState.Flash:
                return null;
            case TwoPartLaserState.Start:
                // If a bottom array is shorter than its top counterpart, the clamp repeats the
                // bottom's last sprite: a 3-frame top with a 2-frame bottom shows bottom index 1
                // on frame 2.
                return sprBotStart[Mathf.Min(sprBotStart.Length - 1, _frame)];
            case TwoPartLaserState.End:
                return sprBotEnd[Mathf.Min(sprBotEnd.Length - 1, _frame)];
            default:
                return sprBotIdle[Mathf.Min(sprBotIdle.Length - 1, _frame)];
        }
    }
    public int GetSpriteLength(TwoPartLaserState _aniState)
    {
        switch (_aniState)
        {
            case TwoPartLaserState.Flash:
                return sprTopFlash.Length;
            case TwoPartLaserState.Start:
                return sprTopStart.Length;
            case TwoPartLaserState.End:
                return sprTopEnd.Length;
            default:
                return sprTopIdle.Length;
        }
    }
    #endregion
}
