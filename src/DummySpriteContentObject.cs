/*
 * Supplies the dummy enemy's idle, hit and spawn frames by state and frame index, with a matching
 * frame count for each state.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Dummy Enemy Sprite Content", menuName = "Enemy Sprites/Dummy Sprite")]
public class DummySpriteContentObject : ScriptableObject
{
    [Header("Dummy Sprites")]
    [SerializeField] protected Sprite[] sprIdle = new Sprite[2];
    [SerializeField] protected Sprite[] sprHit = new Sprite[5];
    [SerializeField] protected Sprite[] sprSpawn = new Sprite[15];

    /// <summary>
    /// A frame beyond the end repeats the last frame, e.g. Spawn frame 20 gives Min(14, 20) = 14.
    /// Any state that is not Hit or Spawn uses the idle frames.
    /// </summary>
    public Sprite GetSprite(DummyEnemyState _aniState, int _frame)
    {
        switch (_aniState)
        {
            case DummyEnemyState.Hit:
                return sprHit[Mathf.Min(sprHit.Length - 1, _frame)];
            case DummyEnemyState.Spawn:
                return sprSpawn[Mathf.Min(sprSpawn.Length - 1, _frame)];
            default:
                return sprIdle[Mathf.Min(sprIdle.Length - 1, _frame)];
        }
    }

    /// <summary>
    /// The cases mirror GetSprite, so the count matches the array that GetSprite indexes.
    /// </summary>
    public int GetSpriteLength(DummyEnemyState _aniState)
    {
        switch (_aniState)
        {
            case DummyEnemyState.Hit:
                return sprHit.Length;
            case DummyEnemyState.Spawn:
                return sprSpawn.Length;
            default:
                return sprIdle.Length;
        }
    }
}
