/*
 * Sets the hub kraken statue sprite from the player's kraken swarm wins. Demo and showcase modes
 * skip the refresh in Start.
 */
using UnityEngine;

public class HubKrakenStatueController : MonoBehaviour {
    [Header("References")]
    [SerializeField] private Sprite[] statueSprites;

    private SpriteRenderer sr;

    private void Start() {
        sr = GetComponent<SpriteRenderer>();
        if (!MainManager.Instance.GetDemoOrShowcase()) {
            RefreshStatue();
        }
    }

    public void RefreshStatue() {
        // Wins are capped at index 4; 2 wins shows sprite 2, and 7 wins without the super kraken
        // shows sprite 4, while with it the last sprite is shown.
        int krakenWins = Mathf.Min(StatsManager.Instance.GetKrakenSwarmWins(), 4);
        if (StatsManager.Instance.GetKrakenSwarmWins() >= 5 && StatsManager.Instance.GetBeatSuperKraken()) {
            krakenWins = statueSprites.Length - 1;
        }
        sr.sprite = statueSprites[krakenWins];
    }
}
