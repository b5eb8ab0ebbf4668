/*
 * Holds one bullet's animation data: four sprite sequences, animation speed, looping and tiling
 * flags, impact color, muzzle flash materials, and links to variant assets of the same type.
 * GetSprite and GetSpriteLength switch on the same appearance states, so a caller can read a
 * state's length and step a frame index through it. Through the variant links, one asset can hand
 * back another for a status effect or for piercing.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "Bullet Sprite Content", menuName = "Other Sprites/Bullet Sprite")]
public class BulletSpriteContentObject : ScriptableObject
{
    #region VARIABLES
    [Header("Values")]
    [SerializeField] protected BulletImpactColor bulletImpactColorEffect;
    [SerializeField] protected float aniSpeed = 5;
    [SerializeField] protected bool aniLoop;
    [SerializeField] protected bool useTiledSprite;

    [Header("Bullet Sprites")]
    [SerializeField] protected Sprite[] sprIdle = new Sprite[1];
    [SerializeField] protected Sprite[] sprDecay = new Sprite[4];
    [SerializeField] protected Sprite[] sprFadeLand = new Sprite[1];
    [SerializeField] protected Sprite[] sprFadeWater = new Sprite[1];

    [Header("Materials")]
    [SerializeField] protected Material muzzleFlashInFrontMat;
    [SerializeField] protected Material muzzleFlashInBackMat;

    [Header("Bullet Modifications")]
    [SerializeField] protected BulletSpriteContentObject pierceBulletContent;
    [SerializeField] protected BulletSpriteContentObject fireBulletContent;
    [SerializeField] protected BulletSpriteContentObject iceBulletContent;
    [SerializeField] protected BulletSpriteContentObject electricBulletContent;

    #endregion

    #region GETTERS
    public Sprite GetSprite(BulletApperanceType _aniState, int _frame)
    {
        // Frames past the end clamp to the last sprite: with the default four decay sprites, frame
        // 6 reads Min(3, 6) = 3. A negative frame or an empty array still indexes out of range, so
        // each array needs at least one sprite and frames start at 0. Any unlisted state, Idle
        // included, falls through to the idle sequence.
        switch (_aniState)
        {
            case BulletApperanceType.Decay:
                return sprDecay[Mathf.Min(sprDecay.Length - 1, _frame)];
            case BulletApperanceType.FadeLand:
                return sprFadeLand[Mathf.Min(sprFadeLand.Length - 1, _frame)];
            case BulletApperanceType.FadeWater:
                return sprFadeWater[Mathf.Min(sprFadeWater.Length - 1, _frame)];
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }
    public int GetSpriteLength(BulletApperanceType _aniState)
    {
        switch (_aniState)
        {
            case BulletApperanceType.Decay:
                return sprDecay.Length;
            case BulletApperanceType.FadeLand:
                return sprFadeLand.Length;
            case BulletApperanceType.FadeWater:
                return sprFadeWater.Length;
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
    public bool GetUsedTiledSprite()
    {
        return useTiledSprite;
    }
    public BulletImpactColor GetBulletImpactColor()
    {
        return bulletImpactColorEffect;
    }
    public Material GetMuzzleFlashInFrontMat()
    {
        return muzzleFlashInFrontMat;
    }
    public Material GetMuzzleFlashInBackMat()
    {
        return muzzleFlashInBackMat;
    }
    public BulletSpriteContentObject GetStatusBullet(StatusEffectState _status)
    {
        // Burn, Freeze and Shock map to their variant fields, and every other status returns this
        // asset, so callers need no separate no-effect check.
        switch (_status)
        {
            case StatusEffectState.Burn:
                return fireBulletContent;
            case StatusEffectState.Freeze:
                return iceBulletContent;
            case StatusEffectState.Shock:
                return electricBulletContent;
            default:
                return this;
        }
    }
    public BulletSpriteContentObject GetPierceBullet()
    {
        return pierceBulletContent;
    }
    #endregion
}
