/*
 * Holds the geyser's animation frames, its warning sprites and its sound. GetSprite and
 * GetSpriteLength cover the Warning state and a default, GetWarningSprite picks the plain or
 * outlined warning image, and GetGeyserSound hands back the FMODAudio reference set in the
 * inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Geyser Enemy Sprite Content", menuName = "Enemy Sprites/Geyser Sprite")]
public class GeyserSpriteContentObject : ScriptableObject
{
    [Header("Geyser Sprites")]
    [SerializeField] protected Sprite[] sprWarning = new Sprite[1];
    [SerializeField] protected Sprite[] sprWarningOutline = new Sprite[1];
    [SerializeField] protected Sprite[] sprIdle = new Sprite[7];
    [Header("Geyser Sound")]
    [SerializeField] protected FMODAudio audioGeyser = null;

    /// <summary>
    /// Frames are clamped to the last index, so a seven-frame idle array at frame 10 shows index 6.
    /// </summary>
    public Sprite GetSprite(GeyserState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case GeyserState.Warning:
                return sprWarning[Mathf.Min(sprWarning.Length - 1, _frame)];
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }

    public int GetSpriteLength(GeyserState _aniState)
    {
        switch (_aniState)
        {
            case GeyserState.Warning:
                return sprWarning.Length;
            default:
                return sprIdle.Length;

        }
    }

    /// <summary>
    /// Reads element 0 only, so each warning array needs at least one entry.
    /// </summary>
    public Sprite GetWarningSprite(bool _outline)
    {
        if (_outline)
        {
            return sprWarningOutline[0];
        }

        return sprWarning[0];
    }

    public FMODAudio GetGeyserSound()
    {
        return audioGeyser;
    }
}
