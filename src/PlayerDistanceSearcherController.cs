using System.Collections.Generic;
using UnityEngine;

//This checks the player's distance away from enemies
//Used for AI
public class PlayerDistanceSearcherController : MonoBehaviour {
    /// <summary>
    /// This is the trigger radius, in world units, used to detect nearby entities.
    /// </summary>
    const float PLAYER_DEFAULT_DISTANCE = 8f;

    #region Inspector

    [Header("References")]
    [SerializeField]
    GamePlayer gamePlayerRef;

    [SerializeField]
    List<EntityBase> entitiesFound = new List<EntityBase>();

    [SerializeField]
    EntityBase closestEntity;
    [SerializeField]
    bool foundEntity;
    [SerializeField]
    float entitySearchDistance;

    CircleCollider2D cc;
    Transform trans;

    #endregion

    #region Engine Functions

    void Start() {
        trans = transform;
        cc = GetComponent<CircleCollider2D>();
        cc.radius = PLAYER_DEFAULT_DISTANCE;
    }

    /// <summary>
    /// Runs every frame for each overlapping collider. The closest entity is tracked as the minimum
    /// distance seen.
    /// </summary>
    void OnTriggerStay2D(Collider2D _other) {
        EntityBase entity = _other.GetComponentInParent<EntityBase>();

        if (entity != null && entity != gamePlayerRef) {
            //Add entity and store it
            if (!entitiesFound.Contains(entity)) {
                entitiesFound.Add(entity);
            }

            float distance = CoolFunctions.SmartDistance(trans.position, entity.GetCenterTransform().position);
            // Once an entity is found, a farther entity never replaces it. Only the current
            // closest entity can update its own distance, even when that distance grows.
            if (!foundEntity || (foundEntity && distance < entitySearchDistance)) {
                //First or closer distance
                closestEntity = entity;
                entitySearchDistance = distance;
                foundEntity = true;
            } else if (closestEntity != null && closestEntity == entity) {
                //Same closest entity, but a different distance
                entitySearchDistance = distance;
            }
        } else if (entitiesFound.Count <= 0) {
            // Any overlap that is not an entity resets the closest target, but only while the list
            // holds no entities.
            ResetNothingFound();
        }
    }

    void OnTriggerExit2D(Collider2D _other) {
        EntityBase entity = _other.GetComponentInParent<EntityBase>();

        //If in the list, remove it
        if (entity != null && entitiesFound.Contains(entity)) {
            entitiesFound.Remove(entity);
        }

        //Check if nothing is found. This has to be done last due to OnTriggerStay2D running every frame
        if (entitiesFound.Count <= 0) {
            ResetNothingFound();
        }
    }

    #endregion

    #region Public Functions

    //Check that we have an entity in range and the closest
    //entity has to be in a certain distance
    public bool DistanceChecker(float _distanceNeeded) {
        if (foundEntity) {
            if (entitySearchDistance < _distanceNeeded) {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Helper Functions

    void ResetNothingFound() {
        foundEntity = false;
        entitySearchDistance = -1f;
        closestEntity = null;
    }
    #endregion

    #region Getters

    public bool GetHasEntityTarget() {
        return foundEntity;
    }

    public bool GetHauntedLanternInRange() {
        if(entitiesFound.Count > 0) {
            for(int i = 0; i < entitiesFound.Count; i++) {
                if(entitiesFound[i] != null) {
                    float distance = CoolFunctions.SmartDistance(trans.position, entitiesFound[i].GetCenterTransform().position);
                    int hauntedLanternCount = entitiesFound[i].GetTrinketCount(TrinketType.HauntedLantern);
                    // The range is 2 for one lantern and grows by 1.5 for each extra one, so three
                    // lanterns give 5.
                    float hauntedLanternRange = ((hauntedLanternCount - 1) * TrinketManager.HAUNTED_LANTERN_STACK_INCREASE) + TrinketManager.HAUNTED_LANTERN_DISTANCE;
                    if (hauntedLanternCount > 0 && distance <= hauntedLanternRange) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    #endregion
}
