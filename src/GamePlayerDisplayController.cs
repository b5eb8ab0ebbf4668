/*
 * Drives one player's HUD card: name, character icon, hearts and ghost soul meter, all mirrored
 * from a networked GamePlayer. The card stays idle until SetRoomPlayerRef is called. That call
 * polls the room player until its GamePlayer exists, links the card to it, then sets setup. From
 * then on Update copies health, max health and soul power each frame and swaps the card between
 * alive and dead looks. A separate half-second coroutine refreshes the displayed name. If the
 * GamePlayer disappears, the card hides itself and waits for a new SetRoomPlayerRef.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayerDisplayController : MonoBehaviour
{
	#region Variables

	[Header("Inside References")]
	[SerializeField] protected Image characterIcon;
	[SerializeField] protected TMP_Text playerName;
	[SerializeField] protected Color mainTextColor = Color.white;
	[SerializeField] protected Color deadTextColor = Color.gray;
	[SerializeField] protected Shader iconShader;
    [Header("Health")]
	[SerializeField] protected PlayerHealthController playerHealthController;
	[SerializeField] protected CanvasGroup healthCanvasGroup;
	[Header("Soul")]
	[SerializeField] protected Image soulFillImage;
	[SerializeField] protected CanvasGroup soulCanvasGroup;
	[Header("Outside References")]
	[SerializeField] protected GamePlayer gamePlayerRef;
	[SerializeField] protected SRBTNetworkRoomPlayer roomPlayerRef;

	[Header("Values")]
	[SerializeField] protected int localIndex = 0;

    protected CharacterContentObject characterContentObject;
    protected CanvasGroup cg;
    protected Material iconMat;
	protected bool setup = false;
    /// <summary>
    /// Recomputed every frame by ReactiveIconLogic; playerWasDead keeps last frame's value so a
    /// revival can be detected once.
    /// </summary>
    protected bool playerIsDead = false;
    protected bool playerWasDead = false;

    #endregion

    protected virtual void Start()
    {
		cg = GetComponent<CanvasGroup>();
        // The material must exist before Update runs ReactiveIconLogic, which reads iconMat
        // without a null check.
        ShaderSetup();
        StartCoroutine(SlowUpdate());
    }

	protected virtual void Update()
	{
		if (setup)
		{
            // Cleared first so a frame without a health controller shows the player as alive.
            playerIsDead = false;
            // A destroyed GamePlayer also compares equal to null in Unity. Clearing setup stops
            // all per-frame work until SetRoomPlayerRef links a new player.
            if (gamePlayerRef == null)
			{
                DisconnectDisplay();
				setup = false;
				return;
			}

			if (playerHealthController != null)
			{
                #region Healthy States
				//Healthy Player
                ReactiveIconLogic();
                // Setters are only called on a change, so the hearts are not rebuilt every frame.
                if (gamePlayerRef.GetHealth() != playerHealthController.GetHealth())
				{
					playerHealthController.SetHealth(gamePlayerRef.GetHealth());
				}

				if (gamePlayerRef.GetHealthMax() != playerHealthController.GetHealthMax())
				{
					playerHealthController.SetHealthMax(gamePlayerRef.GetHealthMax());
				}

                //Soul Player
                soulFillImage.fillAmount = gamePlayerRef.GetGhostSoulPower();

                // Alive players see hearts and dead players see the soul meter; exactly one of the
                // two groups is visible.
                CoolFunctions.DisplayCanvasGroup(healthCanvasGroup, !playerIsDead);
                CoolFunctions.DisplayCanvasGroup(soulCanvasGroup, playerIsDead);

                if (playerIsDead)
                {
                    playerName.color = deadTextColor;
                }
                else
                {
                    playerName.color = mainTextColor;
                }
                #endregion
            }
		}
	}

	protected IEnumerator SlowUpdate()
	{
		while (true)
		{
			yield return CoolFunctions.GetWait(0.5f);
			SlowUpdateActions();
		}
	}

	protected virtual void SlowUpdateActions()
	{
		if (gamePlayerRef != null)
		{
			SetPlayerName(gamePlayerRef.GetPlayerName());
		}
	}

	public PlayerHealthController GetPlayerHealthController() { return playerHealthController; }

	public void SetRoomPlayerRef(SRBTNetworkRoomPlayer _roomPlayer, int _localIndex) 
	{
        localIndex = _localIndex;
        roomPlayerRef = _roomPlayer;
		// The GamePlayer may not be spawned yet, so linking happens asynchronously.
		StartCoroutine(SetGamePlayerRef());
	}

	protected IEnumerator SetGamePlayerRef()
	{
		// Polls four times a second with no timeout; the coroutine ends only once the room player
		// reports a GamePlayer for this local index.
		while (roomPlayerRef.GetGamePlayerRef(localIndex) == null)
		{
			yield return CoolFunctions.GetWait(0.25f);
		}
        gamePlayerRef = roomPlayerRef.GetGamePlayerRef(localIndex);
		// Registers this card and its hearts with the GamePlayer so it can push updates back.
		gamePlayerRef.SetGamePlayerDisplayAndHealth(this, playerHealthController);
        characterContentObject = gamePlayerRef.GetCharacterContentObject();
        // Set last so Update never runs before characterContentObject is available to
        // ReactiveIconLogic.
        setup = true;
    }

	public void SetPlayerName(string _text) { playerName.text = _text; }
	public void SetCharacterIcon(Sprite _sprite) { characterIcon.sprite = _sprite; }

	public void ToggleCanvasGroupAlpha(float _alpha = 1f)
	{
        // Fetched here rather than using the cached field, because the handler can call this
        // before Start has run.
        cg = GetComponent<CanvasGroup>();
        cg.alpha = _alpha;
	}

	public void SetupPlayerHealth(float _health)
	{
		playerHealthController.SetupHearts(_health);
	}

	protected void ShaderSetup()
	{
		if (iconShader != null)
		{
			// A fresh Material per card means color changes on one icon don't tint the other
			// players' icons.
			iconMat = new Material(iconShader);
			characterIcon.material = iconMat;
		}
	}

	public void SetIconColor(Color _color)
	{
		if (iconMat != null)
		{
			iconMat.SetColor("_Color", _color);
		}
	}

	public void SetIconColorOverride(Color _color, float _power)
	{
		if (iconMat != null)
		{
			iconMat.SetColor("_ColorOveride", _color);
			iconMat.SetFloat("_Overide", _power);
		}
	}

	protected void ReactiveIconLogic()
	{
        // Any state other than Normal counts as dead.
        playerIsDead = gamePlayerRef.GetLivingState() != LivingState.Normal;
        if (playerIsDead)
		{
			if (iconMat.GetColor("_Color") != Color.white)
			{
                SetIconColor(Color.white);
			}
			// While dead, the ghost override is reapplied whenever the override power reads
			// anything other than 0.5. The power applied is the ghost color's alpha.
			if (iconMat.GetFloat("_Overide") != 0.5f)
			{
                SetIconColorOverride(characterContentObject.GhostColor, characterContentObject.GhostColor.a);
			}
		}
		else if (playerWasDead && !playerIsDead)
		{
            SetIconColor(Color.white);
            SetIconColorOverride(Color.white, 0f);
        }
		playerWasDead = playerIsDead;
	}

	private void DisconnectDisplay()
	{
		ToggleCanvasGroupAlpha(0);
		// Moves the hidden card to the end of its parent's child list.
		transform.SetAsLastSibling();
	}
}
