/*
 * Keeps a deduplicated list of the enemies whose hurt hitboxes are inside this object's circle
 * trigger. Trigger stay adds them and trigger exit removes them. Other code reads the list, count
 * or live list, can remove or clear entries, and can resize the circle.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySearchController : MonoBehaviour
{
    /// <summary>
    /// Holds each enemy controller at most once, because every add first checks Contains.
    /// </summary>
    [SerializeField] private List<EnemyController> searchedEnemies = new List<EnemyController>();

    private CircleCollider2D cc;

    private void Awake()
    {
        cc = GetComponent<CircleCollider2D>();
    }

    /// <summary>
    /// Runs on every physics step while the overlap lasts, so the Contains check keeps an enemy
    /// that stays inside from being added again.
    /// </summary>
    private void OnTriggerStay2D(Collider2D _other)
    {
        if (_other.CompareTag("Enemy"))
        {
            EnemyHurtHitBoxController enemyHurtHitBox = _other.GetComponent<EnemyHurtHitBoxController>();
            if (enemyHurtHitBox != null && enemyHurtHitBox.GetEnemyController() != null)
            {
                if (!searchedEnemies.Contains(enemyHurtHitBox.GetEnemyController()))
                {
                    searchedEnemies.Add(enemyHurtHitBox.GetEnemyController());
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D _other)
    {
        if (_other.CompareTag("Enemy"))
        {
            EnemyHurtHitBoxController enemyHurtHitBox = _other.GetComponent<EnemyHurtHitBoxController>();
            if (enemyHurtHitBox != null && enemyHurtHitBox.GetEnemyController() != null)
            {
                RemoveEnemy(enemyHurtHitBox.GetEnemyController());
            }
        }
    }

    /// <summary>
    /// Public so callers can drop an enemy before its trigger exit fires.
    /// </summary>
    public void RemoveEnemy(EnemyController _enemy)
    {
        if (searchedEnemies.Contains(_enemy))
        {
            searchedEnemies.Remove(_enemy);
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so a caller's changes alter this search's results.
    /// </summary>
    public List<EnemyController> GetEnemyList() { return searchedEnemies; }
    public void ClearEnemyList()
    {
        searchedEnemies.Clear();
    }

    public int GetEnemyCount() { return searchedEnemies.Count; }

    /// <summary>
    /// Relies on Awake having cached the collider first.
    /// </summary>
    public void SetRadius(float _radius)
    {
        cc.radius = _radius;
    }
}
