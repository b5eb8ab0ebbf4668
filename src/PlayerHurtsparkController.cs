/*
 * Plays a coloured hurt flash. CallHurt picks the colour and tints both the particles and a circle
 * sprite. A coroutine then plays the particles, speeds them up in six steps over half a second,
 * and fades the circle out from the fourth step on. At the end it resets the speed and stops
 * emitting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PlayerHurtsparkController : ParticleMaterialEditController
{
    const float HURT_SPARK_TIME = 0.5f;

    const float HURT_SPEED_BUFF = 1.5f;
    const int SPEED_UP_COUNT = 6;

    [Header("References")]
    [SerializeField] private SpriteRenderer hurtSparkCircle = null;

    [Header("Tweening")]
    [SerializeField] private DG.Tweening.Ease fadeEase = DG.Tweening.Ease.Unset;
    [SerializeField] private float fadeTime = 0.25f;

    private Color characterColor = Color.white;
    private Color hurtColor = Color.white;
    private bool hurtCircleFade = false;

    public void SetCharacterColor(Color _color)
    {
        characterColor = _color;
    }

    public void CallHurt(Color _color)
    {
        // A fully transparent colour is taken as no colour given, so the stored character colour
        // is used instead.
        if(_color.a == 0.0f)
        {
            _color = characterColor;
        }
        
        // Clearing the flag lets this hurt start its own fade even if an earlier hurt already
        // faded the circle.
        hurtCircleFade = false;
        hurtColor = _color;
        hurtSparkCircle.color = hurtColor;
        SetParticleSystemColor(hurtColor);

        StartCoroutine(HurtAnimation());
    }

    IEnumerator HurtAnimation()
    {
        PlayParticle();
        hurtSparkCircle.enabled = true;
        for(int i = 0; i < SPEED_UP_COUNT; i++)
        {
            // Each step waits 0.5 / 6 ≈ 0.083 s and multiplies the speed by 1.5, so after six
            // steps it is about 1.5^6 ≈ 11.4 times its starting value.
            yield return CoolFunctions.GetWait(HURT_SPARK_TIME / SPEED_UP_COUNT);

            SpeedUpParticles(HURT_SPEED_BUFF);

            // Integer division gives 6 / 2 = 3, so steps 3, 4 and 5 call the fade.
            if(i >= SPEED_UP_COUNT / 2)
            {
                FadeHurtSparkCircle();
            }
        }
        ResetParticleSpeed();

        StopParticle(ParticleSystemStopBehavior.StopEmitting);
    }

    /// <summary>
    /// Set the hurt spark circle to fade
    /// </summary>
    void FadeHurtSparkCircle()
    {
        // The flag lets only the first call per hurt start the fade; the later loop steps pass
        // through.
        if(!hurtCircleFade)
        {
            hurtCircleFade = true;
            hurtSparkCircle.DOKill();

            hurtSparkCircle.color = hurtColor;
            hurtSparkCircle.DOFade(0.0f, fadeTime).SetEase(fadeEase).OnComplete(() => 
            {
                hurtSparkCircle.enabled = false; 
            });
        }
    }
}
