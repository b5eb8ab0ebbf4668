/*
 * Serves the seagull's idle, drill and glide frames by state and frame index, with a frame count
 * for each state that follows the same choice of array.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Seagull Enemy Sprite Content", menuName = "Enemy Sprites/Seagull Sprite")]
public class SeagullSpriteContentObject : ScriptableObject
{
    [Header("Seagull Sprites")]
    [SerializeField] protected Sprite[] sprIdle = new Sprite[5];
    [SerializeField] protected Sprite[] sprDrill = new Sprite[5];
    [SerializeField] protected Sprite[] sprGlide = new Sprite[1];

    /// <summary>
    /// Frames clamp to the last index, so Glide's one-frame array returns index 0 for any
    /// non-negative frame. Other states fall back to idle.
    /// </summary>
    public Sprite GetSprite(SeagullState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case SeagullState.Drill:
                return sprDrill[Mathf.Min(sprDrill.Length - 1, _frame)];
            case SeagullState.Glide:
                return sprGlide[Mathf.Min(sprGlide.Length - 1, _frame)];
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }
    public int GetSpriteLength(SeagullState _aniState)
    {
        switch (_aniState)
        {
            case SeagullState.Drill:
                return sprDrill.Length;
            case SeagullState.Glide:
                return sprGlide.Length;
            default:
                return sprIdle.Length;
        }
    }
}
