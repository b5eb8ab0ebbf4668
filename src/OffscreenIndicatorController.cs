/*
 * Places an indicator image on the boundary between an off-screen object and the main camera. It
 * also rotates the image to point at the object. Activate, PlayerActivate or PingActivate must run
 * first, because ResetValues inside them sets the camera as target. LateUpdate decides visibility
 * and computes position and angle. Update then applies the stored angle and a scale that cancels
 * the parent's scale. As a result, rotation uses the angle set in the previous frame.
 */
using UnityEngine;

public class OffscreenIndicatorController : MonoBehaviour
{
    #region Variables

    [Header("References")]
    [SerializeField]
    private OffscreenIndicatorType offscreenType;
    [SerializeField]
    private Renderer renderObject;
    [SerializeField]
    private Transform masterParentTrans;
    [SerializeField]
    private LayerMask cameraLayer;

    [Header("Images")]
    [SerializeField]
    private Transform imageTrans;
    [SerializeField]
    private SpriteRenderer iconImage;
    [SerializeField]
    private SpriteRenderer backingImage;
    [SerializeField]
    private SpriteRenderer outlineImage;
    [SerializeField]
    private SpriteRenderer outOutlineImage;
    [SerializeField]
    private bool flipIcon;

    [Header("Values")]
    [SerializeField]
    private bool active = true;
    [SerializeField]
    private bool ableToShow = true;
    [SerializeField]
    private float maxScale = 0.1f;
    [SerializeField]
    private float raycastDistance = 50f;

    private Transform target;
    private Transform trans;
    private Transform iconTrans;

    private float angle;

    #endregion

    #region Start

    private void Awake()
    {
        trans = transform;
        iconTrans = iconImage.transform;
        ToggleReveal(false);
    }

    #endregion

    #region Update

    private void Update()
    {
        // The image frame turns with the angle while the icon counter-rotates by the same amount,
        // so the icon keeps its own orientation.
        imageTrans.localEulerAngles = new Vector3(0, 0, (angle + 90));
        iconTrans.localEulerAngles = new Vector3(0, 0, -(angle + 90));

        // Dividing by the parent's x scale keeps the world size near maxScale. Example: maxScale
        // 0.1 with a parent scale of 2 gives a local scale of 0.05.
        trans.localScale = (maxScale / masterParentTrans.localScale.x) * Vector3.one;

        if (flipIcon)
        {
            // Flips the icon when the angle's magnitude is below 90 or above 270 degrees, which is
            // when the target lies toward one horizontal side.
            iconImage.flipX = Mathf.Abs(angle) < 90f || Mathf.Abs(angle) > 270f;
        }
    }

    private void LateUpdate()
    {
        float extraYOffset = 0;
        if (offscreenType == OffscreenIndicatorType.Player)
        {
            // Player indicators pass an extra vertical offset of 1 into the play-space check.
            extraYOffset = 1;
        }

        // Renderer.isVisible is false only when no camera renders the object. In that case the
        // indicator also needs a target, UI display turned on, a position inside the play space
        // and no biome event running.
        if (!renderObject.isVisible && ableToShow && target != null && OptionsManager.Instance.GetDisplayUI() && GameManager.Instance.CheckIfInPlaySpace(trans.position, extraYOffset) && GameManager.Instance.GetCurrentBiomeEventType() == BiomeEventType.None)
        {
            if (!active)
            {
                ToggleReveal(true);
            }

            Vector2 targetDir = target.position - trans.position;
            // Casts from the object toward the camera. The image is placed where the ray first
            // hits a collider on cameraLayer. If nothing is hit within raycastDistance, position
            // and angle keep their last values.
            RaycastHit2D hit = Physics2D.Raycast(trans.position, targetDir, raycastDistance, cameraLayer);
            if (hit.collider != null)
            {
                SetPosition(hit.point);
                SetAngle(CoolFunctions.GetAngleBetweenTwoPoints(target.position, trans.position));
            }
        }
        else
        {
            if (active)
            {
                ToggleReveal(false);
            }
        }
    }
    #endregion

    #region Start/Hide Methods


    /// <summary>
    /// Toggles only the sprite renderers, not the GameObject, so Update and LateUpdate keep running
    /// while the indicator is hidden.
    /// </summary>
    public void ToggleReveal(bool _on)
    {
        active = _on;

        iconImage.enabled = _on;
        backingImage.enabled = _on;
        outlineImage.enabled = _on;
        outOutlineImage.enabled = _on;
    }

    #endregion

    #region Set Methods

    private void SetPosition(Vector2 _posGoto)
    {
        imageTrans.position = _posGoto;
    }

    private void SetAngle(float _angleGoto)
    {
        angle = _angleGoto;
    }

    public void Activate(OffscreenIndicatorType _offscreenType)
    {
        ResetValues();

        offscreenType = _offscreenType;

        if (offscreenType == OffscreenIndicatorType.Skull)
        {
            // Skull outlines take the shared UI colour.
            outlineImage.color = MainManager.Instance.GetUIColor();
        }
        else if (offscreenType == OffscreenIndicatorType.Egg)
        {
            // Egg indicators are allowed to show as soon as they are activated.
            SetAbleToShow(true);
        }
    }

    public void PlayerActivate(Sprite _sprite)
    {
        ResetValues();

        offscreenType = OffscreenIndicatorType.Player;

        SetIconImage(_sprite);
    }

    public void PingActivate(Sprite _sprite, Color _pingColor)
    {
        ResetValues();

        SetAbleToShow(true);

        offscreenType = OffscreenIndicatorType.Ping;

        SetIconImage(_sprite);

        iconImage.color = _pingColor;
    }

    private void ResetValues()
    {
        ToggleReveal(false);
        // Targets the main camera, which gives LateUpdate a non-null target to cast toward.
        target = GameManager.Instance.GetMainCamera().transform;
    }

    public void SetAbleToShow(bool _on)
    {
        ableToShow = _on;
    }


    public void SetIconImage(Sprite _sprite)
    {
        iconImage.sprite = _sprite;
    }
    #endregion
}
