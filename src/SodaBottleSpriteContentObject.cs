/*
 * Selects the soda bottle's air or water frames by state and frame index. In the air there is no
 * foam, so GetFoamSprite returns null; in any other state the foam frames share the water frame
 * index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Soda Bottle Enemy Sprite Content", menuName = "Enemy Sprites/Soda Bottle Sprite")]
public class SodaBottleSpriteContentObject : ScriptableObject
{
    [Header("Soda Bottle Sprites")]
    [SerializeField] protected Sprite[] sprBottleAir = new Sprite[6];
    [SerializeField] protected Sprite[] sprBottleWater = new Sprite[6];
    [SerializeField] protected Sprite[] sprBottleFoam = new Sprite[6];

    /// <summary>
    /// Frames past the end clamp to the last index, so water frame 8 with six sprites gives index
    /// 5.
    /// </summary>
    public Sprite GetSprite(SodaBottleState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case SodaBottleState.Air:
                return sprBottleAir[Mathf.Min(sprBottleAir.Length - 1, _frame)];
            default:
                return sprBottleWater[Mathf.Min(sprBottleWater.Length - 1, _frame)];
        }
    }

    public Sprite GetFoamSprite(SodaBottleState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case SodaBottleState.Air:
                return null;
            default:
                return sprBottleFoam[Mathf.Min(sprBottleFoam.Length - 1, _frame)];
        }
    }

    /// <summary>
    /// The count for states other than Air uses the water array, which the foam array is indexed
    /// alongside.
    /// </summary>
    public int GetSpriteLength(SodaBottleState _aniState)
    {
        switch (_aniState)
        {
            case SodaBottleState.Air:
                return sprBottleAir.Length;
            default:
                return sprBottleWater.Length;
        }
    }
}
