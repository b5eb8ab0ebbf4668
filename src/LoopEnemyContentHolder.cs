/*
 * Holds one loop-enemy category with its enemies, spawn weights, start wave and category chance,
 * and picks an enemy by weight.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LoopEnemyContentHolder
{
    [SerializeField] private LoopEnemyCategory loopEnemyCategory;
    [SerializeField] private List<EnemyContentObject> loopEnemies = new List<EnemyContentObject>();
    [SerializeField] private int waveToStartSpawning;
    [SerializeField] private int categorySpawnChance;

    private int totalSpawnChance;

    /// <summary>
    /// Must run before GetRandomEnemy, because the roll's range comes from this sum.
    /// </summary>
    public void SetEnemySpawnTotalChance()
    {
        totalSpawnChance = 0;

        for (int i = 0; i < loopEnemies.Count; i++)
        {
            totalSpawnChance += loopEnemies[i].SpawnChance;
        }
    }

    /// <summary>
    /// Walks the running sum of weights and returns the first entry whose sum reaches the roll. For
    /// weights 3 and 5 (total 8) and a roll of 4, the first sum 3 is too low and the second sum 8
    /// picks the second entry. Returns null when nothing matches, as with an empty list.
    /// </summary>
    public EnemyContentObject GetRandomEnemy()
    {
        EnemyContentObject enemy = null;

        int spawnChancePassed = 0;
        int randomNum = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.EnemySpawn, 0, totalSpawnChance);

        foreach (EnemyContentObject content in loopEnemies)
        {
            spawnChancePassed += content.SpawnChance;
            if (randomNum <= spawnChancePassed)
            {
                enemy = content;
                break;
            }
        }
        return enemy;
    }

    #region GETTER SETTER
    public List<EnemyContentObject> GetLoopEnemies() { return loopEnemies; }
    public int GetCategorySpawnChance() { return categorySpawnChance; }
    public int GetWaveToStartSpawning() { return waveToStartSpawning; }
    #endregion
}
