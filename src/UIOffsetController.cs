/*
 * Scrolls a UI image's texture by pushing an "_OffsetAmount" vector to a private material copy.
 * The offset grows each frame at OffsetSpeed using unscaled time, so it keeps moving when the time
 * scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIOffsetController : MonoBehaviour
{
    [Header("Properties")]
    public Vector2 OffsetSpeed = Vector2.zero;

    [SerializeField] private bool startActive;
    [HideInInspector] public bool IsRunning = true;

    private Image image;
    private Material mat;

    private Vector4 offsetPosition = new Vector4(0, 0, 0, 0);

    private void Awake() {
        this.image = GetComponent<Image>();
        this.mat = Instantiate(this.image.material);
        // The initializer sets IsRunning to true, but startActive overrides it here, so the
        // inspector value decides.
        IsRunning = startActive;
    }

    private void Update() {
        if (!IsRunning) return;
        // Only x and y grow, while z and w stay 0. For example, speed (0.5, 0) at 60 fps adds
        // about 0.0083 per frame, or 0.5 per second, with no wrap.
        offsetPosition += new Vector4(OffsetSpeed.x * Time.unscaledDeltaTime, OffsetSpeed.y * Time.unscaledDeltaTime);
        mat.SetVector("_OffsetAmount", offsetPosition);
        // The copy is only assigned here, so the image keeps its original material until the first
        // running frame.
        image.material = mat;
        image.RecalculateMasking();
    }

    /// <summary>
    /// Only the stored vector is reset; the material shows it on the next running Update, and it
    /// keeps the old offset while stopped.
    /// </summary>
    public void ResetPosition() {
        this.offsetPosition = Vector4.zero;
    }
}
