/*
 * Fills one mission row from a MissionContentObject: the description, progress shown as current
 * over target, and the reward, shown either as a currency icon with text or as a content item's
 * icon and name. Completed missions hide the progress, show the completed overlays and move the
 * row to the end of its parent.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MissionContentController : MonoBehaviour
{
    private const string TERM_REWARD = "game_reward_insert";

    #region References

    [Header("References")]
    [SerializeField] MissionContentObject missionContent = null;
    [SerializeField] TMP_Text descriptionText = null;
    [SerializeField] TMP_Text progressText = null;
    [SerializeField] TMP_Text rewardText = null;
    [SerializeField] Image rewardImage = null;
    [SerializeField] Image completedGreyOut = null;
    [SerializeField] Image completedGreyBacking = null;
    [SerializeField] Image completedImage = null;

    #endregion

    /// <summary>
    /// Applies the serialized mission at startup. Setup can be called again later with a different
    /// mission.
    /// </summary>
    void Start()
    {
        Setup(missionContent);
    }

    public void Setup(MissionContentObject _mission)
    {
        missionContent = _mission;

        descriptionText.text = missionContent.GetName();
        // For example, progress 3 with a target of 10 shows "3/10".
        progressText.text = missionContent.GetMissionProgress().ToString() + "/" + missionContent.GetProgressNumber().ToString();

        //Money
        if (missionContent.GetRewardCurrency() != CurrencyType.Content)
        {
            // Any currency other than Content is shown as a money icon with reward text at normal
            // scale.
            rewardImage.sprite = ContentManager.Instance.GetMoneyIcon(missionContent.GetRewardCurrency());
            rewardText.text = missionContent.GetRewardText();
            rewardImage.transform.localScale = Vector3.one;
        }
        //Content
        else
        {
            ContentObject content = missionContent.GetRewardContent();
            rewardImage.sprite = content.GetIcon(ContentIconType.Default);

            // Banner rewards show their name combined with the content name, and all other content
            // shows just its name.
            if(content.GetContentType() == ContentCategoryType.Banners)
            {
                rewardText.text = content.GetNamePlusContentName();
            }
            else
            {
                rewardText.text = content.GetName();
            }
            
            if(content.GetContentType() == ContentCategoryType.Npc)
            {
                // NPC icons are drawn at 1.25 times scale. Every branch sets the scale, so a
                // reused row never keeps the previous scale.
                rewardImage.transform.localScale = Vector3.one * 1.25f;
            }
            else
            {
                rewardImage.transform.localScale = Vector3.one;
            }
        }

        progressText.enabled = !_mission.GetMissionComplete();

        completedImage.enabled = _mission.GetMissionComplete();
        completedGreyOut.enabled = _mission.GetMissionComplete();
        completedGreyBacking.enabled = _mission.GetMissionComplete();

        if (_mission.GetMissionComplete())
        {
            // Completed rows move to the last sibling, so under a layout they appear after
            // incomplete ones, in the order Setup was called.
            this.transform.SetAsLastSibling();
        }
    }
}
