/*
 * Picks the pirate captain's body and gun sprites from two flags: moving selects the run cycle
 * over the single idle sprite, and spinning selects the gun-spin cycle over the still gun. The
 * length methods report the matching array's length, or one for the single-sprite case.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Pirate Captain Enemy Sprite Content", menuName = "Enemy Sprites/Pirate Captain Sprite")]
public class PirateCaptainSpriteContentObject : ScriptableObject
{
    [SerializeField] protected Sprite[] sprRun = new Sprite[4];
    [Header("Pirate Captain Sprites")]
    [SerializeField] protected Sprite sprIdle;
    [SerializeField] protected Sprite[] sprGunSpin = new Sprite[4];
    [Header("Pirate Gun Sprites")]
    [SerializeField] protected Sprite sprGunIdle;

    /// <summary>
    /// Run frames past the end clamp to the last one; the idle sprite ignores the frame.
    /// </summary>
    public Sprite GetSprite(bool _moving, int _frame)
    {
        if (_moving)
        {
            return sprRun[Mathf.Min(sprRun.Length - 1, _frame)];
        }
        else
        {
            return sprIdle;
        }
    }

    public Sprite GetGunSprite(bool _spinning, int _frame)
    {
        if (_spinning)
        {
            return sprGunSpin[Mathf.Min(sprGunSpin.Length - 1, _frame)];
        }
        else
        {
            return sprGunIdle;
        }
    }

    public int GetSpriteLength(bool _moving)
    {
        if (_moving)
        {
            return sprRun.Length;
        }
        else
        {
            return 1;
        }
    }

    public int GetGunSpriteLength(bool _spinning)
    {
        if (_spinning)
        {
            return sprGunSpin.Length;
        }
        else
        {
            return 1;
        }
    }
}
