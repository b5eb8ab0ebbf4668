/*
 * Defines one sailor character as content: stats, movement timing, sprites per state, and
 * localized texts keyed by Index. GetSprite and GetSpriteLength switch on the same states, so a
 * caller can read a state's frame count and step through it.
 */
using I2.Loc;
using System;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Sailor Content", menuName = "Content/Sailor Content")]
public class SailorContentObject : ContentObject
{
    #region VARIABLES
    [Header("Properties")]
    public SailorType Character = SailorType.Dolphin;

    [Header("Stats")]
    public float Health = 3;
    public float GroundSpeed = 6;
    public float SwimSpeed = 2;

    [Header("Sailor Values")]
    public Vector2 MovementActionTime = new Vector2(0.33f, 2);

    [Header("Sprites")]
    [SerializeField] private Sprite[] sprIdle = new Sprite[8];
    [SerializeField] private Sprite[] sprRun = new Sprite[4];
    [SerializeField] private Sprite[] sprDrown = new Sprite[4];
    [SerializeField] private Sprite sprDead;
    [SerializeField] private Sprite sprStunned;

    [Header("FMOD Audio")]
    public FMODAudio AudioHurt;
    #endregion

    #region GETTERS
    public Sprite GetSprite(SailorState _aniState, int _frame)
    {
        // Run, Drowning and Idle clamp the frame, so drowning frame 5 of four sprites reads index
        // 3. Dead and Stunned ignore the frame, and unlisted states fall through to idle.
        switch (_aniState)
        {
            case SailorState.Run:
                return sprRun[Mathf.Min(sprRun.Length - 1, _frame)];
            case SailorState.Drowning:
                return sprDrown[Mathf.Min(sprDrown.Length - 1, _frame)];
            case SailorState.Dead:
                return sprDead;
            case SailorState.Stunned:
                return sprStunned;
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }
    public int GetSpriteLength(SailorState _aniState)
    {
        switch (_aniState)
        {
            case SailorState.Idle:
                return sprIdle.Length;
            case SailorState.Run:
                return sprRun.Length;
            case SailorState.Drowning:
                return sprDrown.Length;
            // Dead, Stunned and unlisted states count as a single frame.
            default:
                return 1;
        }
    }

    /// <summary>
    /// Uses the same term pattern as the other content types: content_ plus Index, followed by
    /// _name or _flavor_text.
    /// </summary>
    public string GetCharacterName() { return LocalizationManager.GetTranslation("content_" + Index + "_name"); }
    public string GetFlavorText() { return LocalizationManager.GetTranslation("content_" + Index + "_flavor_text"); }
    #endregion
}
