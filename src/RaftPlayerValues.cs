/*
 * Serializable holder for a player reference, BuildRange and DendrokinesisCount, which the
 * constructor and Clear reset to null and zero.
 */
using UnityEngine;

[System.Serializable]
public class RaftPlayerValues {

    public PlayerBase PlayerRef;
    public float BuildRange;
    public int DendrokinesisCount;

    public RaftPlayerValues() {
        Clear();
    }

    public void Clear() {
        PlayerRef = null;
        BuildRange = 0f;
        DendrokinesisCount = 0;
    }
}
