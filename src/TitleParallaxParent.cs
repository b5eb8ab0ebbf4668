/*
 * Makes a slowly wandering 2D offset for parallax layers. rawPos tweens toward a random point in
 * [-1, 1] on each axis, over a random time within minMaxTime.
 */
using UnityEngine;
using DG.Tweening;

public class TitleParallaxParent : MonoBehaviour
{
    [Header("Positions")]
    [SerializeField] private Vector2 minMaxTime = Vector2.zero;
    [SerializeField] private Vector2 offsets = Vector2.zero;
    [SerializeField, ReadOnly] private Vector2 rawPos = Vector2.zero;

    private void Start() {
        Move();
    }

    private void Move() {
        // OnComplete starts the next tween, so the motion chains with no end and with no pause
        // between legs.
        DOTween.To(() => rawPos, x => rawPos = x, new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)), Random.Range(this.minMaxTime.x, this.minMaxTime.y)).OnComplete(Move);
    }

    public Vector2 GetPosition() {
        // The component-wise product scales each axis on its own. For example, rawPos (0.5, -1)
        // with offsets (20, 10) gives (10, -10).
        return this.rawPos * this.offsets;
    }
}
