/*
 * Shows an emote loadout panel. Each slot's sprite is set by index, and only one highlight is
 * visible at a time. The whole panel is shown or hidden through the CanvasGroup that Awake takes
 * from the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using Torrolin.Works;

public class EmoteLoadoutController : MonoBehaviour
{
    [Header("Images")]
    [SerializeField]
    private Image[] emoteImages = new Image[5];

    [SerializeField]
    private Image[] emoteHighlights = new Image[5];

    private CanvasGroup cg = null;

    private void Awake()
    {
        cg = GetComponent<CanvasGroup>();
    }

    public void SetEmoteImage(int _emoteSpot, Sprite _sprite)
    {
        // The spot must be a valid index into emoteImages, which holds five entries by default.
        emoteImages[_emoteSpot].sprite = _sprite;
    }

    public void SetEmoteHighlight(int _highlightIndex)
    {
        // The highlight at the given index turns white and every other highlight is cleared. An
        // index outside the array, such as -1, clears them all.
        for (int i = 0; i < emoteHighlights.Length; i++)
        {
            if (_highlightIndex == i)
            {
                emoteHighlights[i].color = Color.white;
            }
            else
            {
                emoteHighlights[i].color = Color.clear;
            }
        }
    }

    public void DisplayCanvasGroup(bool _on)
    {
        CoolFunctions.DisplayCanvasGroup(cg, _on, true);
    }
}
