/*
 * Draws a warning line before a shot. The line grows to a target width and fades in its color,
 * stays, then shrinks and fades out before returning itself to its pool. Set the color, angle and
 * width before CallFadeAndGrow, which starts the show tweens and a coroutine that runs the hide
 * phase.
 */
using System.Collections;
using DG.Tweening;
using JamesFrowen.Spawning;
using UnityEngine;

public class ShootWarningLineController : MonoBehaviour
{
    [Header("Tweening")]
    [SerializeField] private Ease showEase;
    [SerializeField] private Ease hideEase;
    [SerializeField] private float showTime = 0.25f;
    [SerializeField] private float hideTime = 0.25f;

    private LineRenderer lineRenderer;
    private PrefabPoolBehaviour poolBehav;
    private Transform trans;

    /// <summary>
    /// Stays clear until SetColor runs, so a line with no color set animates invisibly.
    /// </summary>
    private Color2 lineColor = new Color2(Color.clear, Color.clear);
    private Color2 clearColor = new Color2(Color.clear, Color.clear);

    private float fullWidth;

    void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        poolBehav = GetComponent<PrefabPoolBehaviour>();
        trans = transform;
    }

    public void SetColor(Color _color)
    {
        lineColor = new Color2(_color, _color);
    }

    public void SetWidth(float _width)
    {
        lineRenderer.startWidth = _width;
        lineRenderer.endWidth = _width;
    }

    public void SetAngle(float _angle)
    {
        trans.localEulerAngles = new Vector3(0, 0, _angle);
    }

    public void CallFadeAndGrow(float _stayTime , float _targetWidth)
    {
        // Stops earlier tweens on the line so a repeat call does not fight them.
        lineRenderer.DOKill();

        SetWidth(0);
        fullWidth = _targetWidth;
        lineRenderer.DOSetWidth(_targetWidth, showTime);
        // The color fades in over a quarter of showTime, so with 0.25 it is fully visible after
        // about 0.06 s while the width keeps growing.
        lineRenderer.DOColor(clearColor, lineColor, showTime * 0.25f)
            .SetEase(showEase);

        // Waits out the grow phase plus the stay, for example 1 + 0.25 = 1.25 s.
        StartCoroutine(Fade(_stayTime + showTime));
    }

    private IEnumerator Fade(float _time)
    {
        yield return CoolFunctions.GetWait(_time);
        lineRenderer.DOKill();
        // Snaps to full width in case the grow tween was cut short, so the shrink always starts
        // from the target.
        SetWidth(fullWidth);
        lineRenderer.DOSetWidth(0, hideTime);
        // The color runs 1.5 times longer than the width shrink, so the unspawn happens after the
        // line is already zero width.
        lineRenderer.DOColor(lineColor, clearColor, hideTime * 1.5f)
            .SetEase(hideEase).OnComplete(PoolDestroySelf);
    }

    public void PoolDestroySelf()
    {
        poolBehav.Unspawn();
    }
}
