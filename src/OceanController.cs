/*
 * Drives the camera's background water colour and, in a game scene, the wind-aligned visuals and
 * ocean prop spawning. A setup coroutine polls every 0.2 s until GameManager or HubManager exists
 * and picks Game or Hub mode; until then Update does nothing. In either mode, a new MainManager
 * water colour is tweened onto the camera background. In Game mode the wave spawner and wind
 * parent are rotated to the wind direction every frame. Game mode also starts an endless loop that
 * spawns random props of the current biome once the game has started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class OceanController : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private Color currentColor = Color.white;
    [SerializeField]
    private Transform waveSpawner = null;
    [SerializeField]
    private Transform windDirectionParent = null;
    [SerializeField]
    private EnemySpawnController enemySpawnController = null;

    [Header("Tweens")]
    [SerializeField]
    private Ease colorEase = Ease.OutBack;
    [SerializeField]
    private float colorTime = 0.75f;

    //private
    private OceanUpdateMode oceanUpdateMode = OceanUpdateMode.NotSetup;
    private Camera cam = null;

    private void Start()
    {
        cam = GetComponent<Camera>();

        currentColor = MainManager.Instance.GetWaterColor();

        StartCoroutine(TrySetup());
    }

    private void Update()
    {
        if (oceanUpdateMode != OceanUpdateMode.NotSetup)
        {
            // currentColor holds the last target colour, so any difference means MainManager has a
            // new one.
            if (currentColor != MainManager.Instance.GetWaterColor())
                ChangeColor();

            if (oceanUpdateMode == OceanUpdateMode.Game)
            {
                waveSpawner.localEulerAngles = new Vector3(0, 0, GameManager.Instance.GetWindDirection());
                windDirectionParent.localEulerAngles = new Vector3(0, 0, GameManager.Instance.GetWindDirection());
            }
        }
    }

    private void ChangeColor()
    {
        // The running tween is killed and the background snapped to the old target, so the new
        // tween starts from a settled colour and not from halfway.
        cam.DOKill();
        cam.backgroundColor = currentColor;
        currentColor = MainManager.Instance.GetWaterColor();
        cam.DOColor(currentColor, colorTime).SetEase(colorEase);
    }

    IEnumerator TrySetup()
    {
        // GameManager is checked first, so Game mode wins if both managers exist.
        while (oceanUpdateMode == OceanUpdateMode.NotSetup)
        {
            if (GameManager.Instance != null)
            {
                oceanUpdateMode = OceanUpdateMode.Game;

                StartCoroutine(SpawnOceanProps());
            }
            else if (HubManager.Instance != null)
                oceanUpdateMode = OceanUpdateMode.Hub;

            yield return CoolFunctions.GetWait(0.2f);
        }
    }

    IEnumerator SpawnOceanProps()
    {
        yield return CoolFunctions.GetWait(0.5f);

        while (true)
        {
            // The wait uses the SpawnPropRate of whichever biome is current at each pass.
            yield return CoolFunctions.GetWait(GameManager.Instance.GetCurrentBiome().SpawnPropRate);

            // Biomes with an empty Props list spawn nothing but keep the loop polling.
            if (GameManager.Instance.GetCurrentBiome().Props.Count > 0)
            {
                if (GameManager.Instance.GetStartGame())
                {
                    Vector2 worldSpawnPos = enemySpawnController.GetWindApexSpawnTransform(2f).position;

                    // A prop is drawn uniformly from the biome's list and tagged with that biome,
                    // so it can remove itself once the biome changes.
                    PoolManager.Instance.GetOceanPropPool().Spawn(worldSpawnPos).GetComponent<OceanPropController>().Activate(
                        GameManager.Instance.GetCurrentBiome().Biome,
                        GameManager.Instance.GetCurrentBiome().Props[Random.Range(0,
                        GameManager.Instance.GetCurrentBiome().Props.Count)]);
                }
            }
        }
    }
}
