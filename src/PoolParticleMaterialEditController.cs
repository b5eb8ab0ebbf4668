/*
 * Particle controller for pooled objects: it caches the pool component in Awake so that Unspawn
 * can return the object to its pool.
 */
using JamesFrowen.Spawning;
using UnityEngine;

public class PoolParticleMaterialEditController : ParticleMaterialEditController
{
    private PrefabPoolBehaviour prefabBehav;

    /// <summary>
    /// Get neccesasry stuff
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        prefabBehav = GetComponent<PrefabPoolBehaviour>();
    }

    public void Unspawn()
    {
        prefabBehav.Unspawn();
    }

}
