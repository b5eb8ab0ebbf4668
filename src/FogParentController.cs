/*
 * Turns a biome's fog particles on and off with the game state. Once a GameManager instance
 * exists, each frame it starts the fog when the current biome matches, is not a safe biome and the
 * wave in biome differs from disableWaveIndex, and it stops emission when any of those fails.
 */
using UnityEngine;

public class FogParentController : MonoBehaviour {
    [SerializeField] private BiomeType biomeType = BiomeType.SeaOfTheDead;
    [SerializeField] private ParticleSystem fogParticleSystem;
    [SerializeField] private bool active;
    /// <summary>
    /// The default of -1 matches no wave unless WaveNumberInBiome is itself -1.
    /// </summary>
    [SerializeField] private int disableWaveIndex = -1;

    private bool setup = false;

    #region MonoBehaviour
    private void Start() {
        // TrySetup retries every 0.25 seconds until GameManager.Instance exists, so Update reads
        // no manager before then.
        Invoke("TrySetup", 0.25f);
    }
    private void Update() {
        if (setup) {
            if (active) {
                if (GameManager.Instance.GetCurrentBiome().Biome != biomeType || GameManager.Instance.IsSafeBiome() || disableWaveIndex == GameManager.Instance.WaveNumberInBiome) {
                    DisableFogs(false);
                    return;
                }
            }

            if (!active && GameManager.Instance.GetCurrentBiome().Biome == biomeType && !GameManager.Instance.IsSafeBiome() && disableWaveIndex != GameManager.Instance.WaveNumberInBiome) {
                DisableFogs(true);
            }
        }
    }
    #endregion

    #region Fog Logic
    /// <summary>
    /// Passing true plays the fog and false stops emission, and active records which, so Update
    /// only switches when the state changes.
    /// </summary>
    private void DisableFogs(bool _on) {
        active = _on;
        if (active) {
            fogParticleSystem.Play();
        } else {
            // StopEmitting lets the particles already alive finish instead of clearing them at
            // once.
            fogParticleSystem.Stop(false, ParticleSystemStopBehavior.StopEmitting);
        }
    }
    #endregion

    private void TrySetup() {
        if (GameManager.Instance != null) {
            setup = true;
        } else {
            Invoke("TrySetup", 0.25f);
        }
    }
}
