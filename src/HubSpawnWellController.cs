/*
 * Gives the spawn well's start point and a player destination picked by the hub's spawn well
 * count.
 */
using System.Collections.Generic;
using UnityEngine;

public class HubSpawnWellController : MonoBehaviour {
    [Header("References")]
    [SerializeField] private Transform spawnPoint;
    [SerializeField] private List<Transform> playerSpawnDestinations = new List<Transform>();

    private void Start() {

    }

    private void Update() {
        
    }

    #region Getters/Setters
    public int GetPlayerSpawnDestinationsCount() {
        return playerSpawnDestinations.Count;
    }
    public Vector3 GetSpawnPoint() {
        return spawnPoint.position;
    }
    public Vector3 GetSpawnDestination() {
        // The count is clamped into the list's range, so with three destinations a count of 5 uses
        // index 2 and a negative count uses 0; the list must not be empty.
        return playerSpawnDestinations[Mathf.Clamp(HubManager.Instance.GetSpawnWellCount(), 0, playerSpawnDestinations.Count - 1)].position;
    }
    #endregion
}
