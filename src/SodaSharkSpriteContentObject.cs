/*
 * Editor-created asset holding a soda shark's body sprites and a parallel set of foam sprites,
 * with one array pair per animation state. GetSprite and GetFoamSprite select the same pair and
 * clamp the same frame, so a body frame and its foam line up. GetSpriteLength counts only the body
 * array.
 */
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(fileName = "Soda Shark Enemy Sprite Content", menuName = "Enemy Sprites/Soda Shark Sprite")]
public class SodaSharkSpriteContentObject : ScriptableObject
{
	[Header("Shark Sprites")]
	[SerializeField]
	protected Sprite[] sprIdle = new Sprite[2];

	[SerializeField]
	protected Sprite[] sprCharge = new Sprite[3];

	[SerializeField]
	protected Sprite[] sprChomp = new Sprite[4];

	[SerializeField]
	protected Sprite[] sprEmerge = new Sprite[2];

	[Header("Foam Sprites")]
	[SerializeField]
	protected Sprite[] sprIdleFoam = new Sprite[2];

	[SerializeField]
	protected Sprite[] sprChargeFoam = new Sprite[3];

	[SerializeField]
	protected Sprite[] sprChompFoam = new Sprite[4];

	[SerializeField]
	protected Sprite[] sprEmergeFoam = new Sprite[2];

	public Sprite GetSprite(SodaSharkState _aniState, int _frame)
	{
		switch (_aniState)
		{
		// Dash plays the chomp frames. States without a case, including Idle, fall through to the
		// idle arrays.
		case SodaSharkState.Dash: return sprChomp[Mathf.Min(sprChomp.Length - 1,_frame)];
		case SodaSharkState.Charge: return sprCharge[Mathf.Min(sprCharge.Length - 1,_frame)];
		case SodaSharkState.Emerge: return sprEmerge[Mathf.Min(sprEmerge.Length - 1,_frame)];
		}
		return sprIdle[Mathf.Min(sprIdle.Length - 1,_frame)];
	}
	public Sprite GetFoamSprite(SodaSharkState _aniState, int _frame)
	{
		switch (_aniState)
		{
		case SodaSharkState.Dash: return sprChompFoam[Mathf.Min(sprChompFoam.Length - 1,_frame)];
		case SodaSharkState.Charge: return sprChargeFoam[Mathf.Min(sprChargeFoam.Length - 1,_frame)];
		case SodaSharkState.Emerge: return sprEmergeFoam[Mathf.Min(sprEmergeFoam.Length - 1,_frame)];
		}
		return sprIdleFoam[Mathf.Min(sprIdleFoam.Length - 1,_frame)];
	}
	/// <summary>
	/// A foam array shorter than its body array repeats its last foam frame: with 4 chomp sprites
	/// and 2 chomp foam sprites, frame 3 gives foam index Min(1, 3) = 1.
	/// </summary>
	public int GetSpriteLength(SodaSharkState _aniState)
	{
		switch (_aniState)
		{
		case SodaSharkState.Dash: return sprChomp.Length;
		case SodaSharkState.Charge: return sprCharge.Length;
		case SodaSharkState.Emerge: return sprEmerge.Length;
		}
		return sprIdle.Length;
	}
}
