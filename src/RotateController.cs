/*
 * Spins the object about its local Z axis at rotate degrees per second; the default 4 turns it 40
 * degrees in ten seconds.
 */
using UnityEngine;

public class RotateController : MonoBehaviour {

    [SerializeField] private float rotate = 4f;
    private Transform trans;

    private void Awake() {
        trans = transform;
    }

    private void Update() {
        trans.localEulerAngles += new Vector3(0f, 0f, rotate * Time.deltaTime);
    }

}
