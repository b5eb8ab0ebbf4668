/*
 * A shock spark attack. It activates like any player attack, enables its entity collider, its
 * enemy collider or both according to the status effect's parent type, and unspawns itself after
 * the given time.
 */
using UnityEngine;

public class ShockSparkController : PlayerAttackController {
    [Header("Shock References")]
    [SerializeField]
    CircleCollider2D entityCollider;
    [SerializeField]
    CircleCollider2D enemyCollider;

    public void ShockActivate(StatusEffectParentType _effectParentType, float _destroyTime, PlayerAttackActivationValues _playerAttackActivater) {
        Activate(_playerAttackActivater);
        // This timer runs alongside any DestroyTime timer that Activate starts from the weapon
        // content.
        StartCoroutine(DestroySelfAtTime(_destroyTime));
        
        //Based on the effect, turn on either/both of the colliders
        if (_effectParentType == StatusEffectParentType.Entity) {
            entityCollider.enabled = true;
            enemyCollider.enabled = false;
        } else if (_effectParentType == StatusEffectParentType.All) {
            entityCollider.enabled = true;
            enemyCollider.enabled = true;
        } else {
            // Any parent type other than Entity or All enables only the enemy collider.
            entityCollider.enabled = false;
            enemyCollider.enabled = true;
        }
    }
}
