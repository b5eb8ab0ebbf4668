/*
 * Registers each inspector-listed start position with Mirror's NetworkManager when the server
 * starts, so it can place spawning players there.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class PlayerSpawnController : NetworkBehaviour {
    [SerializeField]
    List<Transform> startPositions = new List<Transform>();

    public override void OnStartServer() {
        base.OnStartServer();
        foreach(Transform trans in startPositions) {
            NetworkManager.RegisterStartPosition(trans);
        }
    }
}
