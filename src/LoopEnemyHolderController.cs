/*
 * Chooses a random enemy for later loops by weighted category. Start sums every holder's category
 * weight once; each pick then rolls against that total and walks the holders' cumulative weights.
 * For weights 30 and 70, a roll of 45 passes the first (45 > 30) and lands in the second (45 <=
 * 100). A holder whose start wave is not reached still adds its weight, and if nothing active is
 * chosen the method calls itself to roll again.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoopEnemyHolderController : MonoBehaviour
{
    [Header("Loop Enemies")]
    [SerializeField] private List<LoopEnemyContentHolder> loopEnemyHolders = new List<LoopEnemyContentHolder>();

    private int loopCategorySpawnTotalChance;


    private void Start()
    {
        SetLoopEnemySpawnTotalChance();
    }

    private void Update()
    {
       
    }

    public EnemyContentObject GetRandomLoopEnemyToSpawn()
    {
        EnemyContentObject loopEnemy = null;
        int spawnChancePassed = 0;
        int randomNum = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.EnemySpawn, 0, loopCategorySpawnTotalChance);

        foreach (LoopEnemyContentHolder holder in loopEnemyHolders)
        {
            // The wave is counted from the current loop: if WaveNumber minus WAVES_PER_LOOP is 5,
            // a holder starting at wave 6 is passed over.
            bool inWaveToSpawn = holder.GetWaveToStartSpawning() <= GameManager.Instance.WaveNumber - StatsManager.WAVES_PER_LOOP;
            spawnChancePassed += holder.GetCategorySpawnChance();
            if (inWaveToSpawn && randomNum <= spawnChancePassed)
            {
                loopEnemy = holder.GetRandomEnemy();
                break;
            }
        }
        bool isSpawning = loopEnemy != null && loopEnemy.IsActive();

        if (isSpawning)
        {
            return loopEnemy;
        }
        else
        {
            return GetRandomLoopEnemyToSpawn();
        }
    }

    private void SetLoopEnemySpawnTotalChance()
    {
        loopCategorySpawnTotalChance = 0;
        for (int i = 0; i < loopEnemyHolders.Count; i++)
        {
            // Each holder first sums its own enemy weights, so its GetRandomEnemy has a total to
            // roll against.
            loopEnemyHolders[i].SetEnemySpawnTotalChance();
            loopCategorySpawnTotalChance += loopEnemyHolders[i].GetCategorySpawnChance();
        }
    }
}
