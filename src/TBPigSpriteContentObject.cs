/*
 * Editor-created asset holding a TB pig enemy's idle, charge and attack sprites, plus one foam
 * sequence that plays whatever the state.
 */
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(fileName = "TB Pig Enemy Sprite Content", menuName = "Enemy Sprites/TB Pig Sprite")]
public class TBPigSpriteContentObject : ScriptableObject
{
	[Header("Worm Sprites")]
	[SerializeField]
	protected Sprite[] sprIdle = new Sprite[3];

	[SerializeField]
	protected Sprite[] sprCharge = new Sprite[3];

	[SerializeField]
	protected Sprite[] sprAttack = new Sprite[3];

	[SerializeField]
	protected Sprite[] sprFoam = new Sprite[3];

	public Sprite GetSprite(TBPigState _aniState, int _frame)
	{
		switch (_aniState)
		{
		case TBPigState.Charge: return sprCharge[Mathf.Min(sprCharge.Length - 1,_frame)];
		// Dash plays the attack frames and other states fall back to idle. Every lookup clamps
		// past-the-end frames to the last sprite.
		case TBPigState.Dash: return sprAttack[Mathf.Min(sprAttack.Length - 1,_frame)];
		}
		return sprIdle[Mathf.Min(sprIdle.Length - 1,_frame)];
	}

	/// <summary>
	/// Foam takes no state, and GetSpriteLength does not count it. Frames beyond its end hold the
	/// last foam sprite.
	/// </summary>
	public Sprite GetFoamSprite(int _frame)
	{
		return sprFoam[Mathf.Min(sprFoam.Length - 1,_frame)];
	}

	public int GetSpriteLength(TBPigState _aniState)
	{
		switch (_aniState)
		{
		case TBPigState.Charge: return sprCharge.Length;
		case TBPigState.Dash: return sprAttack.Length;
		}
		return sprIdle.Length;
	}
}
