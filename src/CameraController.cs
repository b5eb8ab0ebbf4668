/*
 * Moves and zooms the camera each frame toward a target chosen by cameraTargetType, then clamps it
 * inside a bounded play area and adds decaying screen shake in LateUpdate. For players the camera
 * runs in one of two modes, picked by AdjustCameraMode: Perfect, used in local single player,
 * trails player one toward the cursor at a fixed zoom; Expand, used otherwise, centres on the
 * average of all focus points and zooms to fit them. AdjustCameraMode runs once at Awake and then
 * again on each pass of the SlowUpdate coroutine, so the mode and the haunted lantern count follow
 * changes in the player setup. The first live focus point becomes player one, and haunted lanterns
 * change the zoom in both modes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using Torrolin.Works;

public class CameraController : MonoBehaviour
{
    private const float BASE_ORTHO_SIZE = 7.5f;
    /// <summary>
    /// Each haunted lantern lowers the Expand-mode zoom floor by one unit, up to this many; with
    /// the default floor of 2.5 and two lanterns the floor becomes 0.5.
    /// </summary>
    private const float MAX_HAUNTED_LANTERN_VIEW_NERF = 4f;

    [Header("References")]
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private List<Transform> focusPoints = new List<Transform>();

    [Header("Tweening")]
    [SerializeField]
    private float positionLerpSpeed;
    [SerializeField]
    private float orthographicSizeLerpSpeed;

    [Header("Values")]
    [SerializeField]
    private float defaultOrthographicSize = 8.25f;
    [SerializeField]
    private float minOrthographicSize = 2.5f;
    [SerializeField]
    private float maxOrthographicSize = 7.5f;
    [SerializeField]
    private float extraOrthographicSize = 1f;
    [SerializeField]
    private CameraMode cameraMode;
    [SerializeField]
    private CameraTargetType cameraTargetType;
    [SerializeField]
    private Vector3 positionOffset = Vector3.zero;
    [SerializeField]
    protected float zoomSensitivity = 1.2f;
    [Range(0f, 1f)]
    private float shakeDecay = 0.9f;
    /// <summary>
    /// orthSize, widthOrthSize and camOrthBVal are working values of the Expand zoom, recomputed
    /// every frame and serialized so they can be watched in the Inspector.
    /// </summary>
    [SerializeField]
    private float orthSize;
    [SerializeField]
    private float widthOrthSize;
    [SerializeField]
    private float camOrthBVal;
    [SerializeField]
    private float cameraEdgeScale;
    [SerializeField]
    protected bool cameraLocked;

    /// <summary>
    /// Half-extents of the area the visible view is kept inside, centred on maxDistanceOffset;
    /// ClampLogic reads both.
    /// </summary>
    private Vector2 maxDistanceSize = new Vector2(20, 20);
    private Vector2 maxDistanceOffset = new Vector2(0, 0);

    /// <summary>
    /// Current shake radius in world units; raised by CameraShake and shrunk every LateUpdate.
    /// </summary>
    private float shakeAmount;

    /// <summary>
    /// Set through SetHauntedLanternCount in local single player, and read from the trinket squad
    /// count by AdjustCameraMode in every other case.
    /// </summary>
    private int hauntedLanternCount;

    private Transform trans;
    private EdgeCollider2D edgeCollider;
    private PixelPerfectCamera pixelPerfect;
    private Transform playerChestTrans;
    private Transform playerOneTrans;
    /// <summary>
    /// While true, Perfect mode stops following player one and the cursor.
    /// </summary>
    private bool playerOneInMenu;
    private Resolution currentResolution;

    // Awake is called when the script instance is being loaded
    private void Awake()
    {
        trans = transform;
        cam = GetComponent<Camera>();
        edgeCollider = GetComponent<EdgeCollider2D>();
        pixelPerfect = GetComponent<PixelPerfectCamera>();
        // Setup has to run after the component lookups, because AdjustCameraMode uses cam and
        // pixelPerfect and SetupEdgeColliders uses cam and edgeCollider.
        Setup();
    }

    private void Setup()
    {
        AdjustCameraMode();
        SetupEdgeColliders();

        StartCoroutine(SlowUpdate());
    }

    public Camera GetCamera()
    {
        return cam;
    }
    public Transform GetTransform()
    {
        return trans;
    }

    public CameraTargetType GetCameraTargetType()
    {
        return cameraTargetType;
    }

    public void SetCameraTargetType(CameraTargetType _targetType)
    {
        cameraTargetType = _targetType;
    }

    public void SetPlayerChestTrans(Transform _trans)
    {
        playerChestTrans = _trans;
    }

    public void SetPlayerOneInMenu(bool _on)
    {
        playerOneInMenu = _on;
    }

    public void SetMaxDistanceSize(Vector2 _maxDistanceSize)
    {
        maxDistanceSize = _maxDistanceSize;
    }

    public void SetMaxDistanceOffset(Vector2 _maxDistanceOffset)
    {
        maxDistanceOffset = _maxDistanceOffset;
    }

    public void SetPlayerOneTrans(Transform _playerOneTrans)
    {
        playerOneTrans = _playerOneTrans;
    }

    /// <summary>
    /// The call is ignored outside local single player, where AdjustCameraMode takes the count from
    /// the trinket manager instead.
    /// </summary>
    public void SetHauntedLanternCount(int _count)
    {
        // Just For Local Single Player
        if (Singleton<MainManager>.Instance.CheckIfLocalSinglePlayer())
        {
            hauntedLanternCount = _count;
        }
    }

    private void ShakeLogic()
    {
        // Adds a random offset of up to shakeAmount on each axis after this frame's follow and
        // clamp; the next Update's lerp pulls the camera back.
        trans.position += new Vector3(UnityEngine.Random.Range(-shakeAmount, shakeAmount), UnityEngine.Random.Range(-shakeAmount, shakeAmount));
        // Decay is geometric: a shake of 1 becomes 0.9, then 0.81, and is about 0.35 after ten
        // frames.
        shakeAmount *= shakeDecay;
    }

    public void CameraShake(float _amount)
    {
        // Taking the max keeps a weaker request from cutting short a stronger shake still running,
        // and the result is scaled by the player's screenshake option.
        shakeAmount = Mathf.Max(shakeAmount, _amount) * Singleton<OptionsManager>.Instance.GetScreenshake();
    }

    private void PlayerLogic()
    {
        // In Game Over, Ignore
        if (GameManager.Instance != null && GameManager.Instance.GetGameOver())
        {
            return;
        }

        // Not In Menu, Handle Player Zone Logic
        if (Singleton<PopupManager>.Instance.GetCurrentPopup() == null && !Singleton<MainManager>.Instance.GetInMenu() && !Singleton<PauseManager>.Instance.Paused)
        {
            #region One
            if (cameraMode == CameraMode.Perfect && playerOneTrans != null && !playerOneInMenu)
            {
                // Lerp Value
                bool lookBeyond = Singleton<InputHandlerManager>.Instance.GetInput_LookBeyond(0);
                // At this fraction the camera sits between player one and the cursor: 0.3 normally
                // and 0.5 while look-beyond is held with keyboard or mouse, or 0.15 and 1 (fully
                // at the cursor) without them.
                float lookLerp = lookBeyond ? 0.5f : 0.3f;
                if (!Singleton<InputHandlerManager>.Instance.GetKeyboardOrMouseActive(0))
                {
                    lookLerp = lookBeyond ? 1f : 0.15f;
                }

                // Get Lerp Position
                Vector3 _mousePos = new Vector3(Mathf.Clamp(Singleton<CursorManager>.Instance.GetCursor(0).GetPositionUI().x, 0, Screen.width), Mathf.Clamp(Singleton<CursorManager>.Instance.GetCursor(0).GetPositionUI().y, 0, Screen.height), 0);
                // The cursor is clamped to the screen before conversion; with lookLerp 0.3, a
                // player at (0,0) and a cursor at world (10,0) give a target of (3,0).
                Vector3 lookPosition = Vector3.Lerp(playerOneTrans.position, cam.ScreenToWorldPoint(_mousePos), lookLerp);

                // Default Camera Logic
                DefaultCameraLogic(lookPosition);
            }
            #endregion

            #region Expand
            // Expand mode centres on the focus points and zooms out so that all of them fit.
            if (cameraMode == CameraMode.Expand)
            {
                // No Focus Points
                if (focusPoints.Count <= 0 || focusPoints[0] == null)
                {

                }
                // Yes Focus Points
                else
                {
                    // Vars
                    Vector3 position = Vector3.zero;
                    Vector2 minPos;
                    Vector2 maxPos;

                    // Get Average Position
                    for (int i = 0; i < focusPoints.Count; i++)
                    {
                        // Focus Object Active
                        if (focusPoints[i] != null)
                        {
                            position += focusPoints[i].position;
                        }
                        // Focus Object Inactive, Remove It
                        else
                        {
                            focusPoints.RemoveAt(i);
                        }
                    }
                    // Averages the focus positions; points at (0,0) and (4,2) give a centre of
                    // (2,1).
                    position /= focusPoints.Count;

                    // Average Position Lerping
                    trans.position = Vector3.Lerp(trans.position, position + positionOffset, positionLerpSpeed * Time.deltaTime);

                    // Get Min And Max Distances
                    minPos = focusPoints[0].position;
                    maxPos = focusPoints[0].position;
                    // Builds the bounding box of the focus points, which drives the zoom below.
                    foreach (Transform point in focusPoints)
                    {
                        Vector2 checkPos = point.position;
                        if (minPos.x > checkPos.x)
                        {
                            minPos.x = checkPos.x;
                        }
                        if (minPos.y > checkPos.y)
                        {
                            minPos.y = checkPos.y;
                        }

                        if (maxPos.x < checkPos.x)
                        {
                            maxPos.x = checkPos.x;
                        }
                        if (maxPos.y < checkPos.y)
                        {
                            maxPos.y = checkPos.y;
                        }
                    }

                    // Handle Orthographic Value
                    orthSize = (maxPos.y - minPos.y) / zoomSensitivity;
                    // The width span is divided by the aspect ratio so it compares in height
                    // units. Example: a height span of 6 and a width span of 12, with sensitivity
                    // 1.2 and aspect 16:9, give 5 and 5.625, so the width wins at 5.625.
                    widthOrthSize = (maxPos.x - minPos.x) / zoomSensitivity;
                    widthOrthSize /= cam.aspect;
                    if (widthOrthSize > orthSize)
                    {
                        orthSize = widthOrthSize;
                    }

                    // Haunted Lantern Magic
                    float hauntedLanternBuff = 1f;
                    // With no lanterns the zoom floor stays at minOrthographicSize and the
                    // multiplier stays at 1.
                    float hauntedLanternNerf = minOrthographicSize;
                    if (hauntedLanternCount > 0)
                    {
                        // The lantern multiplier comes from TrinketManager.EquationHyperbolicDown
                        // with the lantern count and a factor of 0.075.
                        hauntedLanternBuff = TrinketManager.EquationHyperbolicDown(hauntedLanternCount, 0.075f, false);
                        hauntedLanternNerf -= Mathf.Min(hauntedLanternCount, MAX_HAUNTED_LANTERN_VIEW_NERF);
                    }

                    // Handle Camera Zoom Out Value w/ Denial
                    camOrthBVal = (orthSize + extraOrthographicSize) * hauntedLanternBuff;
                    // Continuing the example with extraOrthographicSize 1 and no lanterns: (5.625
                    // + 1) × 1 = 6.625, which lies inside [2.5, 7.5] and is kept.
                    camOrthBVal = Mathf.Clamp(camOrthBVal, hauntedLanternNerf, maxOrthographicSize);
                    // The size eases toward the target each frame rather than jumping to it.
                    cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, camOrthBVal, orthographicSizeLerpSpeed * Time.deltaTime);
                }
            }
            #endregion
        }
    }

    // Look At Chest Menu Logic
    private void LookAtChestMenuLogic()
    {
        if (playerChestTrans != null && playerOneTrans != null)
        {
            // Aims at the midpoint between player one and the open chest.
            DefaultCameraLogic(Vector3.Lerp(playerOneTrans.position, playerChestTrans.position, 0.5f));
        }
    }

    // Look At Top Spot Logic
    private void LookAtTopSpotLogic()
    {
        DefaultCameraLogic(GameManager.Instance.GetCameraLookAtTopPosition());
    }

    // Look At Boss Logic
    private void LookAtBossLogic()
    {
        // If there is no current boss, nothing is aimed at and the camera holds its place apart
        // from clamping.
        if (GameManager.Instance.GetCurrentBoss() != null)
        {
            DefaultCameraLogic(GameManager.Instance.GetCurrentBoss().GetCenterTransform().position);
        }
    }

    // Look At Boss Spawn Point Logic
    private void LookAtBossSpawnPointLogic()
    {
        DefaultCameraLogic(GameManager.Instance.GetEnemySpawnController().GetTopCenterBossSpawnPoint().position);
    }

    // Look At Hub Tutorial Logic
    private void LookAtHubTutorialLogic()
    {
        // Skips while a popup is open or there is no tour point, so the camera does not move
        // behind the popup.
        if (HubManager.Instance != null && HubManager.Instance.GetCurrentTutorialTourPoint() != null && Singleton<PopupManager>.Instance.GetCurrentPopup() == null)
        {
            DefaultCameraLogic(HubManager.Instance.GetCurrentTutorialTourPoint().position);
        }
    }

    // Look At Cutscene Spot Logic
    private void LookAtCutsceneSpotLogic()
    {
        if (HubManager.Instance != null && Singleton<CutsceneManager>.Instance.GetCutsceneCameraSpot() != null && Singleton<PopupManager>.Instance.GetCurrentPopup() == null)
        {
            DefaultCameraLogic(Singleton<CutsceneManager>.Instance.GetCutsceneCameraSpot().position);
        }
    }

    // Default Camera Logic
    private void DefaultCameraLogic(Vector3 _targetPos)
    {
        // Every fixed-target mode uses this smoothing: each frame the camera covers a
        // positionLerpSpeed × deltaTime fraction of the remaining distance to the offset target.
        trans.position = Vector3.Lerp(trans.position, _targetPos + positionOffset, positionLerpSpeed * Time.deltaTime);
    }

    // Add Focus Point
    public void AddFocusPoint(Transform _point)
    {
        // Duplicates are ignored so that a point is not counted twice in the average.
        if (!focusPoints.Contains(_point))
        {
            focusPoints.Add(_point);
        }
    }

    // Handling

    private void AdjustCameraMode()
    {
        int hauntedLantern = hauntedLanternCount;
        float hauntedLanternNerf = 1f;
        // Local Single, Use Perfect Cam
        if (Singleton<MainManager>.Instance.CheckIfLocalSinglePlayer())
        {
            // Use Haunted Lantern
            if (hauntedLantern > 0)
            {
                hauntedLanternNerf = TrinketManager.EquationHyperbolicDown(hauntedLantern, 0.15f, false);
            }

            cameraMode = CameraMode.Perfect;
            // Perfect mode sets the size directly, not by lerp, every time this runs; lanterns
            // scale it through EquationHyperbolicDown with a factor of 0.15.
            cam.orthographicSize = defaultOrthographicSize * hauntedLanternNerf;
        }
        // All Other Options Use Expand, Use Expand
        else
        {
            if (TrinketManager.Instance != null)
            {
                // The count is refreshed here only in multiplayer; without a TrinketManager the
                // previous value is kept.
                hauntedLanternCount = TrinketManager.Instance.GetTrinketSquadCount(TrinketType.HauntedLantern);
            }

            cameraMode = CameraMode.Expand;
        }
        // Pixel-perfect rendering is turned off in both modes.
        pixelPerfect.enabled = false;
    }

    private void ClampLogic()
    {
        float heightDistance = 2f * cam.orthographicSize;
        float widthDistance = heightDistance * cam.aspect;

        // Safe Biome H Value
        float safeBiomeHValue = 0f;
        if (GameManager.Instance != null && GameManager.Instance.IsSafeBiome())
        {
            safeBiomeHValue = maxDistanceSize.y * 0.65f;
        }

        // Keeps the whole view inside the area, not just its centre. Example: size 7.5 at 16:9
        // gives a view of 15 by about 26.7, so with half-extents of 20 and no offset x stays
        // within ±6.67 and y within ±12.5; in a safe biome the upper y bound rises by 13, to 25.5.
        trans.position = new Vector3(Mathf.Clamp(trans.position.x, -maxDistanceSize.x + (widthDistance / 2f) + maxDistanceOffset.x, maxDistanceSize.x - (widthDistance / 2f) + maxDistanceOffset.x), Mathf.Clamp(trans.position.y, -maxDistanceSize.y + (heightDistance / 2f) + maxDistanceOffset.y, maxDistanceSize.y - (heightDistance / 2f) + maxDistanceOffset.y + safeBiomeHValue), trans.position.z);
    }

    // Update is called once per frame
    private void Update()
    {
        // Runs before the target logic so that dead transforms are dropped and playerOneTrans is
        // refreshed before they are used.
        CheckToRemoveEmptyFocusPoints();
        switch (cameraTargetType)
        {
            case CameraTargetType.Players:
                {
                    PlayerLogic();
                    break;
                }
            case CameraTargetType.ChestMenu:
                {
                    LookAtChestMenuLogic();
                    break;
                }
            case CameraTargetType.TopSpot:
                {
                    LookAtTopSpotLogic();
                    break;
                }
            case CameraTargetType.Boss:
                {
                    LookAtBossLogic();
                    break;
                }
            case CameraTargetType.BossSpawnPoint:
                {
                    LookAtBossSpawnPointLogic();
                    break;
                }
            case CameraTargetType.HubTutorial:
                {
                    LookAtHubTutorialLogic();
                    break;
                }
            case CameraTargetType.CutsceneSpot:
                {
                    LookAtCutsceneSpotLogic();
                    break;
                }
        }

        // General Clamp Logic, INCLUDES SAFE BIOME CAM STUFF!!!
        ClampLogic();
    }

    private void LateUpdate()
    {
        // Runs after Update's follow and clamp, so a shake can briefly push the view past the
        // clamped bounds.
        ShakeLogic();
    }

    private IEnumerator SlowUpdate()
    {
        while (true)
        {
            // Each pass waits on CoolFunctions.GetWait(1) and then re-checks the camera mode.
            yield return CoolFunctions.GetWait(1);

            AdjustCameraMode();
        }
    }

    private void CheckToRemoveEmptyFocusPoints()
    {
        for (int i = 0; i < focusPoints.Count; i++)
        {
            if (focusPoints[i] == null)
            {
                focusPoints.RemoveAt(i);
            }
        }

        if (focusPoints.Count > 0 && focusPoints[0] != null)
        {
            // Whichever focus point is first in the list becomes the player-one transform used by
            // Perfect mode and the chest view.
            playerOneTrans = focusPoints[0];
        }
    }

    private void SetupEdgeColliders()
    {
        // Traces the four viewport corners from the top-right going counter-clockwise and repeats
        // the first one to close the loop. The points are computed only during Setup, so later
        // zoom changes do not resize the collider.
        Vector2[] edgeCenters = new Vector2[5];
        cameraEdgeScale = 1f; // With Walls

        // CornerCentersStuff
        edgeCenters[0] = cam.ViewportToWorldPoint(new Vector2(1f, 1f)) * cameraEdgeScale;
        edgeCenters[1] = cam.ViewportToWorldPoint(new Vector2(0f, 1f)) * cameraEdgeScale;
        edgeCenters[2] = cam.ViewportToWorldPoint(new Vector2(0f, 0f)) * cameraEdgeScale;
        edgeCenters[3] = cam.ViewportToWorldPoint(new Vector2(1f, 0f)) * cameraEdgeScale;
        edgeCenters[4] = edgeCenters[0];

        edgeCollider.points = edgeCenters;
    }
}
