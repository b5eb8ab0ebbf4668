/*
 * Shared base for hub objects a player can interact with. The range callbacks record which owned
 * player is nearby. Presses are recorded only while a player is in range. Each frame the sprite
 * outline is tinted with the chosen option colour while that player is in range, and white
 * otherwise. Subclass Awake and Update overrides need to call the base versions, because Awake
 * caches the transform and builds the outline material that Update writes to.
 */
using UnityEngine;

public class InteractableBase : MonoBehaviour
{
	[Header("Interactable Values")]
	[SerializeField] protected InteractableType interactableType = InteractableType.Blank;
	[SerializeField] protected FMODAudio audioInteract = new FMODAudio();
	[SerializeField] protected bool canInteractWith = false;
	[SerializeField] protected bool localPressed = false;

	[SerializeField] protected bool available = true;

	[Header("Player")]
	[SerializeField] protected PlayerBase playerRef = null;
	[SerializeField] protected bool playerInRange = false;

	[Header("Sprite/Materials")]
	[SerializeField] protected SpriteRenderer sr = null;
	[SerializeField] protected Shader entityShader = null;
	[SerializeField] protected Material defaultMat = null;

	protected Material entityMat = null;
	protected Transform trans = null;

	protected virtual void Awake()
	{
		trans = transform;

		EntityShaderSetup();
	}

	protected virtual void Update()
	{
		InteractableOutlineLogic();
	}

	/// <summary>
	/// Only owned players are recorded, and any other player leaves the state unchanged. A second
	/// owned player entering replaces playerRef.
	/// </summary>
	public virtual void PlayerInsideRangeAction(PlayerBase _playerBase)
	{
		if (_playerBase.GetIsOwned())
		{
			playerRef = _playerBase;
			playerInRange = true;
		}
	}

	/// <summary>
	/// State is cleared only when the leaving player is the recorded one, so another player walking
	/// out does not drop it. A held press is released as that player leaves.
	/// </summary>
	public virtual void PlayerOutsideRangeAction(PlayerBase _playerBase)
	{
		if (_playerBase.GetIsOwned())
		{
			if (_playerBase == playerRef)
			{
				playerRef = null;
				playerInRange = false;

                if (localPressed)
                {
					ReleaseInteract(_playerBase);
                }
			}
		}
	}

	/// <summary>
	/// Tell the interactable that it has been interacted with, including some player info for any customized actions.
	/// </summary>
	/// <param name="_playerBase"></param>
	public virtual void PressInteract(PlayerBase _playerBase)
	{
		// A press out of range is ignored. In range, localPressed is set for any presser, but
		// playerRef changes only for owned players.
		if (playerInRange)
		{
			localPressed = true;

			if (_playerBase.GetIsOwned())
			{
				playerRef = _playerBase;
			}
		}
	}

	/// <summary>
	/// Tell the interactable that it is being held.
	/// </summary>
	public virtual void HoldInteract()
	{

	}

	public virtual void ReleaseInteract(PlayerBase _playerBase)
	{
		localPressed = false;
	}

	/// <summary>
	/// Pass outside the interactable's transform.
	/// </summary>
	public Transform GetTransform()
	{
		return trans;
	}

	public InteractableType GetInteractableType()
	{
		return interactableType;
	}

	/// <summary>
	/// The player index is not used here; LockerController overrides this to restrict use per
	/// player.
	/// </summary>
	public virtual bool GetAvailable(int _playerIndex)
	{
		return available;
	}

	public bool GetPlayerInRange()
	{
		return playerInRange;
	}

	public bool GetCanInteractWith()
	{
		return canInteractWith;
	}

	protected void EntityShaderSetup()
    {
		// With a shader set, a fresh material from it goes on the sprite with a white outline;
		// otherwise entityMat is a copy of defaultMat. InteractableOutlineLogic touches entityMat
		// only when sr is set, matching this guard.
		if (sr != null)
		{
			if (entityShader != null && sr != null)
			{
				entityMat = new Material(entityShader);
				sr.material = entityMat;
				entityMat.SetColor("_LineColor", Color.white);
			} else
            {
				entityMat = new Material(defaultMat);
			}
		}
	}

	protected void InteractableOutlineLogic()
    {
		if (sr != null)
		{
			// Check for local player in range.
			bool localPlayerInRange = playerInRange;

			// The index chooses which of the options manager's colours marks an interactable in
			// range.
			int outlineIndex = Singleton<OptionsManager>.Instance.GetOutlineInteractableIndex();

			// If local player in range.
			if (localPlayerInRange)
			{
				entityMat.SetColor("_LineColor", Singleton<OptionsManager>.Instance.GetColorChoice(outlineIndex));
			} else
			{
				entityMat.SetColor("_LineColor", Color.white);
			}
		}
	}

	public void SetAvailable(bool _on)
	{
		available = _on;
	}
}
