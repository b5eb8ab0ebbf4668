/*
 * Soul drop that fades in from transparent and only becomes collectable when the fade finishes,
 * then drifts with the wind. A coroutine started in Activate unspawns it when no local ghost
 * player exists. Unspawn stops that coroutine, and PickedUp plays its sound before calling
 * Unspawn.
 */
using System.Collections;
using DG.Tweening;
using Mirror;
using UnityEngine;

public class PickupSoulController : LocalPickupDropController
{
    #region Variables

    [Header("Soul Values")]
    [SerializeField]
    private TrailRenderer trailRenderer = default;
    [SerializeField]
    private float fadeInTime = 1f;
    [SerializeField]
    private Ease fadeInEase = default;

    [Header("Audio")]
    [SerializeField]
    private FMODAudio audioSpawn = default;
    [SerializeField]
    private FMODAudio audioPickup = default;

    private Coroutine ghostCheckerCoroutine;

    #endregion

    public override void Activate()
    {
        base.Activate();

        // The drop stays unavailable until the DOFade tween completes, so it cannot be picked up
        // mid fade; with fadeInTime 1 that takes one second.
        SetAvailable(false);
        trailRenderer.enabled = true;

        audioSpawn.PlaySpacialInstance(trans);

        sr.color = CoolFunctions.ChangeColorAlpha(Color.white, 0f);
        sr.DOFade(1f, fadeInTime).SetEase(fadeInEase).OnComplete(() => {
            SetAvailable(true);
        });

        setup = true;

        ghostCheckerCoroutine = StartCoroutine(CheckForNoGhosts());
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (setup)
            MoveWithWind();   
    }

    private IEnumerator CheckForNoGhosts()
    {
        while (setup)
        {
            // This polls twice a second; setup is checked again after the wait, so the drop is not
            // unspawned if setup was cleared during the wait.
            yield return CoolFunctions.GetWait(.5f);

            if (setup)
                if (!GameManager.Instance.DoesLocalGhostPlayerExist())
                    Unspawn();
        }
    }

    public override bool GetAvailable()
    {
        return available;
    }

    public override void Unspawn()
    {
        trailRenderer.enabled = false;
        sr.color = CoolFunctions.ChangeColorAlpha(Color.white, 0f);
        ResetValues();

        // This stops the ghost poll so it does not keep running once the drop is back in the pool.
        StopCoroutine(ghostCheckerCoroutine);

        PoolDestroySelf(false);
    }

    public override void PickedUp()
    {
        audioPickup.PlayOneShot();
        Unspawn();
    }
}
