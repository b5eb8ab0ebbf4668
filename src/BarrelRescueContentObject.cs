/// <summary>
/// Editor-created asset holding one barrel rescue character's sprites and stats. Callers pair
/// GetSprite with GetSpriteLength for the same state to step through frames: Water and Air are
/// single sprites, and every other state plays the idle sequence.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "New Barrel Content", menuName = "Content/Barrel Content")]
public class BarrelRescueContentObject : ContentObject
{
	#region Public Fields

	[UnityEngine.Header("Sprites")]
	[UnityEngine.SerializeField] UnityEngine.Sprite[] sprIdle = new UnityEngine.Sprite[12];
	[UnityEngine.SerializeField] UnityEngine.Sprite sprAir;
	[UnityEngine.SerializeField] UnityEngine.Sprite sprWater;

	[UnityEngine.Header("Properties")]
	public BarrelRescueType Character;
	public float GroundSpeed;

	[UnityEngine.Header("Stats")]
	public float Health = 3f;
	public float SwimSpeed = 2f;

	#endregion Public Fields

	#region Public Methods

	public UnityEngine.Sprite GetSprite (BarrelRescueState _aniState, int _frame)
	{
		switch (_aniState)
		{
			case BarrelRescueState.Water: return sprWater;
			case BarrelRescueState.Air: return sprAir;
		}
		// Frames past the end stay on the last idle sprite: with 12 sprites, frame 15 gives
		// Min(11, 15) = 11.
		return sprIdle [UnityEngine.Mathf.Min (sprIdle.Length - 1, _frame)];
	}

	public int GetSpriteLength (BarrelRescueState _aniState)
	{
		switch (_aniState)
		{
			case BarrelRescueState.Idle: return sprIdle.Length;
		}
		return 1;
	}

	#endregion Public Methods
}
