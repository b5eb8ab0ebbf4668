/*
 * Scrolls a cloud sprite's texture with the game's wind, and fades the cloud in or out depending
 * on whether the current biome matches its own. Start picks a random scroll origin and then polls
 * TrySetup every 0.25 seconds until GameManager exists; Update does nothing before that. The
 * active flag records the visible state, so each fade and each particle toggle fires once per
 * biome change.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class CloudController : MonoBehaviour
{
    [Header("Properties")]
    [SerializeField]
    private BiomeType biomeType;
    [SerializeField]
    private float speed = 8;
    [SerializeField]
    private float offset = 180;
    [SerializeField]
    private float fullAlpha = 0.2f;
    [SerializeField]
    private bool active;

    [Header("Objects")]
    [SerializeField]
    private ParticleSystem toggleParticle1;
    [SerializeField]
    private ParticleSystem toggleParticle2;

    [Header("Tweening")]
    [SerializeField]
    private float cloudAppearTime = 0.5f;
    [SerializeField]
    private float cloudDisappearTime = 0.5f;
    [SerializeField]
    private Ease cloudAppearEase;
    [SerializeField]
    private Ease cloudDisappearEase;

    private Material material;
    private SpriteRenderer sr;

    private Vector2 currentScroll;

    private bool setup = false;

    // Start is called before the first frame update
    private void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        // Reading sr.material gives this renderer its own material instance, so changing the
        // offset does not scroll other clouds that share the asset.
        material = sr.material;

        // A random start keeps clouds that share a texture from scrolling in lockstep.
        currentScroll = new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));

        Invoke("TrySetup", 0.25f);
    }

    // Update is called once per frame
    private void Update()
    {
        if (setup)
        {
            // Wind direction, with this cloud's angle offset, times speed and wind speed, scaled
            // by deltaTime for a frame-rate independent drift.
            currentScroll += GameManager.Instance.GetWindDirectionVector(offset) * (speed * GameManager.Instance.GetWindSpeed(true)) * Time.deltaTime;

            material.mainTextureOffset = currentScroll;

            // Disapppear
            if (active && GameManager.Instance.GetCurrentBiome().Biome != biomeType)
            {
                // A cloud that starts active outside its biome fades out on its first set-up
                // frame.
                active = false;
                sr.DOFade(0f, cloudDisappearTime).SetEase(cloudDisappearEase);
                ToggleObjects();
            }
            // Appear
            else if (!active && GameManager.Instance.GetCurrentBiome().Biome == biomeType)
            {
                active = true;
                sr.DOFade(fullAlpha, cloudAppearTime).SetEase(cloudAppearEase);
                ToggleObjects();
            }
        }
    }

    // Setup
    private void TrySetup()
    {
        if (GameManager.Instance != null)
        {
            setup = true;
        }
        else
        {
            // Tries again until GameManager exists.
            Invoke("TrySetup", 0.25f);
        }
    }

    // Handling

    private void ToggleObjects()
    {
        // Toggle Particle 1
        if (toggleParticle1 != null)
        {
            if (active)
            {
                toggleParticle1.Play();
            }
            else
            {
                // StopEmitting lets particles already in flight finish instead of vanishing.
                toggleParticle1.Stop(false, ParticleSystemStopBehavior.StopEmitting);
            }
        }

        // Toggle Particle 2
        if (toggleParticle2 != null)
        {
            if (active)
            {
                toggleParticle2.Play();
            }
            else
            {
                toggleParticle2.Stop(false, ParticleSystemStopBehavior.StopEmitting);
            }
        }
    }
}
