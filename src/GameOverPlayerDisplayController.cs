/*
 * Fills one player's panel on the results screen. Setup fills the banner from the GamePlayer,
 * snapshots that player's run stats into resultsStruct, then draws the trinkets and stat entries.
 * SetShowPoints redraws the same entries either from the snapshot or from point values derived
 * from it, and puts the point total in the header. Single-display panels show only kills, deaths
 * and rafts, with no trinkets. Panels not marked local mirror their player's ready flag every
 * frame.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GameOverPlayerDisplayController : MonoBehaviour
{
    private const string TERM_KILLS = "game_kills";
    private const string TERM_DEATHS = "game_deaths";
    private const string TERM_RAFTS = "game_rafts";
    private const string TERM_SUPER_RAFTS = "game_super_rafts";
    private const string TERM_DAMAGE_DEALT = "game_damage_dealt";
    private const string TERM_MONEY_COLLECTED = "game_money_collected";
    private const string TERM_MONEY_SPENT = "game_money_spent";
    private const string TERM_TRINKETS = "game_trinkets";
    private const string TERM_TRINKETS_COUNT = "game_trinkets_count";
    private const string TERM_BOSS_KILLS = "game_boss_kills";

    private const string TERM_STATS = "game_stats";
    private const string TERM_POINTS = "game_points";

    #region Variables
    [Header("References")]
    [SerializeField] private BannerPlayerDisplayController bannerPlayerDisplay = null;
    [SerializeField] private OptionScrollParentController optionScrollParent = null;
    [SerializeField] private TMP_Text statsHeaderText = null;

    [Header("Trinkets")]
    [SerializeField] private GameObject trinketPrefab = null;
    [SerializeField] private Transform trinketBox = null;
    [SerializeField] private TMP_Text trinketHeaderText = null;

    [Header("Stat References")]
    [SerializeField] private GameResultStatEntryController killCountStat = null;
    [SerializeField] private GameResultStatEntryController deathCountStat = null;
    [SerializeField] private GameResultStatEntryController raftCountStat = null;
    [SerializeField] private GameResultStatEntryController superRaftCountStat = null;
    [SerializeField] private GameResultStatEntryController damageDealtStat = null;
    [SerializeField] private GameResultStatEntryController moneyCollectedStat = null;
    [SerializeField] private GameResultStatEntryController moneySpentStat = null;
    [SerializeField] private GameResultStatEntryController bossKillsStat = null;
    [SerializeField] private GameResultStatEntryController trinketsCollectedStat = null;

    private GamePlayer gamePlayerRef = null;
    /// <summary>
    /// Raw stat snapshot; only Setup overwrites it, so switching back from points restores the
    /// original numbers.
    /// </summary>
    private GamePlayerResultsStruct resultsStruct;
    private bool localPlayer = false;
    private bool singleDisplay = false;

    /// <summary>
    /// Trinket types that already have an icon, so each type is drawn once with its count.
    /// </summary>
    [SerializeField] private List<TrinketType> trinketTypesObtained = new List<TrinketType>();

    /// <summary>
    /// The player's stat slot, used for every per-player stats query; -1 until Setup runs.
    /// </summary>
    private int localStatIndex = -1;

    #endregion

    #region Core

    private void Update()
    {
        // Local panels are skipped, so their banner ready state changes only through direct
        // ReadyUp calls.
        if (!localPlayer &&
            gamePlayerRef != null)
        {
            ReadyUp(gamePlayerRef.GetRetryReadyUp());
        }
    }

    public void ReadyUp(bool _on)
    {
        bannerPlayerDisplay.ReadyUp(_on);
    }

    public void SetLocalPlayer(bool _on)
    {
        localPlayer = _on;
    }

    public void Setup(GamePlayer _gamePlayer, bool _singleDisplay)
    {
        gamePlayerRef = _gamePlayer;
        // Must be set before SetupTrinkets and the stat queries below, which all read it.
        localStatIndex = _gamePlayer.GetStatIndex();
        singleDisplay = _singleDisplay;

        #region Banner Setup
        bannerPlayerDisplay.SetPlayerBannerType(PlayerBannerType.GameOver);
        bannerPlayerDisplay.SetCharacter(_gamePlayer.GetCharacterContentObject().Character, _gamePlayer.GetSkinIndex());
        bannerPlayerDisplay.SetWeaponImage(_gamePlayer.GetChosenWeaponContentObject().GetIcon(ContentIconType.WhiteOutline));
        bannerPlayerDisplay.SetBannerImage(_gamePlayer.GetBannerContentObject().BannerSprite);
        bannerPlayerDisplay.SetPlayerName(_gamePlayer.GetPlayerName());
        bannerPlayerDisplay.SetAccountLevel(_gamePlayer.GetAccountLevel());
        bannerPlayerDisplay.SetCharacterLevel(_gamePlayer.GetCharacterLevel());
        bannerPlayerDisplay.SetHost(_gamePlayer.GetRoomPlayerProperties().IsHost);
        #endregion

        // Damage is rounded by ConvertToDecimalPlace2, multiplied by 10 and truncated, so 12.34
        // becomes 123. Money collected and boss kills use getters without the stat index, so every
        // panel receives the same values for them.
        GamePlayerResultsStruct results = new GamePlayerResultsStruct
        {
            Kills = GameStatsManager.Instance.GetKills(localStatIndex),
            Deaths = GameStatsManager.Instance.GetDeaths(localStatIndex),
            Rafts = GameStatsManager.Instance.GetRaftsBuilt(localStatIndex),
            SuperRafts = GameStatsManager.Instance.GetSuperRaftsBuilt(localStatIndex),
            DamageDealt = (int)(GameStatsManager.Instance.GetDamageDealt(localStatIndex).ConvertToDecimalPlace2() * 10.0f),
            MoneyCollected = GameStatsManager.Instance.GetMoneyTotal(),
            MoneySpent = GameStatsManager.Instance.GetMoneySpent(localStatIndex),
            BossKills = GameStatsManager.Instance.GetBossKills(),
            TrinketsCollected = TrinketManager.Instance.GetTrinketTotalCount(localStatIndex)
        };

        SetupTrinkets();
        SetupStats(results, true);

        // Single-display panels leave the header text as it is.
        if (!singleDisplay)
        {
            statsHeaderText.text = LocalizationManager.GetTermTranslation(TERM_STATS);
        }

        // The scroll parent is optional on the prefab.
        if (optionScrollParent != null)
        {
            optionScrollParent.Setup(localStatIndex);
        }
    }

    /// <summary>
    /// _setResults true stores the values as the raw snapshot; redraws of points pass false so the
    /// snapshot keeps the raw numbers. Values use "N0", whole numbers with group separators, so
    /// 12345 shows as "12,345" under an English culture.
    /// </summary>
    public void SetupStats(GamePlayerResultsStruct _results, bool _setResults)
    {
        if (_setResults)
        {
            resultsStruct = _results;
        }

        killCountStat.SetTitleText(LocalizationManager.GetTermTranslation(TERM_KILLS) + ": ");
        killCountStat.SetValueText(_results.Kills.ToString("N0"));

        deathCountStat.SetTitleText(LocalizationManager.GetTermTranslation(TERM_DEATHS) + ": ");
        deathCountStat.SetValueText(_results.Deaths.ToString("N0"));

        raftCountStat.SetTitleText(LocalizationManager.GetTermTranslation(TERM_RAFTS) + ": ");
        raftCountStat.SetValueText(_results.Rafts.ToString("N0"));

        // The last six entries are written only on full panels.
        if (!singleDisplay)
        {
            superRaftCountStat.SetTitleText(LocalizationManager.GetTermTranslation(TERM_SUPER_RAFTS) + ": ");
            superRaftCountStat.SetValueText(_results.SuperRafts.ToString("N0"));

            damageDealtStat.SetTitleText(LocalizationManager.GetTermTranslation(TERM_DAMAGE_DEALT) + ": ");
            damageDealtStat.SetValueText(_results.DamageDealt.ToString("N0"));

            moneyCollectedStat.SetTitleText(LocalizationManager.GetTermTranslation(TERM_MONEY_COLLECTED) + ": ");
            moneyCollectedStat.SetValueText(_results.MoneyCollected.ToString("N0"));

            moneySpentStat.SetTitleText(LocalizationManager.GetTermTranslation(TERM_MONEY_SPENT) + ": ");
            moneySpentStat.SetValueText(_results.MoneySpent.ToString("N0"));

            bossKillsStat.SetTitleText(LocalizationManager.GetTermTranslation(TERM_BOSS_KILLS) + ": ");
            bossKillsStat.SetValueText(_results.BossKills.ToString("N0"));

            trinketsCollectedStat.SetTitleText(LocalizationManager.GetTermTranslation(TERM_TRINKETS_COUNT) + ": ");
            trinketsCollectedStat.SetValueText(_results.TrinketsCollected.ToString("N0"));
        }
    }

    /// <summary>
    /// Points are recomputed from the snapshot on every toggle, and the header shows their sum,
    /// such as "&lt;points term&gt;: 1,234".
    /// </summary>
    public void SetShowPoints(bool _showPoints)
    {
        if (!_showPoints)
        {
            statsHeaderText.text = LocalizationManager.GetTermTranslation(TERM_STATS);
            SetupStats(resultsStruct, false);
        }
        else
        {
            GamePlayerResultsStruct points = CalculateResultsPoints(resultsStruct);
            string pointsTotal = GetTotalPoints(points).ToString("N0");
            statsHeaderText.text = LocalizationManager.GetTermTranslation(TERM_POINTS) + ": " + pointsTotal;
            SetupStats(points, false);
        }
    }
    #endregion

    #region Trinkets
    public void SetupTrinkets()
    {
        // Single-display panels and players with no trinkets get the box hidden when it exists,
        // and no header.
        if (singleDisplay || TrinketManager.Instance.GetTrinketTotalCount(localStatIndex) <= 0)
        {
            if (trinketBox != null)
            {
                trinketBox.gameObject.SetActive(false);
            }

            return;
        }

        trinketHeaderText.text = LocalizationManager.GetTermTranslation(TERM_TRINKETS) + " (" + TrinketManager.Instance.GetTrinketTotalCount(localStatIndex).ToString() + ")";

        // Walks the player's trinket list up to the total count and skips types already drawn. For
        // example, the list [A, A, B] gives a header count of 3 and two icons, each with the count
        // from GetTrinketCount.
        for (int i = 0; i < TrinketManager.Instance.GetTrinketTotalCount(localStatIndex); i++)
        {
            if (!trinketTypesObtained.Contains(TrinketManager.Instance.GetPlayerTrinkets(localStatIndex)[i]))
            {
                TrinketContentObject trinketContentObject = Singleton<ContentManager>.Instance.GetTrinketOfType(TrinketManager.Instance.GetPlayerTrinkets(localStatIndex)[i]);
                TrinketObtainedDisplayController trinketObtainedDisplay = Instantiate(trinketPrefab, trinketBox).GetComponent<TrinketObtainedDisplayController>();
                trinketObtainedDisplay.SetTrinketContent(trinketContentObject);
                trinketObtainedDisplay.SetImage(trinketContentObject.Icon);
                trinketObtainedDisplay.SetCount(TrinketManager.Instance.GetTrinketCount(localStatIndex, trinketContentObject.Trinket));
                trinketTypesObtained.Add(trinketContentObject.Trinket);
            }
        }
    }
    #endregion

    /// <summary>
    /// Converts each raw field through its own StatsManager points function, keeping the same
    /// struct shape so SetupStats can draw the result.
    /// </summary>
    private GamePlayerResultsStruct CalculateResultsPoints(GamePlayerResultsStruct _originalResults)
    {
        GamePlayerResultsStruct pointsStruct = new GamePlayerResultsStruct
        {
            Kills = Singleton<StatsManager>.Instance.GetPointsKills(_originalResults.Kills),
            Deaths = Singleton<StatsManager>.Instance.GetPointsDeaths(_originalResults.Deaths),
            Rafts = Singleton<StatsManager>.Instance.GetPointsRaftsBuilt(_originalResults.Rafts),
            SuperRafts = Singleton<StatsManager>.Instance.GetPointsSuperRaftsBuilt(_originalResults.SuperRafts),
            DamageDealt = Singleton<StatsManager>.Instance.GetPointsDamageDealt(_originalResults.DamageDealt),
            MoneyCollected = Singleton<StatsManager>.Instance.GetPointsMoneyCollected(_originalResults.MoneyCollected),
            MoneySpent = Singleton<StatsManager>.Instance.GetPointsMoneySpent(_originalResults.MoneySpent),
            BossKills = Singleton<StatsManager>.Instance.GetPointsBossKills(_originalResults.BossKills),
            TrinketsCollected = Singleton<StatsManager>.Instance.GetPointsTrinketsCollected(_originalResults.TrinketsCollected)
        };

        return pointsStruct;
    }

    /// <summary>
    /// Adds all nine fields, with DamageDealt cast to int before the sum.
    /// </summary>
    private int GetTotalPoints(GamePlayerResultsStruct _points)
    {
        return _points.Kills + _points.Deaths + _points.Rafts + _points.SuperRafts + ((int)_points.DamageDealt)
            + _points.MoneyCollected + _points.MoneySpent + _points.BossKills + _points.TrinketsCollected;
    }
}
