/// <summary>
/// Editor-created asset describing one egg animal: its sprites for each animation state, the
/// per-frame offsets for carried items, its stats and weapon options, and localized text keyed by
/// the inherited Index. Animation code asks GetSpriteLength how many frames a state has and
/// GetSprite for each frame, while GetOffset reads the matching item position from the shared
/// offset asset. The Egg state picks its sprite by ground state rather than by frame, and any state
/// without its own case uses idle.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "New Egg Animal Content", menuName = "Content/Egg Animal Content")]
public class EggAnimalContentObject : ContentObject
{
	#region Public Fields

	[UnityEngine.Header("Sprites")]
	[UnityEngine.SerializeField] UnityEngine.Sprite[] sprIdle = new UnityEngine.Sprite[8];
	[UnityEngine.SerializeField] UnityEngine.Sprite[] sprRun = new UnityEngine.Sprite[4];
	[UnityEngine.SerializeField] UnityEngine.Sprite[] sprSwim = new UnityEngine.Sprite[2];
	[UnityEngine.SerializeField] UnityEngine.Sprite sprDead;
	[UnityEngine.SerializeField] UnityEngine.Sprite sprStunned;
	[UnityEngine.SerializeField] UnityEngine.Sprite sprEggWater;
	[UnityEngine.SerializeField] UnityEngine.Sprite sprEggLand;

	[UnityEngine.Header("Egg Sprites")]
	[UnityEngine.SerializeField] UnityEngine.Sprite[] sprEggHatching = new UnityEngine.Sprite[3];
	public UnityEngine.Sprite EggSprite;

	[UnityEngine.Header("Item Offsets")]
	[UnityEngine.SerializeField] UnityEngine.Vector3 extraWeaponOffset = UnityEngine.Vector3.zero;
	[UnityEngine.SerializeField] EntityItemOffsetObject entityItemOffsetObject;

	[UnityEngine.Header("Egg Animal Values")]
	public float EggHatchTime = 8f;
	public float EggWaterSpeed = 4f;
	public float ShootEnemyRadius = 4f;
	public bool CanShootOnWater;
	public UnityEngine.Vector2 MovementActionTime = new UnityEngine.Vector2(0.33f, 2f);

	public WeaponContentObject[] WeaponOptions = new WeaponContentObject[2];

	[UnityEngine.Header("Stats")]
	public float Health = 3f;
	public float GroundSpeed = 6f;
	public float SwimSpeed = 2f;
	public float BuildCooldown = .5f;

	[UnityEngine.Header("Properties")]
	public EggAnimalType Character;

	[UnityEngine.Header("FMOD Audio")]
	public FMODAudio AudioHurt;

	#endregion Public Fields

	#region String Table Getters

	public string GetCharacterName ()
	{
		// Builds a key such as content_3_name when Index is 3 and returns its translation for the
		// current language.
		return I2.Loc.LocalizationManager.GetTranslation ("content_" + Index + "_name");
	}

	#endregion String Table Getters

	#region Public Methods

	public string GetFlavorText ()
	{
		return I2.Loc.LocalizationManager.GetTranslation ("content_" + Index + "_flavor_text");
	}

	public UnityEngine.Sprite GetSprite (EggAnimalState _aniState, GroundState _groundState, int _frame)
	{
		switch (_aniState)
		{
			// Each animated case clamps the frame to the last sprite, so a frame past the end
			// holds the final pose. A negative frame, or an empty array that makes the index -1,
			// still indexes out of range.
			case EggAnimalState.Run: return sprRun [UnityEngine.Mathf.Min (sprRun.Length - 1, _frame)];
			case EggAnimalState.Swim: return sprSwim [UnityEngine.Mathf.Min (sprSwim.Length - 1, _frame)];
			case EggAnimalState.Dead: return sprDead;
			case EggAnimalState.Stunned: return sprStunned;
			case EggAnimalState.Egg:
			{
				// The egg ignores the frame and shows either a water or a land sprite, which is
				// why GetSpriteLength reports 1 for it.
				if (_groundState == GroundState.Water)
					return sprEggWater;

				return sprEggLand;
			}
			case EggAnimalState.Hatching: return sprEggHatching [UnityEngine.Mathf.Min (sprEggHatching.Length - 1, _frame)];
		}
		return sprIdle [UnityEngine.Mathf.Min (sprIdle.Length - 1, _frame)];
	}

	public int GetSpriteLength (EggAnimalState _aniState)
	{
		switch (_aniState)
		{
			case EggAnimalState.Idle: return sprIdle.Length;
			case EggAnimalState.Run: return sprRun.Length;
			case EggAnimalState.Swim: return sprSwim.Length;
			case EggAnimalState.Hatching: return sprEggHatching.Length;
		}
		// Dead, Stunned and Egg each show one sprite. Any other unlisted state also reports 1, so
		// counting frames below this value only ever asks GetSprite for idle frame 0.
		return 1;
	}

	public UnityEngine.Vector3 GetExtraWeaponOffset ()
	{
		return extraWeaponOffset;
	}

	public UnityEngine.Vector3 GetOffset (EggAnimalState _aniState, int _frame)
	{
		switch (_aniState)
		{
			case EggAnimalState.Run:		return entityItemOffsetObject.GetOffsetRun (_frame);
			case EggAnimalState.Swim:		return entityItemOffsetObject.GetOffsetSwim (_frame);
			case EggAnimalState.Dead:		return entityItemOffsetObject.GetOffsetDead ();
			case EggAnimalState.Stunned:	return entityItemOffsetObject.GetOffsetStunned ();
			case EggAnimalState.Idle:		return entityItemOffsetObject.GetOffsetIdle (_frame);
		}
		// Egg, Hatching and any unlisted state reuse the stunned offset.
		return entityItemOffsetObject.GetOffsetStunned ();
	}

	#endregion Public Methods
}
