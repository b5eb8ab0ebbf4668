/*
 * Builds the squad HUD once a match starts and hides it while the game is paused. CallSetup starts
 * a coroutine that picks the local-multiplayer or online layout. After a short wait, it walks the
 * network room slots and gives each playing participant the next free display card. The cards then
 * link themselves to their GamePlayers. The locally owned room player is always placed first.
 * Other systems then look up the card for a given local player through the two getters.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePlayerDisplayHandlerController : MonoBehaviour
{
	#region References
	[Header("Local Players")]
	[SerializeField] private CanvasGroup localGamePlayerDisplayCanvasGroup;
	[SerializeField] private List<LocalGamePlayerDisplayController> localGamePlayerDisplays;

	[Header("Online Players")]
	[SerializeField] private CanvasGroup onlineGamePlayerDisplayCanvasGroup;
	[SerializeField] private Transform onlinePoint;
	[SerializeField] private Transform onlinePointOffset;
	[SerializeField] private Transform onlineSquadPlayersTrans;
	[SerializeField] private List<GamePlayerDisplayController> onlineGamePlayerDisplays;

	private CanvasGroup cg;
	/// <summary>
	/// Captured once per CreateSquadDisplay. GetLocalPlayerDisplay asks MainManager again rather
	/// than reading this field.
	/// </summary>
	private bool localMultiplayer;
	#endregion

	private void Start()
	{
		cg = GetComponent<CanvasGroup>();
	}

	private void Update()
	{
		// Hides the whole squad HUD whenever the pause menu is up.
		CoolFunctions.DisplayCanvasGroup(cg, !PauseManager.Instance.Paused);
	}

	public void CallSetup()
	{
		StartCoroutine(CreateSquadDisplay());
	}

	private IEnumerator CreateSquadDisplay()
	{
		localMultiplayer = MainManager.Instance.CheckIfLocalMultiplayer();
		LocalSetup();
		// The half-second wait gives room slots and their properties time to arrive before they
		// are read.
		yield return CoolFunctions.GetWait(0.5f);
		// The next free card slot, shared by online and local card lists.
		int currentPlayerIndex = 0;
		bool ownedDisplayed = false;
		// Slots are skipped until the owned room player is found. That player is shown first, then
		// the loop restarts from the first slot to add everyone else. For slots [A, B(owned), C],
		// B is handled first and gets card 0. A second pass then assigns A and C, and B is skipped
		// when met again. If no slot is owned, nothing is displayed.
		for (int i = 0; i < SRBTNetworkRoomManager.Instance.roomSlots.Count; i++)
		{
			SRBTNetworkRoomPlayer roomPlayer = SRBTNetworkRoomManager.Instance.roomSlots[i].GetComponent<SRBTNetworkRoomPlayer>();
			bool roomPlayerIsActive = true;
			bool roomPlayerIsOwned = false;
			if (roomPlayer.isOwned)
			{
				if (!ownedDisplayed)
				{
					ownedDisplayed = true;
					roomPlayerIsOwned = true;
				}
				else if (ownedDisplayed)
				{
					roomPlayerIsActive = false;
				}
			}

			// At most four room players are processed; the cap is checked per room player, not per
			// local participant.
			if (ownedDisplayed && roomPlayerIsActive && roomPlayer != null && currentPlayerIndex < 4)
			{
				for (int j = 0; j < roomPlayer.GetRoomPlayerPropertiesCount(); j++)
				{
					//Display Players who Are Playing - this is for local multiplayer player who are not playing but part of the room
					if (roomPlayer.GetRoomPlayerProperties(j).IsPlaying)
					{
						SetSquadPlayerDisplay(roomPlayer, currentPlayerIndex, j);
						currentPlayerIndex++;
					}
				}
			}

			if (roomPlayerIsOwned)
			{
				// Set to -1 because the loop's i++ makes it 0 on the next pass.
				i = -1; //Run the First one Again
			}
		}
	}

	private void LocalSetup()
	{
		if (localMultiplayer)
		{
            // In local mode the online group is hidden, and its first card is also made fully
            // transparent.
            onlineGamePlayerDisplays[0].ToggleCanvasGroupAlpha(0);
			CoolFunctions.DisplayCanvasGroup(onlineGamePlayerDisplayCanvasGroup, false);
			CoolFunctions.DisplayCanvasGroup(localGamePlayerDisplayCanvasGroup, true);
			// The online squad list is shifted to a different anchor depending on the mode.
			onlineSquadPlayersTrans.position = onlinePointOffset.position;
		}
		else
		{
			CoolFunctions.DisplayCanvasGroup(onlineGamePlayerDisplayCanvasGroup, true);
			CoolFunctions.DisplayCanvasGroup(localGamePlayerDisplayCanvasGroup, false);
			onlineSquadPlayersTrans.position = onlinePoint.position;
		}
	}

	private void SetSquadPlayerDisplay(SRBTNetworkRoomPlayer _roomPlayer, int _playerIndex, int _localIndex)
	{
		if (localMultiplayer)
		{
			// Local cards are filled for every playing participant of the room player, indexed by
			// the shared slot counter.
			localGamePlayerDisplays[_playerIndex].SetPlayerName(_roomPlayer.GetPlayerName(_localIndex));
			// The icon comes from the character's skin list, picked by the participant's chosen
			// skin index.
			localGamePlayerDisplays[_playerIndex].SetCharacterIcon(ContentManager.Instance.GetCharacter(_roomPlayer.GetCharacterIndex(_localIndex)).Skins[_roomPlayer.GetSkinIndex(_localIndex)].Icon);
			localGamePlayerDisplays[_playerIndex].SetupPlayerHealth(ContentManager.Instance.GetCharacter(_roomPlayer.GetCharacterIndex(_localIndex)).Health);
			localGamePlayerDisplays[_playerIndex].ToggleCanvasGroupAlpha(1);
            // Linking is started last, after the static name, icon and hearts are already shown.
            localGamePlayerDisplays[_playerIndex].SetRoomPlayerRef(_roomPlayer, _localIndex);
        }

		// Only each room player's first participant (local index 0) gets an online card.
		if (_localIndex == 0)
		{
			onlineGamePlayerDisplays[_playerIndex].SetPlayerName(_roomPlayer.GetPlayerName(_localIndex));
			onlineGamePlayerDisplays[_playerIndex].SetCharacterIcon(ContentManager.Instance.GetCharacter(_roomPlayer.GetCharacterIndex(_localIndex)).Skins[_roomPlayer.GetSkinIndex(_localIndex)].Icon);
			onlineGamePlayerDisplays[_playerIndex].SetupPlayerHealth(ContentManager.Instance.GetCharacter(_roomPlayer.GetCharacterIndex(_localIndex)).Health);
			onlineGamePlayerDisplays[_playerIndex].ToggleCanvasGroupAlpha(1);
			onlineGamePlayerDisplays[_playerIndex].SetRoomPlayerRef(_roomPlayer, _localIndex);
		}
	}

	public GamePlayerDisplayController GetLocalPlayerDisplay(int _localIndex)
	{
		if (MainManager.Instance.CheckIfLocalMultiplayer())
		{
			return localGamePlayerDisplays[_localIndex];
		}
		else
		{
			// Online play has one local player, and CreateSquadDisplay always gives the owned
			// player card 0, so the index argument is ignored here.
			return onlineGamePlayerDisplays[0];
		}
	}

	public LocalGamePlayerDisplayController GetLocalLocalPlayerDisplay(int _localIndex)
	{
		// Returns from the local list regardless of mode, unlike GetLocalPlayerDisplay.
		return localGamePlayerDisplays[_localIndex];
	}
}
