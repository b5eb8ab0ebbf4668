/*
 * Gives the cooler enemy's sprite for a state and frame, and the frame count for each state. Open,
 * Close and the default idle state animate from arrays, while OpenIdle and Death each use one
 * fixed sprite.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Cooler Enemy Sprite Content", menuName = "Enemy Sprites/Cooler Sprite")]
public class CoolerSpriteContentObject : ScriptableObject
{
    [SerializeField] protected Sprite[] sprIdle = new Sprite[5];
    [SerializeField] protected Sprite[] sprOpen = new Sprite[4];
    [SerializeField] protected Sprite[] sprClose = new Sprite[4];
    [Header("Kraken Sprites")]
    [SerializeField] protected Sprite sprIdleOpen;
    [SerializeField] protected Sprite sprDeath;

    /// <summary>
    /// Array states clamp the frame to the last index, so Open frame 6 gives index 3. OpenIdle and
    /// Death ignore the frame entirely.
    /// </summary>
    public Sprite GetSprite(CoolerState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case CoolerState.Open:
                return sprOpen[Mathf.Min(sprOpen.Length - 1, _frame)];
            case CoolerState.Close:
                return sprClose[Mathf.Min(sprClose.Length - 1, _frame)];
            case CoolerState.OpenIdle:
                return sprIdleOpen;
            case CoolerState.Death:
                return sprDeath;
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }
    public int GetSpriteLength(CoolerState _aniState)
    {
        switch (_aniState)
        {
            case CoolerState.Open:
                return sprOpen.Length;
            case CoolerState.Close:
                return sprClose.Length;
            // OpenIdle and Death report one frame to match their single sprite.
            case CoolerState.OpenIdle:
                return 1;
            case CoolerState.Death:
                return 1;
            default:
                return sprIdle.Length;
        }
    }
}
