/*
 * Biome asset that bundles ocean look, prop spawning, music and the wave lists that play draws
 * from. GetWaves picks one WaveGroupContent from the current hazard level and loop count read from
 * GameManager, so its result follows game state and is not fixed per asset; GetWavesCount repeats
 * that lookup. Wind and colors come from the nested OceanContentValues. GetContentTypeName returns
 * an empty string, so GetNamePlusContentName ends with a trailing space.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Biome Content", menuName = "Content/Biome Content")]
public class BiomeContentObject : ContentObject {
    [Header("Properties")]
    public BiomeType Biome;
    public Sprite BiomeIcon;
    public string CodeName = "";

    [Header("Ocean Content")]
    public OceanContentValues OceanContent;
    public float SpawnPropRate = 0.5f;
    public List<PropContentObject> Props = new List<PropContentObject>();

    [Header("Waves")]
    [SerializeField][Range(0, 1)] private float bossWavePoolChance = 0.25f;
    [SerializeField] private List<WaveGroupContent> WaveGroups = new List<WaveGroupContent>();

    [Header("FMOD Sounds")]
    [SerializeField] private FMODAudio BiomeSong;
    [SerializeField] private FMODAudio BiomeAmbience;

    /// <summary>
    /// Uses the term {Index}_name, without the content_ prefix the base class adds.
    /// </summary>
    public override string GetName() {
        return I2.Loc.LocalizationManager.GetTranslation($"{Index}_name");
    }

    public List<WaveContentObject> GetWaves() {
        int _hazard = GameManager.Instance.GetHazardLevel();
        //Force Max Hazard on Looped Games
        if (GameManager.Instance.LoopCount > 0) _hazard = 5;

        // Example: hazard 2 with no loops picks group 2. With any loop the hazard becomes 5 and
        // the loop count is added, so loop 1 gives 6, which the clamp lowers to the last group
        // when there are six or fewer groups.
        int _hazardIndex = Mathf.Clamp(_hazard + GameManager.Instance.LoopCount, 0, WaveGroups.Count - 1);
        return WaveGroups[_hazardIndex].GetWaves();
    }
    public int GetWavesCount() {
        return GetWaves().Count;
    }
    public float GetBossWavePoolChance() {
        return bossWavePoolChance;
    }
    public float GetWindSpeed() {
        return OceanContent.WindSpeed;
    }
    public Color GetWaterColor() {
        return OceanContent.WaterColor;
    }
    public Color GetShadowColor() {
        return OceanContent.ShadowColor;
    }
    public Color GetUIColor() {
        return OceanContent.UIColor;
    }

    public override Sprite GetIcon(ContentIconType _contentIconType = ContentIconType.Default) {
        return BiomeIcon;
    }
    public override string GetContentTypeName() {
        return "";
    }

    public FMODAudio GetSong () {
        return BiomeSong;
    }
    public FMODAudio GetAmbience() {
        return BiomeAmbience;
    }
}

[Serializable]
public class OceanContentValues {
    public bool OceanOverride;
    public float WindSpeed = 1;
    public Color WaterColor = Color.blue;
    public Color ShadowColor = Color.black;
    public Color UIColor = Color.blue;
}

[Serializable]
public class WaveGroupContent {
    [SerializeField] private List<WaveContentObject> Waves = new List<WaveContentObject>();

    public List<WaveContentObject> GetWaves() {
        return Waves;
    }
}
