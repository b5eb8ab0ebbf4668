/*
 * Drives the pause-menu trinket HUD for one player and places the shared info popup. A coroutine
 * polls four times a second for the relevant player index. It rebuilds the icon row from
 * TrinketManager whenever the player or the trinket count changes, stacking duplicates into one
 * icon. Each frame, Update decides whether the screen's canvas group shows, makes the HUD
 * clickable only while the squad screen is open, and closes the popup when that screen shuts.
 * Highlight calls move the popup to the squad or pause anchor before the base class fills and
 * animates it.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class TrinketScreenController : TrinketScreenBase
{
    [Header("Trinket Screen")]
    [SerializeField] private TrinketSquadScreenController trinketSquadScreen = null;
    [SerializeField] private CanvasGroup trinketScreenCanvasGroup = null;
    [SerializeField] private CanvasGroup trinketHudCanvasGroup = null;
    [SerializeField] private Transform trinketHudDisplayParent = null;

    [Header("Trinket Highlight Info")]
    [SerializeField] private RectTransform highlightedTrinketPausePoint = null;
    [SerializeField] private RectTransform highlightedTrinketSquadPoint = null;

    /* ========================= VARIABLES ========================= */

    private List<TrinketType> trinketsObtained = new List<TrinketType>();
    /// <summary>
    /// The player index currently shown; passing a different index to RefreshTrinketHudDisplay
    /// forces a rebuild.
    /// </summary>
    private int playerIndexHud = 0;

    /* ========================= HIGHLIGHT ========================= */

    private TrinketHighlightPointType highlightPointType = TrinketHighlightPointType.Blank;

    /* ========================= BASE METHODS ========================= */

    private void Start()
    {
        StartCoroutine(SlowUpdate());
    }

    private void Update()
    {
        bool _display = true;
        if (GameManager.Instance != null)
        {
            // The screen's canvas group is later passed the negation of _display, so whichever
            // branch sets it true here sets that flag false.
            if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer() ||
                (Singleton<PauseManager>.Instance.Paused == true && TrinketManager.Instance.GetTrinketSquadScreen().GetEnabled() == false) || !Singleton<OptionsManager>.Instance.GetDisplayUI())
            {
                _display = true;
            }
            else
            {
                _display = GameManager.Instance.GetGameOver() || GameManager.Instance.GetGameCanvas().GetChestTrinketScreen().GetOn() || Singleton<MainManager>.Instance.GetCharacterInfoScreenEnabled() || Singleton<MainManager>.Instance.GetOptionsScreenEnabled();
            }

            // The HUD icons take clicks and raycasts only while the squad screen reports itself
            // enabled.
            trinketHudCanvasGroup.interactable = TrinketManager.Instance.GetTrinketSquadScreen().GetEnabled();
            trinketHudCanvasGroup.blocksRaycasts = TrinketManager.Instance.GetTrinketSquadScreen().GetEnabled();
        }

        // In unpaused single player with no keyboard or mouse menu active, an open popup is
        // closed; the scale check skips the close while the box is fully shrunk.
        bool _unhighlightTrinkets = (Singleton<PauseManager>.Instance.Paused == false && Singleton<MainManager>.Instance.CheckIfLocalSinglePlayer() == true && !Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActiveMenu());
        if (highlightedTrinketInfo != TrinketType.BLANK && (trinketSquadScreen.GetEnabled() == false || _unhighlightTrinkets) && highlightedTrinketBox.localScale != Vector3.zero)
        {
            SetHighlightedTrinketInfo(TrinketType.BLANK, Vector2.zero, TrinketHighlightPointType.Blank);
        }

        CoolFunctions.DisplayCanvasGroup(trinketScreenCanvasGroup, !_display, true);
    }

    private IEnumerator SlowUpdate()
    {
        while (true)
        {
            yield return CoolFunctions.GetWaitReal(0.25f);

            // The index falls back to 0 when there is no local game player, for example when
            // GameManager.Instance is null.
            int _statIndex = 0;
            if (Singleton<MainManager>.Instance.CheckIfLocalMultiplayer())
            {
                _statIndex = Singleton<MainManager>.Instance.GetLocalRoomPlayer().GetPlayerIndex(Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl());
            }
            else if (GameManager.Instance != null && GameManager.Instance.GetLocalGamePlayer() != null)
            {
                _statIndex = GameManager.Instance.GetLocalGamePlayer().GetStatIndex();
            }

            RefreshTrinketHudDisplay(_statIndex);
        }
    }

    /* ========================= EVENT METHODS ========================= */

    public void RefreshTrinketHudDisplay(int _playerIndex)
    {
        bool _add = false;
        // A rebuild happens on a new player index, or when the trinket list's length differs from
        // trinketsObtained. With [A, B, A], both counts are 3 after a rebuild, so later ticks do
        // nothing until a trinket is gained or lost.
        if (playerIndexHud != _playerIndex || TrinketManager.Instance.GetPlayerTrinkets(_playerIndex).Count != trinketsObtained.Count)
        {
            playerIndexHud = _playerIndex;
            
            // Icons are unspawned and trinketsObtained is emptied first, so the loop below
            // rebuilds from scratch instead of patching.
            ResetTrinketHudDisplay();

            _add = true;
        }

        if (_add)
        {
            int _trinketCount = TrinketManager.Instance.GetTrinketTotalCount(playerIndexHud);
            for (int i = 0; i < _trinketCount; i++)
            {
                TrinketContentObject _trinket = Singleton<ContentManager>.Instance.GetTrinketOfType(TrinketManager.Instance.GetPlayerTrinkets(playerIndexHud)[i]);
                // Tracing [A, B, A]: A spawns a display at count 1, B spawns another, and the
                // second A raises the first display to 2.
                if (trinketsObtained.Contains(_trinket.Trinket) == false)
                {
                    //add new trinket display
                    HudAddTrinket(_trinket);
                }
                else
                {
                    //stack current trinket display
                    HudStackTrinket(_trinket.Trinket);
                }
                // Each trinket is added in both branches, duplicates too, which keeps
                // trinketsObtained.Count equal to the player's list length for the rebuild test.
                trinketsObtained.Add(_trinket.Trinket);
            }
        }
    }

    private void HudAddTrinket(TrinketContentObject _trinket)
    {
        TrinketObtainedDisplayController _trinketDisplay = PoolManager.Instance.GetTrinketObtainedDisplayPool().Spawn().GetComponent<TrinketObtainedDisplayController>();
        _trinketDisplay.SetCount(1);
        _trinketDisplay.SetTrinketContent(_trinket);
        _trinketDisplay.SetTransformParent(trinketHudDisplayParent);
        _trinketDisplay.SetImage(_trinket.Icon);
        _trinketDisplay.SetTrinketScreen(this);
        _trinketDisplay.SetHighlightPointType(TrinketHighlightPointType.NotSquad);

        trinketsObtainedDisplays.Add(_trinketDisplay);
    }

    private void HudStackTrinket(TrinketType _trinket)
    {
        for (int i = 0; i < trinketsObtainedDisplays.Count; i++)
        {
            // Only the first display of the type is incremented; HudAddTrinket creates at most one
            // display per type between resets.
            if (trinketsObtainedDisplays[i].GetTrinketContent().Trinket == _trinket)
            {
                trinketsObtainedDisplays[i].IncrementCount();
                return;
            }
        }
    }

    /* ========================= REFRESH METHODS ========================= */

    protected override void ResetTrinketHudDisplay()
    {
        base.ResetTrinketHudDisplay();

        // The list is cleared after the base unspawns the icons, so the obtained list and the
        // display list stay in step.
        trinketsObtained = new List<TrinketType>();
    }

    /* ========================= HIGHLIGHT METHODS ========================= */

    public override void SetHighlightedTrinketInfo(TrinketType _trinketType, Vector2 _pos, TrinketHighlightPointType _squadPointType)
    {
        highlightPointType = _squadPointType;
        // Blank leaves the box under its current parent; only Squad and NotSquad move it.
        switch (_squadPointType)
        {
            case TrinketHighlightPointType.Squad:
                highlightedTrinketBox.SetParent(highlightedTrinketSquadPoint);
                break;

            case TrinketHighlightPointType.NotSquad:
                highlightedTrinketBox.SetParent(highlightedTrinketPausePoint);
                break;
        }

        // Zeroing the local position after reparenting places the box exactly on the chosen
        // anchor.
        highlightedTrinketBox.localPosition = Vector3.zero;

        base.SetHighlightedTrinketInfo(_trinketType, _pos, _squadPointType);
    }
}
