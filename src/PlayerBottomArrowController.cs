// Small arrow hook that adjusts its visuals based on passed in information

using UnityEngine;

/// <summary>
/// Class that handles the small arrow that visually displays player and weapon direction on the UI during gameplay
/// </summary>
public class PlayerBottomArrowController : MonoBehaviour
{
    [Header("References")]

    [SerializeField]
    private CanvasGroup arrowCanvasGroup = null;

    [SerializeField]
    private Transform arrowFrontTrans = null;

    [SerializeField]
    private Transform arrowBackTrans = null;

    [Header("Values")]

    [SerializeField]
    private float scaleSpeed = 2f;

    [SerializeField]
    private float minScale = 0.6f;

    [SerializeField]
    private float maxScale = 1.1f;

    // Components
    private UnityEngine.UI.Image arrowFrontImage = null;
    private Transform trans = null;

    void Start()
    {
        // Store components
        trans = transform;
        // The front arrow must carry an Image, or coloring fails.
        arrowFrontImage = arrowFrontTrans.GetComponent<UnityEngine.UI.Image>();
    }

    // Pulse the scale
    void Update()
    {
        // PingPong runs between 0 and maxScale - minScale, so the scale swings 0.6 to 1.1 with the
        // defaults; 0.5 range at speed 2 gives a half cycle of 0.25 s.
        float _pulse = Mathf.PingPong(Time.time * scaleSpeed, maxScale - minScale);
        trans.localScale = Vector3.one * (minScale + _pulse);
    }

    /// <summary>
    /// Get this arrow's canvas group
    /// </summary>
    /// <returns></returns>
    public CanvasGroup GetCanvasGroup()
    {
        return arrowCanvasGroup;
    }

    /// <summary>
    /// Set the color of the front arrow (used for player identification)
    /// </summary>
    /// <param name="_color"></param>
    public void SetFrontArrowColor(Color _color)
    {
        arrowFrontImage.color = _color;
    }

    /// <summary>
    /// Set the arrow angle 
    /// </summary>
    /// <param name="_angle"></param>
    public void SetArrowAngle(float _angle)
    {
        // Front and back rotate together around Z only, so they always point the same way.
        arrowFrontTrans.localEulerAngles = new Vector3(0, 0, _angle);
        arrowBackTrans.localEulerAngles = new Vector3(0, 0, _angle);
    }
}
