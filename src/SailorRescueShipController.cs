/*
 * Drives a rescue ship that crosses the scene to harpoon a sailor and then leaves, with tweens for
 * the ship and per-frame movement for the harpoon. The server calls Setup, which starts
 * ShipSceneEnter; when the entry tween finishes, an RPC sets harpoonOut on every client, and
 * Update then pulls the harpoon toward the sailor. SailorSecured or SailorFailure starts the
 * retract sequence, which clears harpoonOut so the harpoon drifts back, then calls ShipSceneLeave.
 * Only the server, and only while a sailor is set, hands out rewards and tweens the ship away.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Mirror;
using UnityEngine;
using TMPro;

public class SailorRescueShipController : NetworkBehaviour
{
    #region EasyTuneVariables
    [SerializeField] private float harpoonSpeed = 20f;

    [SerializeField] private float shipEnterTime = 0.25f;
    [SerializeField] private float shipLeaveTime = 0.25f;
    #endregion EasyTuneVariables

    #region HardCodedValues
    /// <summary>
    /// The ship waits at +70 on x, enters from -70 to 0, and leaves back to +70, so it always
    /// crosses left to right at height 8.
    /// </summary>
    const float DISTANCE_AWAY_X = 70f;
    const float DISTANCE_AWAY_Y = 8f;

    /// <summary>
    /// Return speed is this fraction of harpoonSpeed: with the default 20, the harpoon comes back
    /// at 15 units per second.
    /// </summary>
    const float HARPOON_RETRIEVE_SLOWER = 0.75f;
    const float HARPOON_TIME_RETRACT = 0.5f;
    const float HARPOON_TIME_LEAVE = 1.25f;
    #endregion HardCodedValues

    #region ReferenceVariables
    [Header("Values")]
    [SerializeField] private bool harpoonOut = false;

    [Header("References")]
    [SerializeField] private SpriteRenderer shipSR = null;
    [SerializeField] private Transform harpoonTrans = null;
    [SerializeField] private Transform harpoonReturnPoint = null;
    [SerializeField] private Transform harpoonEndPoint = null;
    [SerializeField] private LineRenderer harpoonLineRenderer = null;
    [SerializeField] private Transform rewardSpawnPoint = null;

    [SerializeField] private SailorController sailorToRescue = null;

    [Header("Tweening")]
    [SerializeField] private DG.Tweening.Ease shipEnterEase;
    [SerializeField] private DG.Tweening.Ease shipLeaveEase;
    #endregion ReferenceVariables

    #region Audio
    [Header("Audio")]
    [SerializeField] private FMODAudio audioHarpoonShoot = null;
    [SerializeField] private FMODAudio audioHarpoonRetract = null;
    [SerializeField] private FMODAudio audioHarpoonHit = null;
    [SerializeField] private FMODAudio audioSailorFanfare = null;
    [SerializeField] private FMODAudio audioShipWaterEnter = null;
    [SerializeField] private FMODAudio audioShipWaterLeave = null;
    #endregion Audio

    private Transform trans;

    #region UnityMethods
    // Start is called before the first frame update
    void Start()
    {
        trans = transform;
        // Parks the ship off to the right until ShipSceneEnter moves it.
        trans.position = new Vector3(DISTANCE_AWAY_X, DISTANCE_AWAY_Y, 0f);
    }

    void Update()
    {
        HarpoonLogic();
        CoolFunctions.SortingOrderUpdate(shipSR, trans.position.y);
    }

    /// <summary>
    /// Logic to drive the harpoon. Change function when harpoon system changes
    /// </summary>
    private void HarpoonLogic()
    {
        // Line ends are refreshed every frame, even with no sailor, so the rope follows both the
        // ship and the harpoon.
        harpoonLineRenderer.SetPosition(0, harpoonReturnPoint.position);
        harpoonLineRenderer.SetPosition(1, harpoonEndPoint.position);

        //safeguards
        if (sailorToRescue != null)
        {
            //harpoon out states
            if (harpoonOut)
            {
                // While the harpoon is out but the sailor is not Normal or is inactive, the
                // harpoon neither chases nor returns; it stays where it is.
                if (sailorToRescue.GetLivingState() == LivingState.Normal && sailorToRescue.gameObject.activeSelf)
                {
                    harpoonTrans.position = Vector2.MoveTowards(harpoonTrans.position, sailorToRescue.GetTransform().position, harpoonSpeed * Time.deltaTime);
                    // The angle is taken from the ship's position, not the harpoon's, so the
                    // harpoon points along the line from the ship to the sailor.
                    harpoonTrans.localEulerAngles = new Vector3(0f, 0f, CoolFunctions.GetAngleBetweenTwoPoints(trans.position, sailorToRescue.GetTransform().position));
                }
            }
            //harpoon not out - return slowly
            else
            {
                harpoonTrans.position = Vector2.MoveTowards(harpoonTrans.position, harpoonReturnPoint.position, harpoonSpeed * HARPOON_RETRIEVE_SLOWER * Time.deltaTime);
            }
        }
    }
    #endregion UnityMethods

    #region Get/Set
    public SailorController GetSailorToRescue()
    {
        return sailorToRescue;
    }

    /// <summary>
    /// Setup called from Server
    /// </summary>
    [Server]
    public void Setup()
    {
        ShipSceneEnter();
    }

    public void SetSailorToRescue(SailorController _sailor)
    {
        sailorToRescue = _sailor;
    }
    #endregion Get/Set

    #region HarpoonSystem
    public void SailorSecured()
    {
        StartCoroutine(RetractHarpoon(true));
    }

    public void SailorFailure()
    {
        if (harpoonOut)
        {
            StartCoroutine(RetractHarpoon(false));
        }
        else
        {
            sailorToRescue = null;
            ShipSceneLeave(false);
        }
    }
    #endregion HarpoonSystem

    #region MainShipSystem
    [Server]
    public void ShipSceneEnter()
    {
        // The ship jumps to the left edge before tweening, whatever its current position.
        audioShipWaterEnter.PlayOneShot();

        trans.position = new Vector3(-DISTANCE_AWAY_X, DISTANCE_AWAY_Y, 0f);
        trans.DOMoveX(0f, shipEnterTime).SetEase(shipEnterEase).OnComplete(
            delegate
            {
                // Starts the harpoon on all clients only after the ship has reached x = 0.
                RpcHarpoonSailor();
            });
    }

    [ClientRpc]
    private void RpcHarpoonSailor()
    {
        if (sailorToRescue != null)
        {
            // Runs on each client, so each adds one rescued sailor to its own stats when the
            // harpoon fires.
            GameStatsManager.Instance.AddSailorsRescued(1);

            audioHarpoonShoot.PlayOneShot();

            harpoonOut = true;
        }
    }

    /// <summary>
    /// Plays the hit sound, waits 0.5 s before the harpoon starts returning, then waits 1.25 s more
    /// before the ship leaves: 1.75 s in all.
    /// </summary>
    IEnumerator RetractHarpoon(bool _success)
    {
        audioHarpoonHit.PlayOneShot();

        yield return CoolFunctions.GetWait(HARPOON_TIME_RETRACT);

        harpoonOut = false;
        audioHarpoonRetract.PlayOneShot();

        yield return CoolFunctions.GetWait(HARPOON_TIME_LEAVE);

        ShipSceneLeave(_success);
    }

    public void ShipSceneLeave(bool _success)
    {
        // Clients and calls with no sailor set do nothing here, so the reward drop, RescueSuccess
        // and the exit tween happen once, on the server.
        if (isServer && sailorToRescue != null)
        {
            if (_success == true)
            {
                PoolManager.Instance.CmdSailorRescueDrops(sailorToRescue.GetSailorTrinketReward(), sailorToRescue.GetSailorBiomesTraveled(), rewardSpawnPoint.position);
                sailorToRescue.RescueSuccess();

                audioSailorFanfare.PlayOneShot();
            }

            audioShipWaterLeave.PlayOneShot();

            trans.DOMoveX(DISTANCE_AWAY_X, shipLeaveTime).SetEase(shipLeaveEase).OnComplete(
                delegate
                {
                    ShipEventEnd();
                });
        }
    }

    [Server]
    private void ShipEventEnd()
    {
    }
    #endregion MainShipSystem
}
