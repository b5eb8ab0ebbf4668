/*
 * Player attack that also carries an enemy name, Debug by default, which callers set and read.
 */
using UnityEngine;

public class EnemyWiperController : PlayerAttackController
{
    [Header("Wiper")]
    [SerializeField] private EnemyName wiperName = EnemyName.Debug;

    #region GETTER SETTER
    public void SetWiperName(EnemyName _enemyName) { wiperName = _enemyName; }
    public EnemyName GetWiperName() { return wiperName; }
    #endregion
}
