using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Tuning for one enemy wave: enemy/hazard pools, token budget, spawn pacing, boss naming and ocean
/// look.
/// </summary>
[CreateAssetMenuAttribute(fileName = "New Wave Content", menuName = "Content/Wave Content")]
public class WaveContentObject : ContentObject
{
    [Header("Properties")]
    public WaveType waveType;

    [Header("Boss")]
    //* The Main Enemy for this Boss wave
    public EnemyName MainEnemyName = EnemyName.Blank;

    public EnemyType MainEnemyType = EnemyType.Blank;

    public WaveSquadType BossSquadType;
    public int CoinReward;

    public string BossTerm = "";

    [Header("Enemy Tokens")]
    public WaveTokenType TokenType = WaveTokenType.Equation;

    //* Sets the scaled limit to this value
    //* -1 = uses token default
    public int TokenLimit = -1;

    //* How many tokens will be Equation if a combination type
    [Range(0, 1)]
    public float HazardTokenPercentage = 0.33f;

    [Header("Max Enemies")]
    //* Sets the scaled limit to this value
    //* -1 = uses token default
    public int MaxEnemies = -1;

    [Header("Enemy Spawning")]
    public float MasterSpawnTimeMultiplier = 1;

    //* How this Wave should spawn it's enemies
    public WaveSpawnType SpawnType = WaveSpawnType.Equation;

    //* Override spawn time per enemy
    public float SpawnTime = -1;

    //* A speed decrease over the time the wave exists
    //* SpawnTime = SpawnTime - ((SpawnTimeMultiplier / 100) * runTime)
    public float SpawnTimeMultiplier = -1;

    //* If SpawnTimeMultiplier is not 0, spawn time will decrease over
    //* time until the value is reset. This is the limit between speed changes
    //* -1 = doesnt speed change lmao
    public float SpawnTimeUntilChange = -1;

    [Header("Ocean Content")]
    public OceanContentValues OceanContent;

    //* Tokens given to enemy spawner when player counter is 2
    public int TokenAddPerPlayer;

    //* Max Enemies increased on wave when player counter is 2
    public int MaxEnemiesAddPerPlayer;

    //* Starting maxEnemies and tokens on wave when player counter is 2
    public int StartingEnemies;

    public List<EnemyContentObject> enemies = new List<EnemyContentObject>();
    public List<EnemyContentObject> hazards = new List<EnemyContentObject>();

    /// <summary>
    /// An empty BossTerm falls back to the generic boss term. Squad types other than Duo, Trio and
    /// Quartet add no suffix.
    /// </summary>
    public string GetBossName()
    {
        string returnString;
        if(BossTerm == "")
        {
            returnString = I2.Loc.LocalizationManager.GetTermTranslation("game_boss");
        }
        else
        {
            returnString = I2.Loc.LocalizationManager.GetTermTranslation(BossTerm);
        }

        switch (BossSquadType)
        {
            case WaveSquadType.Duo:
                returnString = returnString + " " + I2.Loc.LocalizationManager.GetTermTranslation("menu_duo");
                break;
            case WaveSquadType.Trio:
                returnString = returnString + " " + I2.Loc.LocalizationManager.GetTermTranslation("menu_trio");
                break;
            case WaveSquadType.Quartet:
                // The Quartet suffix uses the "menu_squad" term.
                returnString = returnString + " " + I2.Loc.LocalizationManager.GetTermTranslation("menu_squad");
                break;
        }

        return returnString;
    }

    /// <summary>
    /// These getters read through OceanContent, so the field must be set on the asset.
    /// </summary>
    public bool GetOceanOverride()
    {
        return OceanContent.OceanOverride;
    }
    public float GetWindSpeed()
    {
        return OceanContent.WindSpeed;
    }
    public Color GetWaterColor()
    {
        return OceanContent.WaterColor;
    }
    public Color GetShadowColor()
    {
        return OceanContent.ShadowColor;
    }
    public Color GetUIColor()
    {
        return OceanContent.UIColor;
    }
}
