/*
 * Fills one row of a challenge leaderboard from a plain ChallengeLeaderboardEntry record: the
 * rank, name, formatted score and progress text, plus icons looked up by index in ContentManager.
 * Setup takes the record, the squad size being viewed and whether the row belongs to the player.
 * The player's own row puts a localized squad-size word from GetSquadTerm before the rank, and
 * other rows show squad-size dots instead. The row's CanvasGroup is cached in Start and returned
 * by GetCanvasGroup.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class ChallengeLeaderboardEntry
{
    public int Rank;
    public string PlayerName;
    public int Score;
    public int PlayerCount;
    public int Biome;
    public int LevelIndex;
    public int WaveIndex;
    public int LoopIndex;
    public int CharacterIndex;
    public int SkinIndex;
    public int WeaponIndex;
    public int RaftIndex;
}

public class ChallengeLeaderboardEntryController : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// These are localization term keys for squad sizes one to four, read by GetSquadTerm.
    /// </summary>
    public const string TERM_SOLO = "menu_solo";
    public const string TERM_DUO = "menu_duo";
    public const string TERM_TRIO = "menu_trio";
    public const string TERM_SQUAD = "menu_squad";

    #region References

    [Header("Text")]
    [SerializeField] private TMP_Text rankText;
    [SerializeField] private TMP_Text playerNameText;
    [SerializeField] private TMP_Text scoreText;
    [SerializeField] private TMP_Text waveLevelText;
    [Header("Images")]
    [SerializeField] private Image[] squadCountDots = new Image[4];
    [SerializeField] private Image characterIcon;
    [SerializeField] private Image weaponIcon;
    [SerializeField] private Image superRaftIcon;
    [SerializeField] private Image biomeIcon;

    #endregion

    private CanvasGroup canvasGroup;

    #endregion

    #region Start/update methods

    // Start is called before the first frame update
    void Start()
    {
        // Because the group is cached here, GetCanvasGroup returns null until Start has run.
        canvasGroup = GetComponent<CanvasGroup>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    #endregion

    #region Setup

    public void Setup(ChallengeLeaderboardEntry _dailyEntry, int _squadCountViewing, bool _yourEntry = false)
    {
        if (_yourEntry)
        {
            // For example, PlayerCount 2 with Rank 15 gives the translated duo term followed by "
            // #15". The dots are not touched in this branch, so they keep their earlier state.
            rankText.text = GetSquadTerm(_dailyEntry.PlayerCount) + " #" + _dailyEntry.Rank.ToString();
        }
        else
        {
            rankText.text = "#" + _dailyEntry.Rank.ToString();
            for (int i = 0; i < squadCountDots.Length; i++)
            {
                // Dots show only when _squadCountViewing is 0; then PlayerCount 3 lights dots 0, 1
                // and 2 and hides dot 3.
                if (_dailyEntry.PlayerCount > i && _squadCountViewing == 0)
                {
                    squadCountDots[i].enabled = true;
                }
                else
                {
                    squadCountDots[i].enabled = false;
                }
            }
        }
        // The N0 format adds group separators and drops decimals for the current culture, so
        // 1234567 becomes 1,234,567 under an English culture.
        scoreText.text = _dailyEntry.Score.ToString("N0");
        playerNameText.text = _dailyEntry.PlayerName;
        biomeIcon.sprite = Singleton<ContentManager>.Instance.GetBiomeContent(_dailyEntry.Biome).BiomeIcon;
        // SkinIndex indexes the character's Skins directly, so it must lie within that
        // collection's range.
        characterIcon.sprite = Singleton<ContentManager>.Instance.GetCharacter(_dailyEntry.CharacterIndex).Skins[_dailyEntry.SkinIndex].Icon;
        // Stored integers are cast straight to WeaponType and RaftType before the lookup.
        weaponIcon.sprite = Singleton<ContentManager>.Instance.GetWeaponOfType((WeaponType)_dailyEntry.WeaponIndex).GetIcon(ContentIconType.WhiteOutline);
        superRaftIcon.sprite = Singleton<ContentManager>.Instance.GetRaftOfType((RaftType)_dailyEntry.RaftIndex).GetIcon(ContentIconType.Default);
        // The level is shown one-based while loop and wave are shown as stored: LoopIndex 2,
        // LevelIndex 0 and WaveIndex 5 give "L2 1-5".
        waveLevelText.text = "L" + _dailyEntry.LoopIndex.ToString() + " " + (_dailyEntry.LevelIndex + 1).ToString() + "-" + _dailyEntry.WaveIndex.ToString();
    }

    #endregion

    public CanvasGroup GetCanvasGroup()
    {
        return canvasGroup;
    }

    /// <summary>
    /// Any count outside 1 to 4 returns an empty string.
    /// </summary>
    public static string GetSquadTerm(int _playerCount)
    {
        switch (_playerCount)
        {
            case 1:
                return LocalizationManager.GetTermTranslation(TERM_SOLO);
            case 2:
                return LocalizationManager.GetTermTranslation(TERM_DUO);
            case 3:
                return LocalizationManager.GetTermTranslation(TERM_TRIO);
            case 4:
                return LocalizationManager.GetTermTranslation(TERM_SQUAD);
            default:
                break;
        }

        return "";
    }
}
