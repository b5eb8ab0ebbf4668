/*
 * Editor-created asset holding every sprite the super kraken draws: the body, the tentacles, a
 * foam layer for each, and warning frames. The body and the tentacles each have three lookups, a
 * sprite getter, a foam getter and a length getter. All three switch on the same state, so a
 * caller can step a frame counter up to the length and fetch matching body and foam sprites.
 * Frames past an array's end are clamped to its last sprite, and some states give a null sprite.
 */
using DG.Tweening;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "Super Kraken Enemy Sprite Content", menuName = "Enemy Sprites/Super Kraken Sprite")]
public class SuperKrakenSpriteContentObject : ScriptableObject
{
	#region Serialized Fields
	[Header("Super Kraken Sprites")]
	[SerializeField]
	protected Sprite[] sprIdle = new Sprite[12];

	[SerializeField]
	protected Sprite[] sprBite = new Sprite[10];

	[SerializeField]
	protected Sprite[] sprLaser = new Sprite[10];

	[SerializeField]
	protected Sprite[] sprEmerge = new Sprite[10];

	[SerializeField]
	protected Sprite[] sprSubmerge = new Sprite[10];

	[SerializeField]
	protected Sprite[] sprScreech = new Sprite[10];

	[SerializeField]
	protected Sprite sprDeath;

	/// <summary>
	/// Each foam array pairs with the body array of the same state. Lengths are read from the body
	/// arrays only, so a shorter foam array repeats its last frame.
	/// </summary>
	[Header("Foam Sprites")]
	[SerializeField]
	protected Sprite[] sprIdleFoam = new Sprite[12];

	[SerializeField]
	protected Sprite[] sprBiteFoam = new Sprite[10];

	[SerializeField]
	protected Sprite[] sprLaserFoam = new Sprite[10];

	[SerializeField]
	protected Sprite[] sprEmergeFoam = new Sprite[10];

	[SerializeField]
	protected Sprite[] sprSubmergeFoam = new Sprite[10];

	[SerializeField]
	protected Sprite[] sprScreechFoam = new Sprite[10];

	[SerializeField]
	protected Sprite sprDeathFoam;

	/// <summary>
	/// Tentacle arrays are looked up by SuperKrakenTentacleState. The shoot frames serve the Shoot,
	/// TriShoot and Laser states alike.
	/// </summary>
	[Header("Tentacle Sprites")]
	[SerializeField]
	protected Sprite[] sprTentacleIdle = new Sprite[6];

	[SerializeField]
	protected Sprite[] sprTentacleShoot = new Sprite[10];

	[SerializeField]
	protected Sprite[] sprTentacleSubmerge = new Sprite[6];

	[SerializeField]
	protected Sprite[] sprTentacleEmerge = new Sprite[6];

	[SerializeField]
	protected Sprite[] sprTentacleSlamWindup = new Sprite[4];

	[SerializeField]
	protected Sprite[] sprTentacleSlamAction = new Sprite[3];

	[SerializeField]
	protected Sprite[] sprTentacleScreech = new Sprite[10];

	[Header("Tentacle Foam Sprites")]
	[SerializeField]
	protected Sprite[] sprTentacleIdleFoam = new Sprite[6];

	[SerializeField]
	protected Sprite[] sprTentacleShootFoam = new Sprite[10];

	[SerializeField]
	protected Sprite[] sprTentacleSubmergeFoam = new Sprite[6];

	[SerializeField]
	protected Sprite[] sprTentacleEmergeFoam = new Sprite[6];

	[SerializeField]
	protected Sprite[] sprTentacleSlamWindupFoam = new Sprite[4];

	[SerializeField]
	protected Sprite[] sprTentacleSlamActionFoam = new Sprite[3];

	[SerializeField]
	protected Sprite[] sprTentacleScreechFoam = new Sprite[10];

	/// <summary>
	/// Used for the tentacle Warning state. No foam array matches it, so GetTentacleSpriteFoam
	/// returns null for Warning.
	/// </summary>
	[Header("Other Sprites")]
	[SerializeField]
	protected Sprite[] sprWarning = new Sprite[2];
	#endregion

	//GETTER FUNCTIONS
	public Sprite GetSprite(SuperKrakenState _aniState, int _frame)
	{
		// Sets up the sprite array, based on the animation being played
		switch (_aniState)
		{
		// Each case clamps the frame so that one past the end holds the last pose: with 10 bite
		// sprites, frame 12 gives Min(9, 12) = 9.
		case SuperKrakenState.Bite:
			return sprBite[Mathf.Min(sprBite.Length-1, _frame)];
		case SuperKrakenState.Laser:
			return sprLaser[Mathf.Min(sprLaser.Length-1, _frame)];
		case SuperKrakenState.Emerge:
			return sprEmerge[Mathf.Min(sprEmerge.Length-1, _frame)];
		case SuperKrakenState.Submerge:
			return sprSubmerge[Mathf.Min(sprSubmerge.Length-1, _frame)];
		// Underwater returns no body sprite, yet GetSpriteLength has no Underwater case and
		// reports the idle count for it.
		case SuperKrakenState.Underwater:
			return null;
		case SuperKrakenState.Screech:
			return sprScreech[Mathf.Min(sprScreech.Length-1, _frame)];
		// Death ignores the frame and returns the single death sprite.
		case SuperKrakenState.Death:
			return sprDeath;
		}
		return sprIdle[Mathf.Min(sprIdle.Length-1, _frame)];
	}
	/// <summary>
	/// Matches GetSprite state for state, so asking both with the same state and frame gives the
	/// body and foam for the same moment of the animation.
	/// </summary>
	public Sprite GetFoamSprite(SuperKrakenState _aniState, int _frame)
	{
		// Sets up the foam array, based on the animation being played
		switch (_aniState)
		{
		case SuperKrakenState.Bite:
			return sprBiteFoam[Mathf.Min(sprBiteFoam.Length-1, _frame)];
		case SuperKrakenState.Laser:
			return sprLaserFoam[Mathf.Min(sprLaserFoam.Length-1, _frame)];
		case SuperKrakenState.Emerge:
			return sprEmergeFoam[Mathf.Min(sprEmergeFoam.Length-1, _frame)];
		case SuperKrakenState.Submerge:
			return sprSubmergeFoam[Mathf.Min(sprSubmergeFoam.Length-1, _frame)];
		// Returns null here as well, matching the body lookup.
		case SuperKrakenState.Underwater:
			return null;
		case SuperKrakenState.Screech:
			return sprScreechFoam[Mathf.Min(sprScreechFoam.Length-1, _frame)];
		case SuperKrakenState.Death:
			return sprDeathFoam;
		}
		return sprIdleFoam[Mathf.Min(sprIdleFoam.Length-1, _frame)];
	}
	public int GetSpriteLength(SuperKrakenState _aniState)
	{
		// Finds the length of the current sprite animation
		switch (_aniState)
		{
		case SuperKrakenState.Bite:
			return sprBite.Length;
		case SuperKrakenState.Laser:
			return sprLaser.Length;
		case SuperKrakenState.Emerge:
			return sprEmerge.Length;
		case SuperKrakenState.Submerge:
			return sprSubmerge.Length;
		case SuperKrakenState.Screech:
			return sprScreech.Length;
		case SuperKrakenState.Death:
			// Death has one sprite and no array, so its length is fixed at 1.
			return 1;
		}
		// Idle, Underwater and any other state without a case use the idle count.
		return sprIdle.Length;
	}

	// Same as above, but for the tentacles
	public Sprite GetTentacleSprite(SuperKrakenTentacleState _aniState, int _frame)
	{
		// Any state outside the listed cases drops out of the switch and returns null.
		switch (_aniState)
		{
		case SuperKrakenTentacleState.Emerge:
			return sprTentacleEmerge[Mathf.Min(sprTentacleEmerge.Length-1, _frame)];
		case SuperKrakenTentacleState.Submerge:
			return sprTentacleSubmerge[Mathf.Min(sprTentacleSubmerge.Length-1, _frame)];
		case SuperKrakenTentacleState.Shoot:
			return sprTentacleShoot[Mathf.Min(sprTentacleShoot.Length-1, _frame)];
		// TriShoot and Laser reuse the shoot frames, and their lengths in GetTentacleSpriteLength
		// match.
		case SuperKrakenTentacleState.TriShoot:
			return sprTentacleShoot[Mathf.Min(sprTentacleShoot.Length-1, _frame)];
		case SuperKrakenTentacleState.Laser:
			return sprTentacleShoot[Mathf.Min(sprTentacleShoot.Length-1, _frame)];
		case SuperKrakenTentacleState.Slam_WindUp:
			return sprTentacleSlamWindup[Mathf.Min(sprTentacleSlamWindup.Length-1, _frame)];
		case SuperKrakenTentacleState.Slam_Action:
			return sprTentacleSlamAction[Mathf.Min(sprTentacleSlamAction.Length-1, _frame)];
		// Warning borrows the shared warning frames instead of a tentacle array.
		case SuperKrakenTentacleState.Warning:
			return sprWarning[Mathf.Min(sprWarning.Length-1, _frame)];
		case SuperKrakenTentacleState.Idle:
			return sprTentacleIdle[Mathf.Min(sprTentacleIdle.Length-1, _frame)];
		case SuperKrakenTentacleState.Screech:
			return sprTentacleScreech[Mathf.Min(sprTentacleScreech.Length-1, _frame)];
			
		}
		//empty tentacle
		return null;
	}

	public Sprite GetTentacleSpriteFoam(SuperKrakenTentacleState _aniState, int _frame)
	{
		// Same cases as GetTentacleSprite except Warning, which has no foam and so falls through
		// to null.
		switch (_aniState)
		{
		case SuperKrakenTentacleState.Emerge:
			return sprTentacleEmergeFoam[Mathf.Min(sprTentacleEmergeFoam.Length-1, _frame)];
		case SuperKrakenTentacleState.Submerge:
			return sprTentacleSubmergeFoam[Mathf.Min(sprTentacleSubmergeFoam.Length-1, _frame)];
		case SuperKrakenTentacleState.Shoot:
			return sprTentacleShootFoam[Mathf.Min(sprTentacleShootFoam.Length-1, _frame)];
		case SuperKrakenTentacleState.TriShoot:
			return sprTentacleShootFoam[Mathf.Min(sprTentacleShootFoam.Length-1, _frame)];
		case SuperKrakenTentacleState.Laser:
			return sprTentacleShootFoam[Mathf.Min(sprTentacleShootFoam.Length-1, _frame)];
		case SuperKrakenTentacleState.Slam_WindUp:
			return sprTentacleSlamWindupFoam[Mathf.Min(sprTentacleSlamWindupFoam.Length-1, _frame)];
		case SuperKrakenTentacleState.Slam_Action:
			return sprTentacleSlamActionFoam[Mathf.Min(sprTentacleSlamActionFoam.Length-1, _frame)];
		case SuperKrakenTentacleState.Idle:
			return sprTentacleIdleFoam[Mathf.Min(sprTentacleIdleFoam.Length-1, _frame)];
		case SuperKrakenTentacleState.Screech:
			return sprTentacleScreechFoam[Mathf.Min(sprTentacleScreechFoam.Length-1, _frame)];
		}
		//empty tentacle foam
		return null;
	}

	/// <summary>
	/// Unlike the sprite getters, states without a case get the idle length rather than a null
	/// result, so a state that returns no sprite still reports sprTentacleIdle.Length frames.
	/// </summary>
	public int GetTentacleSpriteLength(SuperKrakenTentacleState _aniState)
	{
		switch (_aniState)
		{
		case SuperKrakenTentacleState.Emerge:
			return sprTentacleEmerge.Length;
		case SuperKrakenTentacleState.Submerge:
			return sprTentacleSubmerge.Length;
		case SuperKrakenTentacleState.Shoot:
			return sprTentacleShoot.Length;
		case SuperKrakenTentacleState.TriShoot:
			return sprTentacleShoot.Length;
		case SuperKrakenTentacleState.Laser:
			return sprTentacleShoot.Length;
		case SuperKrakenTentacleState.Slam_WindUp:
			return sprTentacleSlamWindup.Length;
		case SuperKrakenTentacleState.Slam_Action:
			return sprTentacleSlamAction.Length;
		case SuperKrakenTentacleState.Warning:
			return sprWarning.Length;
		case SuperKrakenTentacleState.Screech:
			return sprTentacleScreech.Length;
		}
		return sprTentacleIdle.Length;
	}
}
