/*
 * Holds the pirate matey's run cycle and sword sprite. GetSprite clamps the frame to the last run
 * frame, so with four sprites frame 6 returns index 3, and GetSpriteLength gives the cycle's
 * length.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Pirate Matey Enemy Sprite Content", menuName = "Enemy Sprites/Pirate Matey Sprite")]
public class PirateMateySpriteContentObject : ScriptableObject
{
    [Header("Pirate Matey Sprites")]
    [SerializeField] protected Sprite[] sprRun = new Sprite[4];
    [Header("Pirate Sword Sprite")]
    [SerializeField] protected Sprite sprSword;

    public Sprite GetSprite(int _frame)
    {
        return sprRun[Mathf.Min(sprRun.Length - 1, _frame)];
    }

    public Sprite GetSwordSprite()
    {
        return sprSword;
    }

    public int GetSpriteLength()
    {
        return sprRun.Length;
    }
}
