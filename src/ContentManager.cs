/*
 * Holds the game content assets set in the Unity inspector (characters, weapons, hammers, emotes,
 * banners, buddy entities, rafts, biomes, trinkets, punch cards, currency icons, icons and FMOD
 * audio events) and answers index, type and random queries against those lists. Unlock state lives
 * in the game save file through SavingManager, under keys built from SAVE_UNLOCKED_CONTENT plus
 * each item's Index. The content-select menu passes ContentSelectValues (category, content index,
 * character index for skins) to get names, portraits, random picks, unlock checks and unlocks.
 * Raft and trinket lookups by type use dictionaries filled in Start. GenerateWeeklyBuild seeds
 * RandomSeedManager and stores a weekly character, weapon and Super raft for the weekly getters,
 * while unseeded picks use UnityEngine.Random.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Derives from Singleton&lt;ContentManager&gt;, the same base whose Instance this class uses to
/// reach the other managers.
/// </summary>
public class ContentManager : Singleton<ContentManager>
{
    /// <summary>
    /// Prefix of every unlock key; the content's Index is appended, so an item whose Index is 12 is
    /// stored under "UNLOCKED_12".
    /// </summary>
    public const string SAVE_UNLOCKED_CONTENT = "UNLOCKED_";
    /// <summary>
    /// Appended after the weapon Index for a character's alternate weapon, giving keys such as
    /// "UNLOCKED_12_alternate" that are separate from the plain weapon key.
    /// </summary>
    public const string SAVE_UNLOCKED_ALTERNATE_WEAPON_CLOSER = "_alternate";
    /// <summary>
    /// Key returned by GetCharacterSaveTitle when the weekly option is off; the equipped key on the
    /// next line is returned while it is on.
    /// </summary>
    private const string SAVE_CHARACTER_INDEX = "characterIndex";
    private const string SAVE_EQUIPPED_CHARACTER_INDEX = "equippedCharacterIndex";
    /// <summary>
    /// Weapon counterparts of the character keys: GetWeaponSaveTitle returns the plain one outside
    /// weekly mode and the equipped one inside it.
    /// </summary>
    private const string SAVE_WEAPON_INDEX = "weaponIndex";
    private const string SAVE_EQUIPPED_WEAPON_INDEX = "equippedWeaponIndex";
    /// <summary>
    /// Appended after a local-player prefix and a character index in
    /// GetSkinIndexEquippedForCharacter, so each player stores one equipped skin per character.
    /// </summary>
    public const string SAVE_SKIN_INDEX = "skinIndex";
    public const string SAVE_HAMMER_INDEX = "hammerIndex";
    public const string SAVE_BANNER_INDEX = "bannerIndex";
    public const string SAVE_EMOTE_INDEX = "emoteIndex_";

    /// <summary>
    /// Localization terms passed to I2 by GetMoneyName; callers receive the translation, not the
    /// term itself.
    /// </summary>
    public const string TERM_COINS = "game_coins";
    public const string TERM_BOTTLES = "game_bottles";
    public const string TERM_DOLLARS = "game_dollars";

    public const int MAX_EMOTES = 5;

    #region Player Content
    [Header("Player Content")]
    [SerializeField] private List<CharacterContentObject> characters = new List<CharacterContentObject>();
    [SerializeField] private List<WeaponContentObject> weapons = new List<WeaponContentObject>();
    [SerializeField] private List<HammerContentObject> hammers = new List<HammerContentObject>();
    [SerializeField] private List<EmoteContentObject> emotes = new List<EmoteContentObject>();
    [SerializeField] private List<BannerContentObject> banners = new List<BannerContentObject>();
    #endregion

    #region Entity Content
    [Header("Entity Content")]
    [SerializeField] private List<EggAnimalContentObject> eggAnimals = default;
    [SerializeField] private List<SailorContentObject> sailors = default;
    [SerializeField] private List<NPCContentObject> npcs = default;
    [SerializeField] private List<MercenaryContentObject> mercenaries = default;
    /// <summary>
    /// NPCs checked for rescue; the first one still locked is the one GetAvailableRescueNPC offers.
    /// </summary>
    [SerializeField] private List<NPCContentObject> rescueNpcs = default;
    #endregion

    #region Other Content
    [Header("Other Content")]
    [SerializeField] private List<RaftContentObject> allRafts = default;
    [SerializeField] private List<BiomeContentObject> allBiomes = default;
    [SerializeField] private List<TrinketContentObject> allTrinkets = default;
    [SerializeField] private List<PunchCardContentObject> punchCards = default;
    /// <summary>
    /// Built from allTrinkets and allRafts in SetupContentDictionaries and keyed by each entry's
    /// type, so by-type lookups skip scanning the lists.
    /// </summary>
    private Dictionary<TrinketType, TrinketContentObject> allTrinketDictionary = new Dictionary<TrinketType, TrinketContentObject>();
    private Dictionary<RaftType, RaftContentObject> allRaftDictionary = new Dictionary<RaftType, RaftContentObject>();
    #endregion

    #region Money Sprites
    [Header("Money Sprites")]
    [SerializeField] private Sprite sprIconDollar = default;
    [SerializeField] private Sprite sprIconCoin = default;
    [SerializeField] private Sprite sprIconBottle = default;
    #endregion

    #region Audio
    [Header("Audio: General")]
    [SerializeField] private FMODAudio audioGeneralHurt = default;
    [SerializeField] private FMODAudio audioEnemyHurt = default;
    [SerializeField] private FMODAudio audioCriticalHit = default;
    [SerializeField] private FMODAudio audioSwapHammer = default;
    [SerializeField] private FMODAudio audioBuyItem = default;
    [SerializeField] private FMODAudio audioBuyItemError = default;

    [Header("Audio: Rafts")]
    [SerializeField] private FMODAudio audioRaftReady = default;
    [SerializeField] private FMODAudio audioRaftsFull = default;
    [SerializeField] private FMODAudio audioRaftPlace = default;
    [SerializeField] private FMODAudio audioRaftPlaceGhost = default;
    [SerializeField] private FMODAudio audioRaftPlaceSpecial = default;
    [SerializeField] private FMODAudio audioRaftFreeze = default;

    [Header("Audio: Pickups")]
    [SerializeField] private FMODAudio audioPickupHealth = default;
    [SerializeField] private FMODAudio audioPickupWood = default;
    [SerializeField] private FMODAudio audioPickupCoin = default;
    [SerializeField] private FMODAudio audioPickupDollar = default;
    [SerializeField] private FMODAudio audioPickupMoneySmallBag = default;
    [SerializeField] private FMODAudio audioPickupMoneyMediumBag = default;
    [SerializeField] private FMODAudio audioPickupMoneyBigBag = default;

    [Header("Audio: Trinkets")]
    [SerializeField] private FMODAudio audioPickupTrinket = default;
    [SerializeField] private FMODAudio audioProcOrangeSoda = default;
    [SerializeField] private FMODAudio audioProcPlasticFangs = default;
    [SerializeField] private FMODAudio audioProcTorrolinCreditCard = default;

    [Header("Songs")]
    [SerializeField] private FMODAudio songMenu = default;
    [SerializeField] private FMODAudio songMiniBoss1 = default;
    [SerializeField] private FMODAudio songSwarm = default;
    [SerializeField] private FMODAudio songKrakenBoss = default;
    [SerializeField] private FMODAudio songGodOnion = default;
    #endregion

    #region Random
    [Header("Random Weapons")]
    [SerializeField] private WeaponContentObject deadMansSwitchContent = default;
    [SerializeField] private WeaponContentObject friendlyFireWeaponConent = default;
    [Header("Random Icons")]
    [SerializeField] private IconContentObject iconBuild = default;
    [SerializeField] private IconContentObject iconShoot = default;
    [SerializeField] private IconContentObject iconSpeed = default;
    [SerializeField] private IconContentObject iconHeart = default;
    [SerializeField] private IconContentObject iconBurn = default;
    [SerializeField] private IconContentObject iconFreeze = default;
    [SerializeField] private IconContentObject iconShock = default;
    #endregion


    /// <summary>
    /// Latch that lets the rafts-full sound play once per fill; PlayAudioRaftPlace clears it.
    /// </summary>
    private bool playedRaftFullMeter = false;

    /// <summary>
    /// Set only by GenerateWeeklyBuild; the weekly getters return null until it has run.
    /// </summary>
    private CharacterContentObject weeklyCharacter = default;
    private WeaponContentObject weeklyWeapon = default;
    private RaftContentObject weeklyRaft = default;


    /// <summary>
    /// Because the dictionaries are built here, by-type raft and trinket queries made before Start
    /// find nothing and return null.
    /// </summary>
    private void Start()
    {
        SetupContentDictionaries();
    }

    private void Update()
    {

    }

    #region Setting Up Content Dictionaries
    /// <summary>
    /// Clears before adding because Dictionary.Add throws on an existing key, so a repeat call
    /// would fail on the first entry; two list entries sharing a type still throw.
    /// </summary>
    private void SetupContentDictionaries()
    {
        allTrinketDictionary.Clear();
        for (int i = 0; i < allTrinkets.Count; i++)
        {
            allTrinketDictionary.Add(allTrinkets[i].Trinket, allTrinkets[i]);
        }
        allRaftDictionary.Clear();
        for (int i = 0; i < allRafts.Count; i++)
        {
            allRaftDictionary.Add(allRafts[i].RaftType, allRafts[i]);
        }
    }
    #endregion

    #region Weekly Build
    public void GenerateWeeklyBuild(int _playerCount)
    {
        // Raises zero or negative counts to 1 before they feed the seed, e.g. 0 becomes 1.
        if (_playerCount < 1)
        {
            _playerCount = 1;
        }
        // Read before the seeded picks and handed to MainManager at the end.
        bool _weekly = Singleton<OptionsManager>.Instance.GetWeeklyActive();

        // The player count feeds the seed that the three weekly draws below use.
        Singleton<RandomSeedManager>.Instance.SetWeeklySeed(_playerCount);

        // Draws on the WeeklyBuild offset; GetCharacter and GetWeapon clamp, so an out-of-range
        // value lands on an end entry instead of throwing.
        weeklyCharacter = GetCharacter(RandomSeedManager.GetRandomInt(RandomSeedOffsetType.WeeklyBuild, 0, GetAllCharactersCount(), true));
        weeklyWeapon = GetWeapon(RandomSeedManager.GetRandomInt(RandomSeedOffsetType.WeeklyBuild, 0, GetAllWeaponsCount(), true));
        // Redraws until the raft is both Super level and active; each retry takes another draw
        // from the same WeeklyBuild offset.
        do
        {
            weeklyRaft = GetRaft(RandomSeedManager.GetRandomInt(RandomSeedOffsetType.WeeklyBuild, 0, GetAllRaftsList().Count, true));
        }
        while (weeklyRaft.RaftLevel != RaftLevel.Super || !weeklyRaft.IsActive());

        // Called last, after all three weekly picks are stored.
        Singleton<MainManager>.Instance.SetLocalRoomPlayerWeeklyBuild(_weekly);
    }
    #endregion

    #region Content Select Functions

    #region Content Select General Functions
    /// <summary>
    /// To get the max amount of icons for each category
    /// </summary>
    public int GetCategoryCount(ContentCategoryType _category, int _localIndex)
    {
        // Skins are counted for the character that local player has chosen, so the count changes
        // with the character; other categories return list sizes and unknown categories return 0.
        switch (_category)
        {
            case ContentCategoryType.Characters:
                return GetAllCharactersCount();
            case ContentCategoryType.Weapons:
                return GetAllWeaponsCount();
            case ContentCategoryType.Skins:
                int _characterIndex = Singleton<MainManager>.Instance.GetCharacterIndex(_localIndex);
                return GetCharacter(_characterIndex).Skins.Count;
            case ContentCategoryType.Hammers:
                return GetAllHammersCount();
            case ContentCategoryType.Emotes:
                return GetAllEmotesCount();
            case ContentCategoryType.Banners:
                return GetAllBannersCount();
            default:
                return 0;
        }
    }
    /// <summary>
    /// To get the names for each category from content database
    /// </summary>
    public string GetCategoryIndexName(ContentSelectValues _contentValues)
    {
        // ContentIndex indexes the category's list; CharacterIndexForSkin selects whose skin list
        // is used for skins.
        int _index = _contentValues.ContentIndex;
        int _characterIndex = _contentValues.CharacterIndexForSkin;

        switch (_contentValues.Category)
        {
            case ContentCategoryType.Characters:
                // Lists are indexed directly, so an index outside a list throws; only the skin
                // case goes through the clamping GetCharacter.
                return characters[_index].GetCharacterName();
            case ContentCategoryType.Weapons:
                return weapons[_index].GetName();
            case ContentCategoryType.Skins:
                return GetCharacter(_characterIndex).Skins[_index].GetName();
            case ContentCategoryType.Hammers:
                return hammers[_index].GetName();
            case ContentCategoryType.Emotes:
                return emotes[_index].GetName();
            case ContentCategoryType.Banners:
                return banners[_index].GetName();
            default:
                // Fallback text for categories outside the switch.
                return "BLANK";
        }
    }
    /// <summary>
    /// To get the sprites for each category from content database
    /// </summary>
    public Sprite GetCategoryIndexPortrait(ContentSelectValues _contentValues)
    {
        int _index = _contentValues.ContentIndex;
        int _characterIndex = _contentValues.CharacterIndexForSkin;

        switch (_contentValues.Category)
        {
            case ContentCategoryType.Characters:
                // For characters, CharacterIndexForSkin picks which of that character's skins
                // supplies the portrait.
                return characters[_index].Skins[_characterIndex].Portrait;
            case ContentCategoryType.Weapons:
                return weapons[_index].WeaponUISprite;
            case ContentCategoryType.Skins:
                // Skins read the owning character's list directly, without GetCharacter's clamp.
                return characters[_contentValues.CharacterIndexForSkin].Skins[_index].Portrait;
            case ContentCategoryType.Hammers:
                return hammers[_index].HammerUISprite;
            case ContentCategoryType.Emotes:
                return emotes[_index].EmoteSprite;
            case ContentCategoryType.Banners:
                return banners[_index].BannerSprite;
            default:
                break;
        }
        // Returned for categories the switch does not handle.
        return null;
    }
    /// <summary>
    /// Get a Random character,weapon or skin from the database
    /// </summary>
    public int GetRandomContent(ContentSelectValues _contentValues)
    {
        // Stays 0 for categories outside the switch.
        int _index = 0;

        switch (_contentValues.Category)
        {
            case ContentCategoryType.Characters:
                // Unity's integer Random.Range excludes the maximum, so six characters give 0 to
                // 5; these unseeded draws do not touch RandomSeedManager.
                _index = Random.Range(0, GetAllCharactersCount());
                break;
            case ContentCategoryType.Weapons:
                _index = Random.Range(0, GetAllWeaponsCount());
                break;
            case ContentCategoryType.Skins:
                _index = Random.Range(0, characters[_contentValues.CharacterIndexForSkin].Skins.Count);
                break;
            case ContentCategoryType.Hammers:
                _index = Random.Range(0, GetAllHammersCount());
                break;
            case ContentCategoryType.Emotes:
                _index = Random.Range(0, GetAllEmotesCount());
                break;
            case ContentCategoryType.Banners:
                _index = Random.Range(0, GetAllBannersCount());
                break;
            default:
                break;
        }

        // Writes the pick back into the caller's ContentSelectValues before the unlock check,
        // which reads ContentIndex from it.
        _contentValues.ContentIndex = _index;
        // A locked pick recurses with a fresh draw, one call frame per retry, and the method
        // returns only once an unlocked entry comes up.
        if (GetCategoryUnlocked(_contentValues))
        {
            return _index;
        }

        return GetRandomContent(_contentValues);
    }
    #endregion

    public List<CharacterContentObject> GetAllCharacters()
    {
        return characters;
    }
    public int GetAllCharactersCount()
    {
        return characters.Count;
    }
    public CharacterContentObject GetWeeklyCharacter()
    {
        return weeklyCharacter;
    }
    /// <summary>
    /// Clamps into range: with four characters, 9 gives index 3 and -1 gives 0.
    /// </summary>
    public CharacterContentObject GetCharacter(int _characterIndex)
    {
        int _index = Mathf.Clamp(_characterIndex, 0, characters.Count - 1);
        return characters[_index];
    }
    /// <summary>
    /// Get your current character from saved data and content database
    /// </summary>
    public CharacterContentObject GetCurrentCharacter(int _localIndex)
    {
        // Tutorial runs always use the first character, whatever the player chose.
        if(Singleton<OptionsManager>.Instance.GetTutorialRun())
            return characters[0];
        int _index = Mathf.Clamp(Singleton<MainManager>.Instance.GetCharacterIndex(_localIndex), 0, characters.Count - 1);
        return characters[_index];
    }
    /// <summary>
    /// Static key selector: the weekly option decides between the regular and the equipped
    /// character key.
    /// </summary>
    public static string GetCharacterSaveTitle()
    {
        if (!Singleton<OptionsManager>.Instance.GetWeeklyActive())
        {
            return SAVE_CHARACTER_INDEX;
        }
        return SAVE_EQUIPPED_CHARACTER_INDEX;
    }
    public SkinContentObject GetCurrentSkin(int _localIndex)
    {
        // Fetches the current character twice; the skin index comes from save data keyed by its
        // CharacterOrder and indexes that character's Skins list without clamping.
        return GetCurrentCharacter(_localIndex).Skins[GetSkinIndexEquippedForCharacter(_localIndex, GetCurrentCharacter(_localIndex).CharacterOrder)];
    }
    public int GetSkinIndexEquippedForCharacter(int _localIndex, int _characterIndex)
    {
        // Key is local-player prefix + character index + "skinIndex", so character 3 gives the
        // prefix followed by "3skinIndex"; the stored int is returned unchanged.
        string _saveFile = Singleton<StatsManager>.Instance.GetGameSaveFile();
        string _skinIndexSaveTitle = StatsManager.GetSaveLocalIndex(_localIndex) + _characterIndex.ToString() + SAVE_SKIN_INDEX;

        return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsInt(_saveFile, _skinIndexSaveTitle);
    }

    public List<WeaponContentObject> GetAllWeapons()
    {
        return weapons;
    }
    public int GetAllWeaponsCount()
    {
        return weapons.Count;
    }
    public WeaponContentObject GetWeapon(int _weaponIndex)
    {
        // Same clamping as GetCharacter.
        return weapons[Mathf.Clamp(_weaponIndex, 0, weapons.Count - 1)];
    }
    /// <summary>
    /// Get your current weapon from the saved data and content database
    /// </summary>
    public WeaponContentObject GetCurrentWeapon(int _localIndex)
    {
        // Index comes from MainManager for that local player and is clamped like GetWeapon.
        return weapons[Mathf.Clamp(Singleton<MainManager>.Instance.GetWeaponIndex(_localIndex), 0, weapons.Count - 1)];
    }
    public WeaponContentObject GetDeadMansSwitchWeapon()
    {
        return deadMansSwitchContent;
    }
    public WeaponContentObject GetFriendlyFireWeapon()
    {
        return friendlyFireWeaponConent;
    }
    /// <summary>
    /// Linear search returning the first weapon of that type, or null if none matches.
    /// </summary>
    public WeaponContentObject GetWeaponOfType(WeaponType _type)
    {
        WeaponContentObject _contentObject = null;
        for (int i = 0; i < weapons.Count; i++)
        {
            if (weapons[i].Weapon == _type)
            {
                _contentObject = weapons[i];
                break;
            }
        }
        return _contentObject;
    }
    /// <summary>
    /// Same search as GetWeaponOfType but returns the portrait, or null when nothing matches.
    /// </summary>
    public Sprite GetWeaponImage(WeaponType _type)
    {
        Sprite _icon = null;
        for (int i = 0; i < weapons.Count; i++)
        {
            if (weapons[i].Weapon == _type)
            {
                _icon = weapons[i].GetPortrait();
                break;
            }
        }
        return _icon;
    }
    public WeaponType GetRandomWeapon(bool _seeded)
    {
        // A UnityEngine.Random draw is always made; when seeded, it is replaced by a Shop-offset
        // draw so shop results follow the seed.
        int _weaponIndex = Random.Range(0, weapons.Count);
        if (_seeded)
            _weaponIndex = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, 0, weapons.Count, false);
        return weapons[_weaponIndex].Weapon;
    }
    public WeaponContentObject GetWeeklyWeapon()
    {
        return weeklyWeapon;
    }
    public static string GetWeaponSaveTitle()
    {
        if (!Singleton<OptionsManager>.Instance.GetWeeklyActive())
        {
            return SAVE_WEAPON_INDEX;
        }
        return SAVE_EQUIPPED_WEAPON_INDEX;
    }

    public List<HammerContentObject> GetAllHammers()
    {
        return hammers;
    }
    public int GetAllHammersCount()
    {
        return hammers.Count;
    }
    /// <summary>
    /// Hammers, emotes and banners are not clamped: an index outside the list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public HammerContentObject GetHammer(int _hammerIndex)
    {
        return hammers[_hammerIndex];
    }

    public List<EmoteContentObject> GetAllEmotes()
    {
        return emotes;
    }
    public int GetAllEmotesCount()
    {
        return emotes.Count;
    }
    public EmoteContentObject GetEmote(int _emoteIndex)
    {
        return emotes[_emoteIndex];
    }

    public List<BannerContentObject> GetAllBanners()
    {
        return banners;
    }
    public int GetAllBannersCount()
    {
        return banners.Count;
    }
    public BannerContentObject GetBanner(int _bannerIndex)
    {
        return banners[_bannerIndex];
    }
    #endregion

    #region Entity Content Functions
    public int GetRandomSailorIndex()
    {
        // Seeded draw on the Buddies offset across all sailors.
        return RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Buddies, 0, sailors.Count, false);
    }
    public SailorContentObject GetSailor(int _index)
    {
        return sailors[_index];
    }
    /// <summary>
    /// Returns the first sailor of that type, or null.
    /// </summary>
    public SailorContentObject GetSailor(SailorType _sailorType)
    {
        foreach (SailorContentObject sailorObject in sailors)
        {
            if (sailorObject.Character == _sailorType)
            {
                return sailorObject;
            }
        }
        return null;
    }

    public int GetRandomEggAnimalIndex()
    {
        // When GameManager.Instance is null, the biome bias is skipped and only the seeded draw
        // runs.
        if (GameManager.Instance != null)
        {
            if (GameManager.Instance.GetCurrentBiome().Biome == BiomeType.VegetableStew)
            {
                // Random.Range(0, 10) yields 0 to 9, so 2 to 9 pass: 8 of 10 values force AppleCat
                // in VegetableStew; this roll is unseeded, unlike the fallback draw.
                if (Random.Range(0, 10) > 1)
                {
                    return GetEggAnimalIndex(EggAnimalType.AppleCat);
                }
            }
        }
        // Seeded index over all egg animals.
        return RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Buddies, 0, eggAnimals.Count, false);
    }
    public EggAnimalType GetRandomEggAnimalType()
    {
        return GetEggAnimal(GetRandomEggAnimalIndex()).Character;
    }
    public EggAnimalContentObject GetEggAnimal(int _index)
    {
        return eggAnimals[_index];
    }
    public EggAnimalContentObject GetEggAnimal(EggAnimalType _eggAnimalType)
    {
        foreach (EggAnimalContentObject eggObject in eggAnimals)
        {
            if (eggObject.Character == _eggAnimalType)
            {
                return eggObject;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns 0 when nothing matches, which looks the same as a match at the first position.
    /// </summary>
    public int GetEggAnimalIndex(EggAnimalType _eggAnimalType)
    {
        for (int i = 0; i < eggAnimals.Count; i++)
        {
            if (eggAnimals[i].Character == _eggAnimalType)
            {
                return i;
            }
        }
        return 0;
    }

    public int GetRandomMercenaryIndex()
    {
        if (GameManager.Instance != null)
        {
            if (GameManager.Instance.GetCurrentBiome().Biome == BiomeType.VegetableStew)
            {
                // Seeded roll on Buddies; results above 2 force TurnipBoy in VegetableStew.
                if (RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Buddies, 0, 10, false) > 2)
                {
                    return GetMercenaryIndex(MercenaryType.TurnipBoy);
                }
            }
        }
        // Keeps the candidate only if a 0..1 roll is at or below its SpawnChance and LoopCount has
        // reached LoopsStartAppearing; e.g. SpawnChance 0.3, roll 0.25, loop 2 against
        // LoopsStartAppearing 1 accepts. Otherwise it recurses, repeating the biome check and both
        // rolls.
        int _randomIndex = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Buddies, 0, mercenaries.Count, false);
        MercenaryContentObject _mercenaryObject = GetMercenary(_randomIndex);
        if (RandomSeedManager.GetRandomFloat(RandomSeedOffsetType.Buddies, 0f, 1f) <= _mercenaryObject.SpawnChance && GameManager.Instance.LoopCount >= _mercenaryObject.LoopsStartAppearing)
        {
            return _randomIndex;
        }
        else
        {
            return GetRandomMercenaryIndex();
        }
    }
    public MercenaryContentObject GetMercenary(int _index)
    {
        return mercenaries[_index];
    }
    public MercenaryContentObject GetMercenary(MercenaryType _mercenaryType)
    {
        foreach (MercenaryContentObject mercObject in mercenaries)
        {
            if (mercObject.Character == _mercenaryType)
            {
                return mercObject;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns 0 when not found, as GetEggAnimalIndex does.
    /// </summary>
    public int GetMercenaryIndex(MercenaryType _mercenaryType)
    {
        for (int i = 0; i < mercenaries.Count; i++)
        {
            if (mercenaries[i].Character == _mercenaryType)
            {
                return i;
            }
        }
        return 0;
    }
    #endregion

    #region Other Content Functions
    public BiomeContentObject GetBiomeContent(int _index)
    {
        // Clamped like the other index getters.
        return allBiomes[Mathf.Clamp(_index, 0, allBiomes.Count - 1)];
    }
    /// <summary>
    /// First biome of that type, or null.
    /// </summary>
    public BiomeContentObject GetBiomeOfType(BiomeType _type)
    {
        BiomeContentObject _contentObject = null;
        for (int b = 0; b < allBiomes.Count; b++)
        {
            if (allBiomes[b].Biome == _type)
            {
                _contentObject = allBiomes[b];
                break;
            }
        }
        return _contentObject;
    }

    public PunchCardContentObject GetPunchCardContent(int _index)
    {
        return punchCards[_index];
    }
    public int GetPunchCardCount()
    {
        return punchCards.Count;
    }

    public Sprite GetMoneyIcon(CurrencyType _moneyType)
    {
        // Any currency other than Coins or Bottles falls through to the dollar icon.
        if (_moneyType == CurrencyType.Coins)
        {
            return sprIconCoin;
        }
        else if (_moneyType == CurrencyType.Bottles)
        {
            return sprIconBottle;
        }

        return sprIconDollar;
    }
    public string GetMoneyName(CurrencyType _moneyType)
    {
        // Same fallthrough as GetMoneyIcon: every other currency gets the dollar term.
        if (_moneyType == CurrencyType.Coins)
        {
            return I2.Loc.LocalizationManager.GetTermTranslation(TERM_COINS);
        }
        else if (_moneyType == CurrencyType.Bottles)
        {
            return I2.Loc.LocalizationManager.GetTermTranslation(TERM_BOTTLES);
        }
        return I2.Loc.LocalizationManager.GetTermTranslation(TERM_DOLLARS);
    }


    public List<NPCContentObject> GetNPCList()
    {
        return npcs;
    }
    public NPCContentObject GetNPC(NPCType _npcType)
    {
        for (int i = 0; i < npcs.Count; i++)
        {
            if (npcs[i].NpcType == _npcType)
            {
                return npcs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// True as soon as one rescue NPC is still locked; false for an empty list.
    /// </summary>
    public bool GetRescuesAvailable()
    {
        for (int i = 0; i < rescueNpcs.Count; i++)
        {
            if (!rescueNpcs[i].GetUnlocked())
            {
                return true;
            }
        }
        return false;
    }
    public NPCType GetAvailableRescueNPC()
    {
        for (int i = 0; i < rescueNpcs.Count; i++)
        {
            if (!rescueNpcs[i].GetUnlocked())
            {
                return rescueNpcs[i].NpcType;
            }
        }
        // When every rescue NPC is unlocked, the first one is returned; an empty list throws here.
        return rescueNpcs[0].NpcType;
    }

    public IconContentObject GetIconShoot()
    {
        return iconShoot;
    }
    public IconContentObject GetIconBuild()
    {
        return iconBuild;
    }
    public IconContentObject GetIconSpeed()
    {
        return iconSpeed;
    }
    public IconContentObject GetIconHeart()
    {
        return iconHeart;
    }
    public IconContentObject GetIconBurn()
    {
        return iconBurn;
    }
    public IconContentObject GetIconFreeze()
    {
        return iconFreeze;
    }
    public IconContentObject GetIconShock()
    {
        return iconShock;
    }

    public List<RaftContentObject> GetAllRaftsList()
    {
        return allRafts;
    }
    public RaftContentObject GetRaft(int _raftIndex)
    {
        // Clamped index access.
        return allRafts[Mathf.Clamp(_raftIndex, 0, allRafts.Count - 1)];
    }
    public RaftContentObject GetRaftOfType(RaftType _type)
    {
        RaftContentObject _contentObject;
        // TryGetValue leaves the out value null when the type is missing, so unknown types return
        // null.
        allRaftDictionary.TryGetValue(_type, out _contentObject);
        return _contentObject;
    }
    public Sprite GetRaftImage(RaftType _type)
    {
        RaftContentObject _contentObject;
        allRaftDictionary.TryGetValue(_type, out _contentObject);

        if (_contentObject != null)
        {
            return _contentObject.GetIcon(ContentIconType.Default);
        }

        return null;
    }
    /// <summary>
    /// Candidate comes from UnityEngine.Random or, when seeded, the Shop offset. It must be Super
    /// level and active, and also unlocked unless _checkIfUnlocked is false or progression is
    /// ignored; a rejected candidate recurses with a new draw.
    /// </summary>
    public RaftType GetRandomSuperRaftType(bool _seeded, bool _checkIfUnlocked)
    {
        int _raftIndex = Random.Range(0, allRafts.Count);
        if (_seeded)
            _raftIndex = RandomSeedManager.GetRandomInt(RandomSeedOffsetType.Shop, 0, allRafts.Count, false);
        if (allRafts[_raftIndex].RaftLevel == RaftLevel.Super && allRafts[_raftIndex].IsActive() && (!_checkIfUnlocked || Singleton<OptionsManager>.Instance.GetIgnoreProgression() || (_checkIfUnlocked && allRafts[_raftIndex].GetUnlocked())))
        {
            return allRafts[_raftIndex].RaftType;
        }
        else
        {
            return GetRandomSuperRaftType(_seeded, _checkIfUnlocked);
        }
    }
    public RaftContentObject GetCurrentRaft(int _localIndex)
    {
        // Index comes from MainManager for that player and is used without clamping.
        return allRafts[Singleton<MainManager>.Instance.GetRaftIndex(_localIndex)];
    }
    public RaftContentObject GetWeeklyRaft()
    {
        return weeklyRaft;
    }

    /// <summary>
    /// Returns the live dictionary, so callers see and can change the manager's own lookup.
    /// </summary>
    public Dictionary<TrinketType, TrinketContentObject> GetAllTrinketDictionary()
    {
        return allTrinketDictionary;
    }
    public List<TrinketContentObject> GetAllTrinketList()
    {
        return allTrinkets;
    }
    public TrinketContentObject GetTrinketOfType(TrinketType _type)
    {
        TrinketContentObject _contentObject;
        allTrinketDictionary.TryGetValue(_type, out _contentObject);
        return _contentObject;
    }
    public Sprite GetTrinketImage(TrinketType _type)
    {
        TrinketContentObject _contentObject;
        allTrinketDictionary.TryGetValue(_type, out _contentObject);

        if (_contentObject != null)
        {
            return _contentObject.Icon;
        }

        return null;
    }
    public RarityType RarityChance(RandomSeedOffsetType _randomSeedOffset)
    {
        // One roll maps to bands: above 0.94 Epic, above 0.89 Cursed, above 0.5 Rare, otherwise
        // Common. E.g. 0.92 gives Cursed and exactly 0.5 gives Common; each later test relies on
        // the higher bands having failed.
        float _rarityFloat = RandomSeedManager.GetRandomFloat(_randomSeedOffset, 0f, 1f);
        if (_rarityFloat > 0.94f)
        {
            return RarityType.Epic;
        }
        else if (_rarityFloat > 0.89f)
        {
            return RarityType.Cursed;
        }
        else if (_rarityFloat > 0.5f)
        {
            return RarityType.Rare;
        }

        return RarityType.Common;
    }
    #endregion

    #region Audio
    public void PlayBossSong(BiomeType _biomeType, WaveType _waveType)
    {
        // Boss waves get their own song only in BloodSea and VegetableStew; any Swarm wave gets
        // the swarm song, and every other case, including bosses in other biomes, gets the
        // mini-boss song.
        if (_biomeType == BiomeType.BloodSea && _waveType == WaveType.Boss)
        {
            songKrakenBoss.PlayMusic();
        }
        else if (_biomeType == BiomeType.VegetableStew && _waveType == WaveType.Boss)
        {
            songGodOnion.PlayMusic();
        }
        else if (_waveType == WaveType.Swarm)
        {
            songSwarm.PlayMusic();
        }
        else
        {
            songMiniBoss1.PlayMusic();
        }
    }
    public void PlayMenuSong()
    {
        songMenu.PlayMusic();
    }

    public void PlayAudioGeneralHurt()
    {
        audioGeneralHurt.PlayOneShot();
    }
    public void PlayAudioEnemyHurt(Transform _trans)
    {
        // Spatial instance placed on the given Transform, unlike the one-shot calls.
        audioEnemyHurt.PlaySpacialInstance(_trans);
    }
    public void PlayAudioCriticalHit(Transform _trans)
    {
        audioCriticalHit.PlaySpacialInstance(_trans);
    }
    public void PlayAudioSwapHammer()
    {
        audioSwapHammer.PlayOneShot();
    }
    public void PlayAudioBuyItem()
    {
        audioBuyItem.PlayOneShot();
    }
    public void PlayAudioBuyItemError()
    {
        audioBuyItemError.PlayOneShot();
    }

    public void PlayAudioTrinketPickup()
    {
        audioPickupTrinket.PlayOneShot();
    }
    public void PlayAudioOrangeSoda()
    {
        audioProcOrangeSoda.PlayOneShot();
    }
    public void PlayAudioPlasticFangs()
    {
        audioProcPlasticFangs.PlayOneShot();
    }
    public void PlayAudioTorrolinCreditSwipe()
    {
        audioProcTorrolinCreditCard.PlayOneShot();
    }

    public void PlayAudioRaftReady()
    {
        audioRaftReady.PlayOneShot();
    }
    public void PlayAudioRaftFreeze()
    {
        audioRaftFreeze.PlayOneShot();
    }
    public void PlayAudioRaftsFull()
    {
        // Plays only on the first call after the latch is cleared; later calls do nothing until a
        // raft is placed.
        if (!playedRaftFullMeter)
        {
            playedRaftFullMeter = true;
            audioRaftsFull.PlayOneShot();
        }
    }
    public void PlayAudioRaftPlace(RaftType _raftState, Transform _trans)
    {
        // Clears the rafts-full latch so that sound can play again.
        playedRaftFullMeter = false;

        // Ghost and Default rafts have their own events and every other raft type uses the special
        // one; each stops its current instance before starting a new spatial one at _trans.
        if (_raftState == RaftType.Ghost)
        {
            audioRaftPlaceGhost.StopInstance();
            audioRaftPlaceGhost.PlaySpacialInstance(_trans);
        }
        else if (_raftState == RaftType.Default)
        {
            audioRaftPlace.StopInstance();
            audioRaftPlace.PlaySpacialInstance(_trans);
        }
        else
        {
            audioRaftPlaceSpecial.StopInstance();
            audioRaftPlaceSpecial.PlaySpacialInstance(_trans);
        }
    }

    public void PlayPickupAudio(PickupDropType _dropType)
    {
        // Drop types other than Heart and RaftWood play nothing.
        switch (_dropType)
        {
            case PickupDropType.Heart:
                audioPickupHealth.PlayOneShot();
                break;
            case PickupDropType.RaftWood:
                audioPickupWood.PlayOneShot();
                break;
            default:
                break;
        }
    }
    public void PlayMoneyPickupAudio(MoneyDropType _moneyType)
    {
        // Each listed money drop maps to one event; unlisted types are silent.
        switch (_moneyType)
        {
            case MoneyDropType.Dollar:
                audioPickupDollar.PlayOneShot();
                break;
            case MoneyDropType.Coin:
                audioPickupCoin.PlayOneShot();
                break;
            case MoneyDropType.SmallBag:
                audioPickupMoneySmallBag.PlayOneShot();
                break;
            case MoneyDropType.BigBag:
                audioPickupMoneyMediumBag.PlayOneShot();
                break;
            case MoneyDropType.EpicBag:
                audioPickupMoneyBigBag.PlayOneShot();
                break;
            default:
                break;
        }
    }
    #endregion

    #region Unlocking Content
    /// <summary>
    /// Overload for content objects: the object reports its own unlocked state.
    /// </summary>
    public bool GetCategoryUnlocked(ContentObject _unlockContent)
    {
        return _unlockContent.GetUnlocked();
    }
    /// <summary>
    /// Reads the save file with a enum case on which Content is unlocked within the content manager
    /// </summary>
    public bool GetCategoryUnlocked(ContentSelectValues _contentValues)
    {
        // Most cases read "UNLOCKED_" + Index from the game save file, passing the item's
        // UnlockedByDefault as the third argument.
        int _index = _contentValues.ContentIndex;
        int _characterIndex = _contentValues.CharacterIndexForSkin;

        switch (_contentValues.Category)
        {
            case ContentCategoryType.Characters:
                return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + GetCharacter(_index).Index, GetCharacter(_index).UnlockedByDefault);
            case ContentCategoryType.Weapons:
                // Weapons are delegated because their unlock depends on the selected character.
                return GetWeaponUnlockedForCharacter(_contentValues);
            case ContentCategoryType.Skins:
                // Skins come from the character given by CharacterIndexForSkin.
                SkinContentObject _skinObject = GetCharacter(_characterIndex).Skins[_index];
                return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + _skinObject.Index, _skinObject.UnlockedByDefault);
            case ContentCategoryType.Hammers:
                return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + GetHammer(_index).Index, GetHammer(_index).UnlockedByDefault);
            case ContentCategoryType.Emotes:
                return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + GetEmote(_index).Index, GetEmote(_index).UnlockedByDefault);
            case ContentCategoryType.Banners:
                return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + GetBanner(_index).Index, GetBanner(_index).UnlockedByDefault);
            default:
                return false;
        }
    }
    /// <summary>
    /// Handles specifically the weapon unlock data which has an alternative weapon value
    /// </summary>
    public bool GetWeaponUnlockedForCharacter(ContentSelectValues _contentValues)
    {
        int _index = _contentValues.ContentIndex;

        // The character comes from whichever local player controls the menu, not from the values
        // passed in.
        int _localIndex = Singleton<InputHandlerManager>.Instance.GetMenuPlayerInControl();
        CharacterContentObject _characterObject = GetCharacter(Singleton<MainManager>.Instance.GetCharacterIndex(_localIndex));
        WeaponContentObject _weaponContent = GetWeapon(_index);

        // A character's default weapon counts as unlocked without reading the save.
        if (_characterObject.DefaultWeapon == _weaponContent)
        {
            return true;
        }
        if (_characterObject.AlternateWeapon == _weaponContent)
        {
            // An alternate weapon is unlocked in demo or showcase mode; otherwise it is read from
            // the "_alternate" key, so the plain weapon key does not count for it.
            return Singleton<MainManager>.Instance.GetDemoOrShowcase() || Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + _weaponContent.Index + SAVE_UNLOCKED_ALTERNATE_WEAPON_CLOSER, _weaponContent.UnlockedByDefault);
        }

        // Any other weapon uses the plain weapon key.
        return Singleton<Torrolin.Works.SavingManager>.Instance.GetDataAsBool(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + _weaponContent.Index, _weaponContent.UnlockedByDefault);
    }
    /// <summary>
    /// Unlocks the content and its achievement if it has one
    /// </summary>
    public void UnlockContent(ContentObject _unlockContent)
    {
        // Grants the achievement only when the content names one the player does not already hold;
        // the content unlock runs either way.
        if (_unlockContent.AchievmentIndex != "" && !Singleton<Torrolin.Works.AchievementManager>.Instance.HasAchievement(_unlockContent.AchievmentIndex))
        {
            Singleton<Torrolin.Works.AchievementManager>.Instance.UnlockAchievement(_unlockContent.AchievmentIndex);
        }
        _unlockContent.UnlockContent(true);
    }
    public void UnlockContent(ContentSelectValues _contentValues)
    {
        int _index = _contentValues.ContentIndex;
        int _characterIndex = _contentValues.CharacterIndexForSkin;

        // Writes "UNLOCKED_" + Index as true for the chosen entry; the weapon case writes the
        // plain key only.
        switch (_contentValues.Category)
        {
            case ContentCategoryType.Characters:
                Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + GetCharacter(_index).Index, true);
                break;
            case ContentCategoryType.Weapons:
                Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + GetWeapon(_index).Index, true);
                break;
            case ContentCategoryType.Skins:
                Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + GetCharacter(_characterIndex).Skins[_index].Index, true);
                break;
            case ContentCategoryType.Hammers:
                Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + GetHammer(_index).Index, true);
                break;
            case ContentCategoryType.Emotes:
                Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + GetEmote(_index).Index, true);
                break;
            case ContentCategoryType.Banners:
                Singleton<Torrolin.Works.SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_UNLOCKED_CONTENT + GetBanner(_index).Index, true);
                break;
            default:
                break;
        }
        // One Save after the switch persists the write, and it runs even for categories outside
        // the switch.
        Singleton<Torrolin.Works.SavingManager>.Instance.Save(Singleton<StatsManager>.Instance.GetGameSaveFile());
    }

    public void DebugUnlockAllTrinkets()
    {
        // Does nothing unless ConfigManager reports debug; already unlocked trinkets are skipped,
        // and one Save follows the loop.
        if (Singleton<Torrolin.Works.ConfigManager>.Instance.GetDebug())
        {
            for (int i = 0; i < allTrinkets.Count; i++)
            {
                if (!allTrinkets[i].GetUnlocked())
                {
                    allTrinkets[i].UnlockContent(false);
                }
            }
            Singleton<Torrolin.Works.SavingManager>.Instance.Save(Singleton<StatsManager>.Instance.GetGameSaveFile());
        }
    }
    public void DebugUnlockAllShopCosmetics()
    {
        if (Singleton<Torrolin.Works.ConfigManager>.Instance.GetDebug())
        {
            for (int i = 0; i < npcs.Count; i++)
            {
                // Walks each NPC's AvailableCosmeticContent and unlocks every locked entry,
                // passing false where UnlockContent(ContentObject) passes true.
                if (npcs[i].AvailableCosmeticContent.Count > 0)
                {
                    for (int j = 0; j < npcs[i].AvailableCosmeticContent.Count; j++)
                    {
                        if (!npcs[i].AvailableCosmeticContent[j].GetUnlocked())
                        {
                            npcs[i].AvailableCosmeticContent[j].UnlockContent(false);
                        }
                    }
                }
            }
            Singleton<Torrolin.Works.SavingManager>.Instance.Save(Singleton<StatsManager>.Instance.GetGameSaveFile());
        }
    }

    public void DebugUnlockAllPunchCards()
    {
        if (Singleton<Torrolin.Works.ConfigManager>.Instance.GetDebug())
        {
            for (int i = 0; i < punchCards.Count; i++)
            {
                for (int j = 0; j < punchCards[i].PunchCardItems.Count; j++)
                {
                    // Null slots in a punch card are skipped.
                    if (punchCards[i].PunchCardItems[j] != null)
                    {
                        if (!punchCards[i].PunchCardItems[j].GetUnlocked())
                        {
                            punchCards[i].PunchCardItems[j].UnlockContent(false);
                        }
                    }
                }
            }
            // One Save persists all the punch card unlocks.
            Singleton<Torrolin.Works.SavingManager>.Instance.Save(Singleton<StatsManager>.Instance.GetGameSaveFile());
        }
    }
    #endregion
}
