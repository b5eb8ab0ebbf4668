/*
 * Gives the shark's body and foam sprites for Chomp and for every other state, plus the frame
 * count. The body and foam arrays are sized in pairs, so one frame index drives both images.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Shark Enemy Sprite Content", menuName = "Enemy Sprites/Shark Sprite")]
public class SharkSpriteContentObject : ScriptableObject
{
    [Header("Shark Sprites")]
    [SerializeField] protected Sprite[] sprIdle = new Sprite[2];
    [SerializeField] protected Sprite[] sprChomp = new Sprite[7];
    [Header("Foam Sprites")]
    [SerializeField] protected Sprite[] sprIdleFoam = new Sprite[2];
    [SerializeField] protected Sprite[] sprChompFoam = new Sprite[7];

    /// <summary>
    /// Frames clamp to the last index, e.g. Chomp frame 10 gives Min(6, 10) = 6. Any state but
    /// Chomp uses idle.
    /// </summary>
    public Sprite GetSprite(SharkState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case SharkState.Chomp:
                return sprChomp[Mathf.Min(sprChomp.Length - 1, _frame)];
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }

    public Sprite GetFoamSprite(SharkState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case SharkState.Chomp:
                return sprChompFoam[Mathf.Min(sprChompFoam.Length - 1, _frame)];
            default:
                return sprIdleFoam[Mathf.Min(sprIdleFoam.Length - 1, _frame)];
        }
    }

    /// <summary>
    /// Counts come from the body arrays; if a foam array is shorter, GetFoamSprite clamps to that
    /// array's own last frame.
    /// </summary>
    public int GetSpriteLength(SharkState _aniState)
    {
        switch (_aniState)
        {
            case SharkState.Chomp:
                return sprChomp.Length;
            default:
                return sprIdle.Length;
        }
    }
}
