/*
 * A title screen popup whose Proceed starts a game of the stored type on the stored title screen,
 * when one was given, and then closes like any message popup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;

public class TitleMessagePopupController : MessagePopupController {
    TitleScreenController titleScreenRef;
    StartGameType startGameType;

    public void Proceed() {
        if (titleScreenRef != null) {
            titleScreenRef.StartGame(startGameType);
        }

        Close();
    }

    public void TitleSetup(TitleScreenController _titleScreen, StartGameType _startGameType, string _message) {
        titleScreenRef = _titleScreen;
        startGameType = _startGameType;
        text.text = _message;
    }
}
