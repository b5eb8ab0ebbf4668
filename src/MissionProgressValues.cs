/*
 * Carries one mission progress event: a task type plus whichever details describe it, such as
 * character, weapon, biome, enemy, drop, NPC, squad size or challenge number. Each constructor
 * sets the task type and one combination of details. Every other field keeps its Blank or zero
 * default. Readers use the Get...Valid checks to tell which details were supplied, because a Blank
 * enum value or a count of zero or below reads as absent. The progress amount defaults to 1 and is
 * not serialized, so only a constructor can give it another value.
 */
using UnityEngine;


[System.Serializable]
public class MissionProgressValues
{
    [SerializeField]
    MissionTaskType missionTaskType;

    [SerializeField]
    NPCType npcType;
    [SerializeField]
    CharacterType character = CharacterType.Blank;
    [SerializeField]
    WeaponType weapon = WeaponType.Blank;

    [SerializeField]
    EnemyName enemy = EnemyName.Blank;
    [SerializeField]
    EnemyType enemyType = EnemyType.Blank;

    [SerializeField]
    BiomeType biomeType = BiomeType.Blank;
    [SerializeField]
    PickupDropType dropType = PickupDropType.Blank;


    [SerializeField]
    int squadCount;
    [SerializeField]
    int challengeNumber;

    /// <summary>
    /// This field is private and not marked SerializeField, so Unity does not save it. An instance
    /// built in the inspector or deserialized keeps the initializer value 1.
    /// </summary>
    int progressAmount = 1;


    public MissionProgressValues(MissionTaskType _missionTaskType)
    {
        missionTaskType = _missionTaskType;
        progressAmount = 1;
    }

    /// <summary>
    /// This and the character overload further down are the only constructors that record more than
    /// one unit of progress. The amount is stored as given, with no check for zero or negative
    /// values.
    /// </summary>
    public MissionProgressValues(int _progressAmount, MissionTaskType _missionTaskType)
    {
        missionTaskType = _missionTaskType;
        progressAmount = _progressAmount;
    }

    public MissionProgressValues(MissionTaskType _missionTaskType, CharacterType _character)
    {
        missionTaskType = _missionTaskType;
        character = _character;
        progressAmount = 1;
    }

    public MissionProgressValues(MissionTaskType _missionTaskType, NPCType _npc)
    {
        missionTaskType = _missionTaskType;
        npcType = _npc;
        progressAmount = 1;
    }

    public MissionProgressValues(int _progressAmount, MissionTaskType _missionTaskType, CharacterType _character)
    {
        missionTaskType = _missionTaskType;
        character = _character;
        progressAmount = _progressAmount;
    }

    public MissionProgressValues(MissionTaskType _missionTaskType, WeaponType _weapon)
    {
        missionTaskType = _missionTaskType;
        weapon = _weapon;
        progressAmount = 1;
    }

    public MissionProgressValues(MissionTaskType _missionTaskType, PickupDropType _dropType)
    {
        missionTaskType = _missionTaskType;
        dropType = _dropType;
        progressAmount = 1;
    }

    public MissionProgressValues(MissionTaskType _missionTaskType, EnemyName _enemy)
    {
        missionTaskType = _missionTaskType;
        enemy = _enemy;
        progressAmount = 1;
    }

    public MissionProgressValues(MissionTaskType _missionTaskType, BiomeType _biome)
    {
        missionTaskType = _missionTaskType;
        biomeType = _biome;
        progressAmount = 1;
    }

    /// <summary>
    /// Sets both the enemy name and the enemy type. A listener can therefore match the same event
    /// through either GetEnemyNameValid or GetEnemyTypeValid.
    /// </summary>
    public MissionProgressValues(MissionTaskType _missionTaskType, EnemyName _enemyName, EnemyType _enemyType)
    {
        missionTaskType = _missionTaskType;
        enemy = _enemyName;
        enemyType = _enemyType;
        progressAmount = 1;
    }

    /// <summary>
    /// Describes a whole run setup: character, weapon, biome and squad size. squadCount must be
    /// above zero for GetSquadCountValid to accept it.
    /// </summary>
    public MissionProgressValues(MissionTaskType _missionTaskType, CharacterType _character, WeaponType _weapon, BiomeType _biome, int _squadCount)
    {
        missionTaskType = _missionTaskType;
        character = _character;
        weapon = _weapon;
        biomeType = _biome;
        squadCount = _squadCount;
        progressAmount = 1;
    }

    /// <summary>
    /// Pairs a challenge number with the character and weapon used. A challenge number of 0 or
    /// below reads as absent through GetChallengeNumberValid.
    /// </summary>
    public MissionProgressValues(MissionTaskType _missionTaskType, int _challengeNumber, CharacterType _character, WeaponType _weapon)
    {
        challengeNumber = _challengeNumber;
        missionTaskType = _missionTaskType;
        character = _character;
        weapon = _weapon;
        progressAmount = 1;
    }


    public MissionTaskType GetMissionTaskType()
    {
        return missionTaskType;
    }
    public CharacterType GetCharacter()
    {
        return character;
    }
    public WeaponType GetWeapon()
    {
        return weapon;
    }
    public BiomeType GetBiomeType()
    {
        return biomeType;
    }
    public PickupDropType GetDropType()
    {
        return dropType;
    }
    public EnemyName GetEnemyName()
    {
        return enemy;
    }
    public EnemyType GetEnemyType()
    {
        return enemyType;
    }
    public NPCType GetNPCType()
    {
        return npcType;
    }
    public int GetSquadCount()
    {
        return squadCount;
    }
    public int GetChallengeNumber()
    {
        return challengeNumber;
    }
    public int GetProgressAmount()
    {
        return progressAmount;
    }

    /// <summary>
    /// Each of the enum ...Valid checks returns false only for the Blank member. Any other member
    /// counts as supplied, whether a constructor or the inspector set it.
    /// </summary>
    public bool GetCharacterValid()
    {
        if (character == CharacterType.Blank)
            return false;
        return true;
    }
    public bool GetWeaponValid()
    {
        if (weapon == WeaponType.Blank)
            return false;
        return true;
    }
    public bool GetBiomeValid()
    {
        if (biomeType == BiomeType.Blank)
            return false;
        return true;
    }
    public bool GetDropTypeValid()
    {
        if (dropType == PickupDropType.Blank)
            return false;
        return true;
    }
    public bool GetEnemyNameValid()
    {
        if (enemy == EnemyName.Blank)
            return false;
        return true;
    }
    public bool GetEnemyTypeValid()
    {
        if (enemyType == EnemyType.Blank)
            return false;
        return true;
    }
    /// <summary>
    /// Blank is the unset value, and npcType has no initializer, so it defaults to the enum's
    /// zero member, Blank.
    /// </summary>
    public bool GetNPCTypeValid()
    {
        if (npcType == NPCType.Blank)
            return false;
        return true;
    }
    /// <summary>
    /// Counts use a threshold instead of a Blank member. Both 0, the default when no constructor
    /// sets the field, and negative values read as invalid; a squad of 1 is valid.
    /// </summary>
    public bool GetSquadCountValid()
    {
        if (squadCount <= 0)
            return false;
        return true;
    }
    public bool GetChallengeNumberValid()
    {
        if (challengeNumber <= 0)
            return false;
        return true;
    }
}
