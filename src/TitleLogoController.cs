/*
 * Bobs a UI element up and down along a sine wave around the anchored position it had in Awake.
 */
using UnityEngine;

public class TitleLogoController : MonoBehaviour
{
    [SerializeField] private float freq;
    [SerializeField] private float amp;

    private RectTransform rectTrans;
    private Vector2 startPos = Vector2.zero;

    private void Awake() {
        this.rectTrans = GetComponent<RectTransform>();
        this.startPos = rectTrans.anchoredPosition;
    }

    private void Update() {
        // The offset is sin(time × freq) × amp, so y swings between startPos.y − amp and
        // startPos.y + amp while x stays fixed. For example, amp 10 gives ±10 units.
        rectTrans.anchoredPosition = new Vector2(startPos.x, startPos.y + Mathf.Sin(Time.time * freq) * amp);
    }
}
