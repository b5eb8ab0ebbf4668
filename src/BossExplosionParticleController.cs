using JamesFrowen.Spawning;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled boss explosion that loops its sounds until Deactivate unspawns it.
/// </summary>
public class BossExplosionParticleController : MonoBehaviour
{
    const float EXPLOSION_AUDIO_TIME = 0.25f;
    const float LIGHT_AUDIO_TIME = 0.40f;
    const float EXPLOSION_RADIUS_CLOSED_IN = 3.0f;

    [Header("References")]
    [SerializeField] private ParticleMaterialEditController explosionParticle = null;
    [SerializeField] private ParticleMaterialEditController lightParticle = null;

    [Header("Values")]
    [SerializeField] private FMODAudio audioExplosion = null;
    [SerializeField] private FMODAudio audioLight = null;
    private bool exploding = false;
    private PrefabPoolBehaviour poolBehav = null;
    private Transform trans = null;


    void Start()
    {
        poolBehav = GetComponent<PrefabPoolBehaviour>();
        trans = transform;
    }

    void Update()
    {
        if(gameObject.activeSelf)
        {
            // Kept pinned to its parent's origin every frame while active.
            trans.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Activate the explostion and make it wait before destroying
    /// </summary>
    /// <param name="_destroyTime"></param>
    public void ExplosionActivate(float _destroyTime)
    {
        // Must be set before the audio coroutines start, or their loops exit at once.
        exploding = true;
        StartCoroutine(Deactivate(_destroyTime));
        StartCoroutine(PlayExplosionAudio());
        explosionParticle.PlayParticle();
    }

    /// <summary>
    /// Play audio on repeat
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayExplosionAudio()
    {
        // Repeats every 0.25 s until Deactivate clears exploding.
        while(exploding)
        {
            audioExplosion.PlayOneShot();
            yield return CoolFunctions.GetWait(EXPLOSION_AUDIO_TIME);
        }
    }

    /// <summary>
    /// Close the explosion radius in
    /// </summary>
    public void CloseExplosionsIn()
    {
        explosionParticle.SetParticleSystemRadius(EXPLOSION_RADIUS_CLOSED_IN);
    }

    /// <summary>
    /// Function for the circle light at end of explosions
    /// </summary>
    public void LightActivate()
    {
        lightParticle.PlayParticle();
        // The light loop shares the exploding flag, so calling this after Deactivate finishes
        // plays the sound once only.
        StartCoroutine(PlayLightAudio());
    }

    /// <summary>
    /// Play audio on repeat
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayLightAudio()
    {
        while(exploding)
        {
            audioLight.PlayOneShot();
            yield return CoolFunctions.GetWait(LIGHT_AUDIO_TIME);
        }
    }

    /// <summary>
    /// Deactivate the particles in a set time
    /// </summary>
    /// <param name="_destroyTime"></param>
    /// <returns></returns>
    IEnumerator Deactivate(float _destroyTime)
    {
        // With a destroy time of 4 s: light stops at 3 s, explosion at 4 s, unspawn at 4.5 s.
        yield return CoolFunctions.GetWait(_destroyTime * 0.75f);

        lightParticle.StopParticle(ParticleSystemStopBehavior.StopEmitting);

        yield return CoolFunctions.GetWait(_destroyTime * 0.25f);

        explosionParticle.StopParticle(ParticleSystemStopBehavior.StopEmitting);
        
        // Extra half second lets emitted particles and the last sounds finish before the object
        // returns to the pool.
        yield return CoolFunctions.GetWait(0.5f);
        exploding = false;

        poolBehav.Unspawn();
    }
}
