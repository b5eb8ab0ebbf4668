/*
 * Supplies the narwhal's warning, idle and rise body frames, foam for rise and idle, a plain or
 * outlined warning sprite, and frame counts for each state. The rise body and foam arrays are both
 * sized for seven frames, so one frame index picks matching images.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Narwhal Enemy Sprite Content", menuName = "Enemy Sprites/Narwhal Sprite")]
public class NarwhalSpriteContentObject : ScriptableObject
{
    [Header("Narwhal Sprites")]
    [SerializeField] protected Sprite[] sprWarning = new Sprite[1];
    [SerializeField] protected Sprite[] sprWarningOutline = new Sprite[1];
    [SerializeField] protected Sprite[] sprIdle = new Sprite[1];
    [SerializeField] protected Sprite[] sprRise = new Sprite[7];
    [Header("Foam Sprites")]
    [SerializeField] protected Sprite[] sprIdleFoam = new Sprite[1];
    [SerializeField] protected Sprite[] sprRiseFoam = new Sprite[7];

    /// <summary>
    /// Out-of-range frames clamp to the last index, so Rise frame 9 yields index 6. Any state
    /// besides Warning and Rise uses idle.
    /// </summary>
    public Sprite GetSprite(NarwhalState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case NarwhalState.Warning:
                return sprWarning[Mathf.Min(sprWarning.Length - 1, _frame)];
            case NarwhalState.Rise:
                return sprRise[Mathf.Min(sprRise.Length - 1, _frame)];
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }

    /// <summary>
    /// Warning has no foam case, so it falls through to the idle foam frames.
    /// </summary>
    public Sprite GetFoamSprite(NarwhalState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case NarwhalState.Rise:
                return sprRiseFoam[Mathf.Min(sprRiseFoam.Length - 1, _frame)];
            default:
                return sprIdleFoam[Mathf.Min(sprIdleFoam.Length - 1, _frame)];
        }
    }

    public int GetSpriteLength(NarwhalState _aniState)
    {
        switch (_aniState)
        {
            case NarwhalState.Warning:
                return sprWarning.Length;
            case NarwhalState.Rise:
                return sprRise.Length;
            default:
                return sprIdle.Length;
        }
    }

    /// <summary>
    /// Always reads element 0, whatever the frame.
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
