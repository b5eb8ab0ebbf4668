/*
 * Inspector-set values for a DOTween in-then-out effect: three values, an ease for each direction,
 * in, delay and out times, and X and Y toggles.
 */
using DG.Tweening;
using UnityEngine;


[System.Serializable]
public class TweenInOut
{
    public bool active;
    public bool effectX;
    public bool effectY;

    [Header("Scale")]
    public float valueStart;
    public float valueGo;
    public float valueEnd;

    [Header("Ease")]
    public Ease inEase;
    public Ease outEase;

    [Header("Time")]
    public float inTime = 0.25f;
    public float delayTime = 0.5f;
    public float outTime = 0.25f;
}
