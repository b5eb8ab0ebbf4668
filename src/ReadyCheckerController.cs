/*
 * Shows which players in a multiplayer match have readied up for a retry, using a fixed set of
 * slots. Setup must run first: it shows or hides the canvas group depending on single player,
 * turns on a slot for each real player and sets its icon from that player's skin, then sets the
 * setup flag. A coroutine started in Start polls every 0.05 seconds and does nothing until that
 * flag is set. After that it repeats the same visibility pass and updates each slot's checkmark
 * from the player's retry-ready state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReadyCheckerController : MonoBehaviour
{
    /// <summary>
    /// Slots are matched to players by index, and the array length bounds every loop, so players
    /// past the last slot are never shown.
    /// </summary>
    [Header("References")]
    [SerializeField] private ReadyCheckerStruct[] readyPlayers = new ReadyCheckerStruct[4];

    private bool setup;
    private CanvasGroup cg;

    private void Start() {
        this.cg = GetComponent<CanvasGroup>();

        StartCoroutine(SlowUpdate());
    }

    private IEnumerator SlowUpdate() {
        // Loops until Unity stops the coroutine along with its object.
        while(true) {
            yield return CoolFunctions.GetWait(0.05f);

            if (this.setup) {
                if (GameManager.Instance.IsSinglePlayer()) {
                    CoolFunctions.DisplayCanvasGroup(this.cg, false, false);
                }
                else {
                    CoolFunctions.DisplayCanvasGroup(this.cg, true, false);

                    for(int i = 0; i < this.readyPlayers.Length; ++i) {
                        // Slot i is filled only when more than i real players exist. For example,
                        // with 2 players, slots 2 and 3 are deactivated. A null player leaves its
                        // slot as it was, and this poll never reactivates a slot; only Setup does
                        // that.
                        if (GameManager.Instance.GetRealGamePlayersCount() > i) {
                            GamePlayer gp = GameManager.Instance.TryGetGamePlayer(i);

                            if (gp != null) {
                                // The checkmark tracks retry readiness on every poll. The icon is
                                // also reapplied, so a skin change shows up within 0.05 seconds.
                                this.readyPlayers[i].Checkmark.enabled = gp.GetRetryReadyUp();
                                this.readyPlayers[i].Icon.sprite = gp.GetSkinContentObject().Icon;
                            }
                        }
                        else {
                            this.readyPlayers[i].ReadyObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Must be called before the poll does anything, since it sets the setup flag last.
    /// </summary>
    public void Setup() {
        if (GameManager.Instance.IsSinglePlayer()) {
            CoolFunctions.DisplayCanvasGroup(this.cg, false, false);
        }
        else {
            CoolFunctions.DisplayCanvasGroup(this.cg, true, false);

            for(int i = 0; i < this.readyPlayers.Length; ++i) {
                if (GameManager.Instance.GetRealGamePlayersCount() > i) {
                    GamePlayer gp = GameManager.Instance.TryGetGamePlayer(i);

                    if (gp != null) {
                        this.readyPlayers[i].ReadyObject.SetActive(true);
                        this.readyPlayers[i].Icon.sprite = gp.GetSkinContentObject().Icon;
                    }
                }
                else {
                    this.readyPlayers[i].ReadyObject.SetActive(false);
                }
            }
        }

        this.setup = true;
    }
}
