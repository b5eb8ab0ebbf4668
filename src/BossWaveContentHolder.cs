/*
 * Serializable inspector data for one boss wave: its wave content, the wave-number range where it
 * may be picked, and its weight in the weighted draw.
 */
using System;
using UnityEngine;

[Serializable]
public class BossWaveContentHolder
{
    #region VARIABLES
    [SerializeField] private WaveContentObject bossWave;

    [SerializeField] private Vector2 waveSpawnRange = new Vector2(0,0);
    [SerializeField] private int categorySpawnChance;
    #endregion

    #region GETTERS
    public WaveContentObject GetWaveContent()
    {
        return bossWave;
    }

    public float GetWaveSpawnRangeMin()
    {
        return waveSpawnRange.x;
    }
    public float GetWaveSpawnRangeMax()
    {
        // A max of -1 means no upper limit, so every wave from the min onward qualifies.
        if (waveSpawnRange.y == -1)
        {
            return float.PositiveInfinity;
        }
        return waveSpawnRange.y;
    }

    public int GetCategorySpawnChance()
    {
        return categorySpawnChance;
    }
    #endregion

    #region METHODS
    #endregion
}
