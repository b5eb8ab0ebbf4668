/*
 * Gives the soda fish a single default sprite, and during SodaJump a burst animation with a
 * matching soda burst overlay. Other states have no overlay.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Soda Fish Enemy Sprite Content", menuName = "Enemy Sprites/Soda Fish Sprite")]
public class SodaFishSpriteContentObject : ScriptableObject
{
    [Header("Soda Fish Sprites")]
    [SerializeField] protected Sprite sprDefault;
    [SerializeField] protected Sprite[] sprFishBurst = new Sprite[3];
    [SerializeField] protected Sprite[] sprSodaBurst = new Sprite[3];

    /// <summary>
    /// SodaJump frames clamp to the last fish-burst index, e.g. frame 5 with three sprites gives
    /// index 2. Other states ignore the frame.
    /// </summary>
    public Sprite GetSprite(SodaFishState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case SodaFishState.SodaJump:
                return sprFishBurst[Mathf.Min(sprFishBurst.Length - 1, _frame)];
            default:
                return sprDefault;
        }
    }

    public Sprite GetSodaBurstSprite(SodaFishState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case SodaFishState.SodaJump:
                return sprSodaBurst[Mathf.Min(sprSodaBurst.Length - 1, _frame)];
            default:
                return null;
        }
    }

    /// <summary>
    /// States other than SodaJump report one frame to match the single default sprite.
    /// </summary>
    public int GetSpriteLength(SodaFishState _aniState)
    {
        switch (_aniState)
        {
            case SodaFishState.SodaJump:
                return sprFishBurst.Length;
            default:
                return 1;
        }
    }
}
