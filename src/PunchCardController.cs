/*
 * Fills the punch card panel for one character. SetCharacter looks up the character's content,
 * applies the given skin's portrait with the character's punch card offset and size, writes the
 * name, and then works out the next reward. The next reward is the first non-null item in the
 * character's punch card list after the current level. Its icon and a localized count of levels
 * left are shown, or the reward panel is hidden once the level has reached the last item. The
 * experience bar is only held here and handed out to callers.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class PunchCardController : MonoBehaviour
{
    private const string TERM_NEXT_REWARD = "menu_punch_card_next_reward";
    private const string TERM_NEXT_REWARD_PLURAL = "menu_punch_card_next_reward_plural";

    [Header("References")]
    [SerializeField]
    private ExperienceBarController experienceBar = null;

    [SerializeField]
    private Image characterPortrait = null;
    [SerializeField]
    private RectTransform characterPortraitRectTrans = null;
    [SerializeField]
    private Image rewardIcon = null;
    [SerializeField]
    private TMP_Text characterNameText = null;
    [SerializeField]
    private TMP_Text rewardText = null;
    [SerializeField]
    private CanvasGroup nextRewardCanvasGroup = null;

    private CharacterContentObject characterContent = null;

    public void SetCharacter(CharacterType _character, SkinContentObject _skinContent)
    {
        characterContent = ContentManager.Instance.GetCharacter((int)_character);
        // When no content is found for the character nothing changes, so the panel keeps its
        // previous character.
        if (characterContent != null)
        {
            characterPortrait.sprite = _skinContent.Portrait;
            characterPortraitRectTrans.anchoredPosition = characterContent.PunchCardDisplayOffset;
            characterPortraitRectTrans.sizeDelta = characterContent.PunchCardDisplaySize;

            characterNameText.text = characterContent.GetName();

            DisplayNextReward();
        }
    }

    private void DisplayNextReward()
    {
        // Reads characterContent, so this only runs after SetCharacter has found content.
        int currentLevel = StatsManager.Instance.GetCharacterLevel(characterContent.Character);
        PunchCardContentObject punchCardContent = ContentManager.Instance.GetPunchCardContent((int)characterContent.Character);
        // The level is used as an index into PunchCardItems. With 10 items, a level of 9 or more
        // leaves no later slot, so the reward panel is hidden.
        if (currentLevel >= punchCardContent.PunchCardItems.Count - 1)
        {
            CoolFunctions.DisplayCanvasGroup(nextRewardCanvasGroup, false, false);
            return;
        }

        ContentObject nextReward = null;
        int levelsUntilReward = 0;
        // Scans forward from the level after the current one. For example, at level 2 with slot 3
        // null and slot 4 set, the result is slot 4 with levelsUntilReward 2.
        for (int i = currentLevel + 1; i < punchCardContent.PunchCardItems.Count; i++)
        {
            if (punchCardContent.PunchCardItems[i] != null)
            {
                nextReward = punchCardContent.PunchCardItems[i];
                levelsUntilReward = i - currentLevel;
                break;
            }
        }
        // If every later slot is null, the icon and text keep their old values, but the panel is
        // still shown.
        if (nextReward != null)
        {
            rewardIcon.sprite = nextReward.GetIcon(ContentIconType.WhiteOutline);
            rewardText.text = GenerateNextRewardText(levelsUntilReward);
        }
        CoolFunctions.DisplayCanvasGroup(nextRewardCanvasGroup, true, false);
    }

    public ExperienceBarController GetExperienceBar()
    {
        return experienceBar;
    }

    private string GenerateNextRewardText(int _levelsUntilReward)
    {
        // A count of exactly one uses the singular term. Any other count is passed as text into
        // the plural term.
        if (_levelsUntilReward == 1)
        {
            return LocalizationManager.GetTranslation(TERM_NEXT_REWARD);
        }
        else
        {
            return CoolFunctions.GetFormatedLocalizedText(TERM_NEXT_REWARD_PLURAL, _levelsUntilReward.ToString());
        }
    }
}
