/*
 * Holds a main spawn transform and a water spawn transform, both set in the inspector and returned
 * to callers unchanged.
 */
using UnityEngine;

public class GamePlayerSpawnPointController : MonoBehaviour {
    [Header("References")]
    [SerializeField] private Transform mainSpawnTrans;
    [SerializeField] private Transform waterSpawnTrans;

    #region Getters/Setters
    public Transform GetMainSpawnTrans() {
        return mainSpawnTrans;
    }
    public Transform GetWaterSpawnTrans() {
        return waterSpawnTrans;
    }
    #endregion
}
