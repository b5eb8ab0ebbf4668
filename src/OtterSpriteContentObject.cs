/*
 * Returns the otter's body and foam sprites for each animation state, along with frame counts and
 * a plain or outlined warning sprite. Emerge, Submerge, RoarEnd and the default idle animate from
 * arrays, Roar and Death use single sprites, and Underwater and Warning give neither body nor
 * foam. The body and foam fields run in parallel, so a state and frame give matching images.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Otter Enemy Sprite Content", menuName = "Enemy Sprites/Otter Sprite")]
public class OtterSpriteContentObject : ScriptableObject
{
    [Header("Kraken Sprites")]
    [SerializeField] protected Sprite[] sprIdle = new Sprite[2];
    [SerializeField] protected Sprite sprRoar;
    [SerializeField] protected Sprite[] sprRoarEnd = new Sprite[4];
    [SerializeField] protected Sprite[] sprEmerge = new Sprite[8];
    [SerializeField] protected Sprite[] sprSubmerge = new Sprite[8];
    [SerializeField] protected Sprite sprDeath;
    [Header("Foam Sprites")]
    [SerializeField] protected Sprite[] sprIdleFoam = new Sprite[2];
    [SerializeField] protected Sprite sprRoarFoam;
    [SerializeField] protected Sprite[] sprRoarEndFoam = new Sprite[4];
    [SerializeField] protected Sprite[] sprEmergeFoam = new Sprite[8];
    [SerializeField] protected Sprite[] sprSubmergeFoam = new Sprite[8];
    [SerializeField] protected Sprite sprDeathFoam;
    [Header("Other Sprites")]
    [SerializeField] protected Sprite[] sprWarning = new Sprite[1];
    [SerializeField] protected Sprite[] sprWarningOutline = new Sprite[1];

    /// <summary>
    /// Array states clamp the frame to the last index, e.g. Emerge frame 12 gives Min(7, 12) = 7.
    /// Roar and Death ignore the frame.
    /// </summary>
    public Sprite GetSprite(OtterState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case OtterState.Emerge:
                return sprEmerge[Mathf.Min(sprEmerge.Length - 1, _frame)];
            case OtterState.Submerge:
                return sprSubmerge[Mathf.Min(sprSubmerge.Length - 1, _frame)];
            // Underwater and Warning return null here; the warning images are reached only through
            // GetWarningSprite.
            case OtterState.Underwater:
                return null;
            case OtterState.Warning:
                return null;
            case OtterState.Death:
                return sprDeath;
            case OtterState.Roar:
                return sprRoar;
            case OtterState.RoarEnd:
                return sprRoarEnd[Mathf.Min(sprRoarEnd.Length - 1, _frame)];
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }
    public Sprite GetFoamSprite(OtterState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case OtterState.Emerge:
                return sprEmergeFoam[Mathf.Min(sprEmergeFoam.Length - 1, _frame)];
            case OtterState.Submerge:
                return sprSubmergeFoam[Mathf.Min(sprSubmergeFoam.Length - 1, _frame)];
            // Foam follows the body: none while underwater or warning, and a single foam sprite
            // for Death and Roar.
            case OtterState.Underwater:
                return null;
            case OtterState.Warning:
                return null;
            case OtterState.Death:
                return sprDeathFoam;
            case OtterState.Roar:
                return sprRoarFoam;
            case OtterState.RoarEnd:
                return sprRoarEndFoam[Mathf.Min(sprRoarEndFoam.Length - 1, _frame)];
            default:
                return sprIdleFoam[Mathf.Min(sprIdleFoam.Length - 1, _frame)];
        }
    }
    /// <summary>
    /// Unlike the other methods, this one lists Idle explicitly and lets the default cover the
    /// single-sprite states.
    /// </summary>
    public int GetSpriteLength(OtterState _aniState)
    {
        switch (_aniState)
        {
            case OtterState.Emerge:
                return sprEmerge.Length;
            case OtterState.Submerge:
                return sprSubmerge.Length;
            case OtterState.Warning:
                return sprWarning.Length;
            case OtterState.RoarEnd:
                return sprRoarEnd.Length;
            case OtterState.Idle:
                return sprIdle.Length;
            // Underwater, Death, Roar and any unlisted state report one frame.
            default:
                return 1;
        }
    }
    /// <summary>
    /// Reads element 0 only; the outline flag chooses between the two one-entry arrays.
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
