/*
 * Maps a bluejay animation state and frame index to a sprite from inspector-set arrays, and
 * reports how many frames each state has so the frame index can stay in range.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "Bluejay Enemy Sprite Content", menuName = "Enemy Sprites/Bluejay Sprite")]
public class BluejaySpriteContentObject : ScriptableObject
{
    [Header("Bluejay Sprites")]
    [SerializeField] protected Sprite[] sprNoAmmo = new Sprite[5];
    [SerializeField] protected Sprite[] sprFullAmmo = new Sprite[5];
    [SerializeField] protected Sprite[] sprShoot = new Sprite[6];

    /// <summary>
    /// Frames past the end are clamped to the last one, so Shoot frame 8 returns index 5; frames
    /// below zero are not clamped.
    /// </summary>
    public Sprite GetSprite(BluejayState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case BluejayState.NoAmmo:
                return sprNoAmmo[Mathf.Min(sprNoAmmo.Length - 1, _frame)];
            case BluejayState.Shoot:
                return sprShoot[Mathf.Min(sprShoot.Length - 1, _frame)];
            // Every state except NoAmmo and Shoot draws the full-ammo frames.
            default:
                return sprFullAmmo[Mathf.Min(sprFullAmmo.Length - 1, _frame)];
        }
    }

    /// <summary>
    /// Mirrors the cases in GetSprite, so the reported count matches the array being indexed.
    /// </summary>
    public int GetSpriteLength(BluejayState _aniState)
    {
        switch (_aniState)
        {
            case BluejayState.NoAmmo:
                return sprNoAmmo.Length;
            case BluejayState.Shoot:
                return sprShoot.Length;
            default:
                return sprFullAmmo.Length;
        }
    }
}
