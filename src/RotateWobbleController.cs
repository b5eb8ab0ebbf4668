/*
 * Swings the object back and forth about its local Z axis between minMaxAngle.x and minMaxAngle.y
 * degrees, at speed degrees per second.
 */
using UnityEngine;

public class RotateWobbleController: MonoBehaviour {

    [SerializeField] private float speed = 5f;
    [SerializeField] private Vector2 minMaxAngle = Vector2.zero;

    [Header("Values")]
    [SerializeField] private bool rotationDirection;

    private float currentAngle;
    private Transform trans;

    private void Awake() {
        trans = transform;
    }

    private void Update() {
        currentAngle += speed * Time.deltaTime * (rotationDirection ? -1f : 1f);

        // Clamping before flipping direction keeps the angle in range after a long frame; e.g. a
        // step from 9 to 12 against a limit of 10 lands at 10 and turns back.
        if (currentAngle > minMaxAngle.y) {
            currentAngle = minMaxAngle.y;
            rotationDirection = true;
        } else if (currentAngle < minMaxAngle.x) {
            currentAngle = minMaxAngle.x;
            rotationDirection = false;
        }

        trans.localRotation = Quaternion.Euler(0f, 0f, currentAngle);
    }
}
