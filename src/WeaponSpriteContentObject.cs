/*
 * Holds a weapon's animation sprites for seven states, plus speed and loop settings. The states
 * are idle, shoot, overheat, and idle and shoot variants for medium and high heat. GetSprite and
 * GetSpriteLength switch on the same states, so a caller reads a state's length and steps frames
 * through it.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "Weapon Sprite Content", menuName = "Other Sprites/Weapon Sprite")]
public class WeaponSpriteContentObject : ScriptableObject
{
    #region VARIABLES
    [Header("Values")]
    [SerializeField] protected float aniSpeed = 5;
    [SerializeField] protected bool aniLoop;

    [Header("Bullet Sprites")]
    [SerializeField] protected Sprite[] sprIdle = new Sprite[1];
    [SerializeField] protected Sprite[] sprShoot = new Sprite[4];
    [SerializeField] protected Sprite[] sprOverheat = new Sprite[1];
    [SerializeField] protected Sprite[] sprIdleMediumHeat = new Sprite[1];
    [SerializeField] protected Sprite[] sprShootMediumHeat = new Sprite[4];
    [SerializeField] protected Sprite[] sprIdleHighHeat = new Sprite[1];
    [SerializeField] protected Sprite[] sprShootHighHeat = new Sprite[4];
    #endregion

    #region GETTERS
    public Sprite GetSprite(WeaponAniState _aniState, int _frame)
    {
        // Each sequence clamps the frame to its last sprite: shoot frame 6 with the default four
        // sprites reads Min(3, 6) = 3. Arrays must hold at least one sprite, and frames must not
        // be negative. Unlisted states, Idle included, use the idle sequence.
        switch (_aniState)
        {
            case WeaponAniState.Shoot:
                return sprShoot[Mathf.Min(sprShoot.Length - 1, _frame)];
            case WeaponAniState.Overheat:
                return sprOverheat[Mathf.Min(sprOverheat.Length - 1, _frame)];
            case WeaponAniState.IdleMediumHeat:
                return sprIdleMediumHeat[Mathf.Min(sprIdleMediumHeat.Length - 1, _frame)];
            case WeaponAniState.ShootMediumHeat:
                return sprShootMediumHeat[Mathf.Min(sprShootMediumHeat.Length - 1, _frame)];
            case WeaponAniState.IdleHighHeat:
                return sprIdleHighHeat[Mathf.Min(sprIdleHighHeat.Length - 1, _frame)];
            case WeaponAniState.ShootHighHeat:
                return sprShootHighHeat[Mathf.Min(sprShootHighHeat.Length - 1, _frame)];
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }
    public int GetSpriteLength(WeaponAniState _aniState)
    {
        // Mirrors GetSprite's state mapping. Keep the two switches in step, or lengths and sprites
        // will come from different arrays.
        switch (_aniState)
        {
            case WeaponAniState.Shoot:
                return sprShoot.Length;
            case WeaponAniState.Overheat:
                return sprOverheat.Length;
            case WeaponAniState.IdleMediumHeat:
                return sprIdleMediumHeat.Length;
            case WeaponAniState.ShootMediumHeat:
                return sprShootMediumHeat.Length;
            case WeaponAniState.IdleHighHeat:
                return sprIdleHighHeat.Length;
            case WeaponAniState.ShootHighHeat:
                return sprShootHighHeat.Length;
            default:
                return sprIdle.Length;
        }
    }
    public float GetAniSpeed()
    {
        return aniSpeed;
    }
    public bool GetAniLoop()
    {
        return aniLoop;
    }
    #endregion
}
