/*
 * Serves the big shark's body and foam frames for three animation states from arrays filled in the
 * inspector, plus each state's frame count. GetSpriteLength gives how many frames a state has, and
 * GetSprite and GetFoamSprite turn a state and frame index into a sprite. The body and foam arrays
 * run in parallel, so the same state and frame pick matching images.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Big Shark Enemy Sprite Content", menuName = "Enemy Sprites/Big Shark Sprite")]
public class BigSharkSpriteContentObject : ScriptableObject
{
    [Header("Shark Sprites")]
    [SerializeField] protected Sprite[] sprIdle = new Sprite[2];
    [SerializeField] protected Sprite[] sprChomp = new Sprite[7];
    [SerializeField] protected Sprite[] sprEmerge = new Sprite[2];
    [Header("Foam Sprites")]
    [SerializeField] protected Sprite[] sprIdleFoam = new Sprite[2];
    [SerializeField] protected Sprite[] sprChompFoam = new Sprite[7];
    [SerializeField] protected Sprite[] sprEmergeFoam = new Sprite[2];

    /// <summary>
    /// Only the upper end is clamped: a Chomp frame of 9 gives Min(6, 9) = 6, the last frame. A
    /// negative frame or an empty array still indexes out of range.
    /// </summary>
    public Sprite GetSprite(SharkState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case SharkState.Chomp:
                return sprChomp[Mathf.Min(sprChomp.Length - 1, _frame)];
            case SharkState.Emerge:
                return sprEmerge[Mathf.Min(sprEmerge.Length - 1, _frame)];
            // Any state other than Chomp or Emerge draws idle frames.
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
            case SharkState.Emerge:
                return sprEmergeFoam[Mathf.Min(sprEmergeFoam.Length - 1, _frame)];
            default:
                return sprIdleFoam[Mathf.Min(sprIdleFoam.Length - 1, _frame)];
        }
    }

    public int GetSpriteLength(SharkState _aniState)
    {
        switch (_aniState)
        {
            case SharkState.Chomp:
                return sprChomp.Length;
            case SharkState.Emerge:
                return sprEmerge.Length;
            default:
                return sprIdle.Length;
        }
    }
}
