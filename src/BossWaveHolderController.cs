/*
 * Picks a boss wave for the current wave number by a weighted random draw over the configured
 * entries, avoiding boss types already used in this loop. Start sums the weights once, and
 * GetRandomBossWaveIndex draws a roll, walks the cumulative weights, and retries recursively until
 * an in-range, unused boss is found or the retry cap is passed. Picked types go into a list that
 * CheckIfNewLoop clears when the game's loop count changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossWaveHolderController : MonoBehaviour
{
    #region VARIABLES
    [Header("References")]
    [SerializeField] private List<BossWaveContentHolder> bossWavesContent = new List<BossWaveContentHolder>();
    [SerializeField] private List<EnemyType> bossTypesChosen = new List<EnemyType>();

    private const int MAX_CHECKER = 500;

    private int bossWaveSpawnTotalChance;

    private int currentLoop = -1;
    #endregion

    #region GETTERS

    #endregion

    #region METHODS
    private void Start()
    {
        SetBossWavesTotalChance();
    }

    public WaveContentObject GetBossWaveFromIndex(int _index)
    {
        return bossWavesContent[_index].GetWaveContent();
    }

    public bool GetBossIsInList(EnemyType _bossType)
    {
        return bossTypesChosen.Contains(_bossType);
    }

    public int GetRandomBossWaveIndex(int _callCount = 0)
    {
        int chanceCheck = 0;
        int totalChanceCheck = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.BossWave, 0, bossWaveSpawnTotalChance, false);
        int resultedIndex = -1;
        EnemyType bossTypeSelected = EnemyType.Blank;

        for (int b = 0; b < bossWavesContent.Count; b++)
        {
            BossWaveContentHolder waveHolder = bossWavesContent[b];

            bool isValidWaveNumber = waveHolder.GetWaveSpawnRangeMin() <= GameManager.Instance.WaveNumber && waveHolder.GetWaveSpawnRangeMax() >= GameManager.Instance.WaveNumber;
            // Weights accumulate for every entry, even ones out of range, so an out-of-range
            // entry's share of the roll falls to the next valid entry after it; e.g. with weights
            // 10 and 20, the first out of range, and a roll of 5, index 1 is chosen.
            chanceCheck += waveHolder.GetCategorySpawnChance();
            if (isValidWaveNumber && totalChanceCheck <= chanceCheck)
            {
                resultedIndex = b;
                bossTypeSelected = bossWavesContent[resultedIndex].GetWaveContent().MainEnemyType;
                break;
            }
        }

        if (resultedIndex != -1 && bossTypeSelected != EnemyType.Blank)
        {
            if (!GetBossIsInList(bossTypeSelected) || _callCount > MAX_CHECKER)
            {
                AddBossSpawned(bossTypeSelected);
                return resultedIndex;
            }
        }

        // Past MAX_CHECKER with nothing picked (no entry in range, or a blank one), the default boss is used.
        if (_callCount > MAX_CHECKER)
        {
            return -1;
        }

        // Each retry draws a fresh roll, so the calls nest at most about 500 deep before the cap
        // ends them.
        return GetRandomBossWaveIndex(_callCount + 1);
    }

    private void SetBossWavesTotalChance()
    {
        bossWaveSpawnTotalChance = 0;

        for (int c = 0; c < bossWavesContent.Count; c++)
        {
            bossWaveSpawnTotalChance += bossWavesContent[c].GetCategorySpawnChance();
        }
    }

    public void AddBossSpawned(EnemyType _enemyType)
    {
        bossTypesChosen.Add(_enemyType);
    }

    public void CheckIfNewLoop()
    {
        if (currentLoop != GameManager.Instance.LoopCount)
        {
            currentLoop = GameManager.Instance.LoopCount;
            // Clearing lets every boss type be picked again in the new loop; this takes effect
            // only when this method is called.
            bossTypesChosen.Clear();
        }
    }


    #endregion
}
