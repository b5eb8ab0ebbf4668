/*
 * Places a UI element at the parent's current parallax offset times its own multiplier, so layers
 * with different multipliers move by different amounts.
 */
using UnityEngine;
using DG.Tweening;

public class TitleParallaxElement : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private TitleParallaxParent titleParent;

    [Header("Values")]
    [SerializeField] private float parallaxMultiplier;

    private RectTransform rectTrans;

    private void Awake() {
        this.rectTrans = GetComponent<RectTransform>();
    }

    private void Update() {
        // The position is overwritten each frame, so any other write to anchoredPosition is lost,
        // and a multiplier of 0 pins the element at the origin.
        this.rectTrans.anchoredPosition = this.titleParent.GetPosition() * this.parallaxMultiplier;
    }
}
