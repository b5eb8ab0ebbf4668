/*
 * Runs the squad trinket screen, with one panel per real game player plus a shared panel for squad
 * trinkets. Update reads the toggle input when allowed and closes the screen on game over, on a
 * popup, or when display is not allowed. A coroutine refreshes the panels every 0.2 seconds while
 * GameManager.Instance exists. Each refresh syncs a panel's icons and counts with TrinketManager,
 * and resets the panel if its tracked total still disagrees, so the next refresh rebuilds it. The
 * canvas group's interactable flag serves as the open state.
 */
using DG.Tweening;
using FMODUnity;
using Torrolin.Works;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrinketSquadScreenController : MonoBehaviour
{
    private const float SCREEN_REFRESH_RATE = 0.2f;

    [Header("References")]
    [SerializeField] private CanvasGroup canvasGroup = null;
    /// <summary>
    /// The shared panel for trinkets whose ExtraType is Squad, shown only when there is more than
    /// one real player.
    /// </summary>
    [SerializeField] private TrinketSquadDisplayController squadStackTrinketDisplay = null;
    [SerializeField] private List<TrinketSquadDisplayController> squadTrinketDisplays = new List<TrinketSquadDisplayController>();

    /* ========================= BASE METHODS ========================= */

    private void Start()
    {
        StartCoroutine(SlowUpdate());
    }

    private void Update()
    {
        if (GameManager.Instance != null)
        {
            //check to see if player input should take control or not 
            bool _display = true;
            // A safe biome always allows the screen; otherwise unpaused local multiplayer forbids
            // it, and every other case allows it.
            if (GameManager.Instance != null && GameManager.Instance.IsSafeBiome())
            {
                _display = true;
            }
            else if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer() && Singleton<PauseManager>.Instance.Paused == false)
            {
                _display = false;
            }

            //handle player input
            if (_display && !GameManager.Instance.GetGameOver() && Singleton<PopupManager>.Instance.GetCurrentPopup() == null && !Singleton<MainManager>.Instance.GetCharacterInfoScreenEnabled())
            {
                // Reached only when display is allowed and there is no game over, popup or
                // character info screen.
                InputLogic();
            }

            //ui auto close
            if (GetEnabled()) //ui open
            {
                if (GameManager.Instance != null && GameManager.Instance.GetGameOver()) //close ui if game is over
                {
                    // On game over the screen closes without touching blur and fade.
                    ToggleTrinketSquadScreen(false, false);
                }

                if (Singleton<PopupManager>.Instance.GetCurrentPopup() != null) //close ui if new ui opens
                {
                    // A popup, or a display that is no longer allowed, closes the screen and turns
                    // blur and fade off as well.
                    ToggleTrinketSquadScreen(false, true);
                }

                if (!_display)
                {
                    ToggleTrinketSquadScreen(false, true);
                }
            }
        }
    }

    private IEnumerator SlowUpdate()
    {
        while (true)
        {
            yield return CoolFunctions.GetWait(SCREEN_REFRESH_RATE);

            if (GameManager.Instance != null)
            {
                Refresh();
            }
        }
    }

    /* ========================= REFRESH METHODS ========================= */

    private void Refresh()
    {
        for (int i = 0; i < squadTrinketDisplays.Count; i++)
        {
            // Panels past the real player count are hidden; a slot whose game player is null keeps
            // whatever it showed before.
            if (i < GameManager.Instance.GetRealGamePlayersCount())
            {
                GamePlayer _gamePlayer = GameManager.Instance.TryGetGamePlayer(i);
                if (_gamePlayer != null)
                {
                    //stats
                    int _statIndex = _gamePlayer.GetStatIndex();

                    // Slot i shows player i, but that player's trinkets are looked up by their
                    // stat index, which can differ from i.
                    squadTrinketDisplays[i].ToggleCanvasGroup(true);

                    squadTrinketDisplays[i].SetPlayerIcon(_gamePlayer.GetSkinContentObject().Icon);
                    squadTrinketDisplays[i].SetMoney(_gamePlayer.GetCurrentMoney());
                    squadTrinketDisplays[i].SetCoins(_gamePlayer.GetCurrentCoins());

                    //trinket display
                    RefreshTrinkets(i, _statIndex);
                }
            }
            else
            {
                squadTrinketDisplays[i].ToggleCanvasGroup(false);
            }
        }

        //squad stack display
        if (GameManager.Instance.GetRealGamePlayersCount() > 1)
        {
            // The stack panel is refreshed only while visible, so with a single player it is never
            // updated.
            squadStackTrinketDisplay.ToggleCanvasGroup(true);
            RefreshSquadStackedTrinkets();
        }
        else
        {
            squadStackTrinketDisplay.ToggleCanvasGroup(false);
        }
    }

    private void RefreshTrinkets(int _uiSpot, int _statIndex)
    {
        // With no trinkets the loop is skipped, but the total check below still runs and can reset
        // a panel after its trinkets are gone.
        if (TrinketManager.Instance.GetPlayerTrinkets(_statIndex).Count > 0)
        {
            for (int i = 0; i < TrinketManager.Instance.GetPlayerTrinkets(_statIndex).Count; i++)
            {
                TrinketContentObject _trinket = Singleton<ContentManager>.Instance.GetTrinketOfType(TrinketManager.Instance.GetPlayerTrinkets(_statIndex)[i]);

                //add display pot
                if (squadTrinketDisplays[_uiSpot].GetTrinketsObtained().Contains(TrinketManager.Instance.GetPlayerTrinkets(_statIndex)[i]) == false)
                {
                    // A type not yet in the panel goes through UpdateTrinketDisplay, which adds an
                    // icon at count 1 and raises the panel's trinketCount by 1.
                    squadTrinketDisplays[_uiSpot].UpdateTrinketDisplay(_trinket);
                }
                else
                {
                    TrinketObtainedDisplayController _trinketDisplay = squadTrinketDisplays[_uiSpot].GetTrinketDisplayItem(_trinket.Trinket);
                    if (_trinketDisplay != null)
                    {
                        // For a type already shown, the icon takes the manager's count and the
                        // panel total moves by the same amount: an icon showing 2 with a manager
                        // count of 3 gives a difference of 1.
                        int _oldCount = _trinketDisplay.GetCount();
                        _trinketDisplay.SetCount(TrinketManager.Instance.GetTrinketCount(_statIndex, _trinket.Trinket));

                        int _difference = _trinketDisplay.GetCount() - _oldCount;
                        squadTrinketDisplays[_uiSpot].AddTrinketCount(_difference);
                    }
                }
            }
        }

        //reset display pot
        if (TrinketManager.Instance.GetTrinketTotalCount(_statIndex) != squadTrinketDisplays[_uiSpot].GetTrinketCount())
        {
            // Reached when the panel's instance total disagrees with the manager's total; the
            // panel is wiped here and rebuilt on the next refresh.
            squadTrinketDisplays[_uiSpot].ResetTrinkets(_statIndex);
        }
    }

    private void RefreshSquadStackedTrinkets()
    {
        for (int i = 0; i < squadTrinketDisplays.Count; i++)
        {
            // Index i is the player index passed to GetPlayerTrinkets, so players are covered up
            // to the number of panels.
            for (int j = 0; j < TrinketManager.Instance.GetPlayerTrinkets(i).Count; j++)
            {
                TrinketContentObject _trinket = Singleton<ContentManager>.Instance.GetTrinketOfType(TrinketManager.Instance.GetPlayerTrinkets(i)[j]);
                if (_trinket.ExtraType == TrinketExtraType.Squad)
                {
                    //add display
                    if (squadStackTrinketDisplay.GetTrinketsObtained().Contains(TrinketManager.Instance.GetPlayerTrinkets(i)[j]) == false)
                    {
                        squadStackTrinketDisplay.UpdateTrinketDisplay(_trinket);
                    }
                    else
                    {
                        TrinketObtainedDisplayController _trinketDisplay = squadStackTrinketDisplay.GetTrinketDisplayItem(_trinket.Trinket);
                        if (_trinketDisplay != null)
                        {
                            int _oldCount = _trinketDisplay.GetCount();
                            // Counts come from the squad-wide GetTrinketSquadCount, so a type
                            // owned by several players shows as one combined icon.
                            _trinketDisplay.SetCount(TrinketManager.Instance.GetTrinketSquadCount(_trinket.Trinket));

                            int _difference = _trinketDisplay.GetCount() - _oldCount;
                            squadStackTrinketDisplay.AddTrinketCount(_difference);
                        }
                    }
                }
            }
        }

        //reset display
        if (TrinketManager.Instance.GetTrinketSquadStackTotalCount() != squadStackTrinketDisplay.GetTrinketCount())
        {
            // The stack panel uses -1 as its index, which ResetTrinkets only logs.
            squadStackTrinketDisplay.ResetTrinkets(-1);
        }
    }

    /* ========================= INPUT METHODS ========================= */

    public void InputLogic()
    {
        // Without an active keyboard or mouse menu, each press flips the screen; otherwise the
        // screen stays open only while the button is held.
        if (!Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu())
        {
            if (Singleton<InputHandlerManager>.Instance.GetInput_TrinketSquadScreen(InputPressType.Pressed, Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl()))
            {
                ToggleTrinketSquadScreen(!canvasGroup.interactable);
            }
        }
        else
        {
            if (Singleton<InputHandlerManager>.Instance.GetInput_TrinketSquadScreen(InputPressType.Pressed, Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl()))
            {
                ToggleTrinketSquadScreen(true);
            }
            else if (Singleton<InputHandlerManager>.Instance.GetInput_TrinketSquadScreen(InputPressType.Released, Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl()))
            {
                ToggleTrinketSquadScreen(false);
            }
        }
    }

    /* ========================= EVENT METHODS ========================= */

    public void ToggleTrinketSquadScreen(bool _on, bool _toggleUIEffects = true)
    {
        CoolFunctions.DisplayCanvasGroup(canvasGroup, _on, true);

        if (_toggleUIEffects)
        {
            if (GameManager.Instance != null)
            {
                // Blur and fade are left alone while the chest trinket screen is on.
                if (GameManager.Instance.GetGameCanvas().GetChestTrinketScreen().GetOn() == false)
                {
                    if (_on)
                    {
                        Singleton<UIEffectManager>.Instance.ToggleBlur(UIEffectActivate.On, 10f);
                        Singleton<UIEffectManager>.Instance.ToggleFade(UIEffectActivate.On);
                    }
                    else
                    {
                        Singleton<UIEffectManager>.Instance.ToggleBlur(UIEffectActivate.Off, 10f);
                        Singleton<UIEffectManager>.Instance.ToggleFade(UIEffectActivate.Off);
                    }
                }
            }
        }
    }

    /* ========================= SIMPLE METHODS ========================= */

    public bool GetEnabled()
    {
        // InputLogic reads the same flag to decide which way a press flips the screen.
        return canvasGroup.interactable;
    }
}
