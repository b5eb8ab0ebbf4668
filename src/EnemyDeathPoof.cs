/*
 * Plays a spinning death puff: Activate sets its scale and sprite visibility and starts a
 * coroutine that waits 0.75 seconds, then fades the sprite out, while Update keeps it rotating.
 * ResetValues undoes the rotation and the fade.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class EnemyDeathPoof : MonoBehaviour
{
    [Header("Tweens")]
    [SerializeField] private Ease fadeEase = Ease.OutBack;
    [SerializeField] private float fadeTime = 0.5f;

    private bool spriteOn = true;
    private SpriteRenderer sr;
    private Transform trans;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        trans = transform;
    }

    private void Update()
    {
        // Spins 4 degrees per second about z, independent of frame rate.
        trans.localEulerAngles += new Vector3(0, 0, Time.deltaTime * 4);
    }

    private IEnumerator FadeAway()
    {
        yield return CoolFunctions.GetWait(0.75f);

        if (spriteOn)
        {
            sr.DOKill();
            sr.DOFade(0, fadeTime).SetEase(fadeEase);
        }
    }

    public void Activate(float _scale, bool _spriteOn)
    {
        spriteOn = _spriteOn;
        sr.enabled = spriteOn;

        trans.localScale = Vector3.one * _scale;

        StartCoroutine(FadeAway());
    }

    public void ResetValues()
    {
        trans.localEulerAngles = Vector3.zero;
        // White at full alpha undoes the fade to alpha 0.
        sr.color = Color.white;
    }
}
