/*
 * Editor-created asset holding a toucan's idle frames with and without a coconut. The coconut flag
 * picks the array in both the sprite and the length lookups.
 */
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(fileName = "Toucan Enemy Sprite Content", menuName = "Enemy Sprites/Toucan Sprite")]
public class ToucanSpriteContentObject : ScriptableObject
{
	[Header("Seagull Sprites")]
	[SerializeField]
	protected Sprite[] sprIdleWithCoconut = new Sprite[5];

	[SerializeField]
	protected Sprite[] sprIdleNoCoconut = new Sprite[5];

	public Sprite GetSprite(bool _hasCoconut, int _frame)
	{
		// With 5 frames per array, frame 7 clamps to index 4, the last pose.
		if (_hasCoconut)
			return sprIdleWithCoconut[Mathf.Min(sprIdleWithCoconut.Length-1, _frame)];
		else
			return sprIdleNoCoconut[Mathf.Min(sprIdleNoCoconut.Length-1, _frame)];
	}

	public int GetSpriteLength(bool _hasCoconut)
	{
		if (_hasCoconut)
			return sprIdleWithCoconut.Length;
		else
			return sprIdleNoCoconut.Length;
	}
}
