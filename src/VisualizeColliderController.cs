/*
 * A debug aid. Each frame, when the debug manager's collider-visual flag is on and this object's
 * CircleCollider2D exists and is enabled, it matches a sprite to the collider's radius and offset
 * and shows it. Otherwise it hides the sprite.
 */
using UnityEngine;

public class VisualizeColliderController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private SpriteRenderer circleVisual;

    private CircleCollider2D cc;
    private Transform circleVisualTrans;

    private void Awake() {
        // If the object has no CircleCollider2D, cc stays null and ShowCircle keeps the sprite
        // hidden.
        this.cc = GetComponent<CircleCollider2D>();
        this.circleVisualTrans = this.circleVisual.transform;
    }

    private void Update() {
        ShowCircle();
    }

    private void ShowCircle() {
        if (Singleton<DebugPlusManager>.Instance.GetShowColliderVisuals() && this.cc != null && this.cc.enabled) {
            // The scale equals the radius on all axes; for example, radius 0.5 gives scale 0.5.
            // The local position copies the collider offset, with z set to 0.
            this.circleVisualTrans.localScale = Vector3.one * this.cc.radius;
            this.circleVisualTrans.localPosition = this.cc.offset;
            this.circleVisual.enabled = true;
        }
        else {
            this.circleVisual.enabled = false;
        }
    }
}
