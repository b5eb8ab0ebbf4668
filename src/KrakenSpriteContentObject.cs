/*
 * Maps the kraken's animation states to body frames, foam frames and frame counts, and also
 * supplies a plain or outlined warning sprite. Body and foam arrays run in parallel for each
 * state, so the same state and frame pick matching images. Underwater shows neither body nor foam,
 * and Warning shows the warning image with no foam.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Kraken Enemy Sprite Content", menuName = "Enemy Sprites/Kraken Sprite")]
public class KrakenSpriteContentObject : ScriptableObject
{
    [Header("Kraken Sprites")]
    [SerializeField] protected Sprite[] sprIdle = new Sprite[2];
    [SerializeField] protected Sprite[] sprShoot = new Sprite[5];
    [SerializeField] protected Sprite[] sprEmerge = new Sprite[5];
    [SerializeField] protected Sprite[] sprSubmerge = new Sprite[5];
    [Header("Foam Sprites")]
    [SerializeField] protected Sprite[] sprIdleFoam = new Sprite[2];
    [SerializeField] protected Sprite[] sprShootFoam = new Sprite[5];
    [SerializeField] protected Sprite[] sprEmergeFoam = new Sprite[5];
    [SerializeField] protected Sprite[] sprSubmergeFoam = new Sprite[5];
    [Header("Other Sprites")]
    [SerializeField] protected Sprite[] sprWarning = new Sprite[1];
    [SerializeField] protected Sprite[] sprWarningOutline = new Sprite[1];

    /// <summary>
    /// Frame indices past the end clamp to the last frame, e.g. Emerge frame 7 gives Min(4, 7) = 4.
    /// Negative frames are not clamped.
    /// </summary>
    public Sprite GetSprite(KrakenState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case KrakenState.Emerge:
                return sprEmerge[Mathf.Min(sprEmerge.Length - 1, _frame)];
            case KrakenState.Submerge:
                return sprSubmerge[Mathf.Min(sprSubmerge.Length - 1, _frame)];
            // Underwater returns null, so no body sprite is given while submerged.
            case KrakenState.Underwater:
                return null;
            case KrakenState.Warning:
                return sprWarning[Mathf.Min(sprWarning.Length - 1, _frame)];
            case KrakenState.Shoot:
                return sprShoot[Mathf.Min(sprShoot.Length - 1, _frame)];
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }
    public Sprite GetFoamSprite(KrakenState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case KrakenState.Emerge:
                return sprEmergeFoam[Mathf.Min(sprEmergeFoam.Length - 1, _frame)];
            case KrakenState.Submerge:
                return sprSubmergeFoam[Mathf.Min(sprSubmergeFoam.Length - 1, _frame)];
            // No foam is given while underwater or during the warning.
            case KrakenState.Underwater:
                return null;
            case KrakenState.Warning:
                return null;
            case KrakenState.Shoot:
                return sprShootFoam[Mathf.Min(sprShootFoam.Length - 1, _frame)];
            default:
                return sprIdleFoam[Mathf.Min(sprIdleFoam.Length - 1, _frame)];
        }
    }
    public int GetSpriteLength(KrakenState _aniState)
    {
        switch (_aniState)
        {
            case KrakenState.Emerge:
                return sprEmerge.Length;
            case KrakenState.Submerge:
                return sprSubmerge.Length;
            // Underwater has no array behind it, so it reports a fixed count of one.
            case KrakenState.Underwater:
                return 1;
            case KrakenState.Warning:
                // Warning counts frames from the plain warning array, the same array GetSprite
                // indexes for this state.
                return sprWarning.Length;
            case KrakenState.Shoot:
                return sprShoot.Length;
            default:
                return sprIdle.Length;
        }
    }
    /// <summary>
    /// Uses element 0 only, whatever the frame; the outlined variant comes from its own array.
    /// </summary>
    public Sprite GetWarningSprite(bool _outline)
    {
        if (_outline)
        {
            return sprWarningOutline[0];
        }

        return sprWarning[0];
    }
}
