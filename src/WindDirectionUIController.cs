/*
 * Rotates every assigned arrow each frame around the z axis to the game's wind direction plus a
 * fixed offset; nothing happens while GameManager.Instance is null.
 */
using FMODUnity;
using UnityEngine;

public class WindDirectionUIController : MonoBehaviour
{
    private const string TERM_MPH = "general_miles_per_hour";

    [Header("References")]
    [SerializeField] private Transform[] arrowTrans = null;

    private float angleOffset = -90f;

    private void Start()
    {
        
    }

    private void Update()
    {
        if (GameManager.Instance != null)
        {
            //information
            for (int i = 0; i < arrowTrans.Length; i++)
            {
                // With the -90 offset, a wind direction of 90 gives a z rotation of 0, and 0 gives
                // -90.
                arrowTrans[i].localEulerAngles = new Vector3(0f, 0f, GameManager.Instance.GetWindDirection() + angleOffset);
            }
        }
    }
}
