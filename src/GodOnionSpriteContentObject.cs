/*
 * Provides the god onion's body and foam frames, its death sprite and a hat offset for each frame.
 * The idle body, foam and offset arrays are indexed by the same frame number, so the hat offset
 * follows the body frame as it animates. Death swaps to one fixed sprite and one fixed offset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "God Onion Enemy Sprite Content", menuName = "Enemy Sprites/God Onion Sprite")]
public class GodOnionSpriteContentObject : ScriptableObject
{
    [SerializeField] protected Sprite[] sprIdle = new Sprite[6];
    [SerializeField] protected Sprite[] sprFoam = new Sprite[6];
    [Header("God Onion Sprites")]
    [SerializeField] protected Sprite sprHat;
    [SerializeField] protected Sprite sprDeath;
    [Header("Hat Offset")]
    [SerializeField] private Vector2[] offsetIdle = new Vector2[6];
    [SerializeField] private Vector2 offsetDead = new Vector2(0,0);

    public Sprite GetSprite(GodOnionState _aniState, int _frame)
    {
        switch (_aniState)
        {
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
            case GodOnionState.Death:
                return sprDeath;
        }
    }

    /// <summary>
    /// Every state, Death included, reports the idle frame count.
    /// </summary>
    public int GetSpriteLength(GodOnionState _aniState)
    {
        switch (_aniState)
        {
            default:
                return sprIdle.Length;
        }
    }

    /// <summary>
    /// Ignores the state and always takes foam from the foam array, clamped to its last frame.
    /// </summary>
    public Sprite GetFoamSprite(GodOnionState _aniState, int _frame)
    {
        return sprFoam[Mathf.Min(sprFoam.Length - 1, _frame)];
    }

    public Vector2 GetHatOffset(GodOnionState _aniState, int _frame)
    {
        switch (_aniState)
        {
            default:
                return offsetIdle[Mathf.Min(offsetIdle.Length - 1, _frame)];
            case GodOnionState.Death:
                return offsetDead;
        }
    }

}
