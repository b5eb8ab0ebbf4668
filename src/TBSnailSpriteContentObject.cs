/*
 * Editor-created asset holding a TB snail enemy's run and swim sprites plus a foam sequence. Swim
 * selects the swim frames and every other state selects the run frames.
 */
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(fileName = "TB Snail Enemy Sprite Content", menuName = "Enemy Sprites/TB Snail Sprite")]
public class TBSnailSpriteContentObject : ScriptableObject
{
	[Header("Worm Sprites")]
	[SerializeField]
	protected Sprite[] sprRun = new Sprite[3];

	[SerializeField]
	protected Sprite[] sprSwim = new Sprite[3];

	[SerializeField]
	protected Sprite[] sprFoam = new Sprite[3];

	public Sprite GetSprite(TBSnailState _aniState, int _frame)
	{
		switch (_aniState)
		{
		case TBSnailState.Swim: return sprSwim[Mathf.Min(sprSwim.Length - 1,_frame)];
		}
		return sprRun[Mathf.Min(sprRun.Length - 1,_frame)];
	}

	/// <summary>
	/// Foam ignores state: with 3 foam sprites, frame 4 gives Min(2, 4) = 2, the last one.
	/// </summary>
	public Sprite GetFoamSprite(int _frame)
	{
		return sprFoam[Mathf.Min(sprFoam.Length - 1,_frame)];
	}

	public int GetSpriteLength(TBSnailState _aniState)
	{
		switch (_aniState)
		{
		case TBSnailState.Swim: return sprSwim.Length;
		}
		return sprRun.Length;
	}
}
