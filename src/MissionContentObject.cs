/*
 * Mission asset whose progress, completion and reward state live in the game save file, not in the
 * asset. Keys join a prefix with "_" and Index, so Index m1 gives MISSION_PROGRESS__m1 with a
 * double underscore. Gameplay events arrive through the TryMissionIncrement overloads, which check
 * the task type and, when a MissionProgressValues is passed, the filters enabled on this asset.
 * Accepted events call IncrementMissionProgress, which adds progress and sets the completion flag
 * once progressNumber is reached. GetName builds the display text by filling term slots with the
 * target count, the challenge number or fixed text.
 */
using Torrolin.Works;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New Mission Content", menuName = "Content/Mission Content")]
public class MissionContentObject : ContentObject {
    [Header("Properties")]
    [SerializeField] private MissionTaskDifficulty taskDifficulty;
    [SerializeField] private string baseTerm = "";
    /// <summary>
    /// Defaults to two slots, and GetName fills one format argument per slot in array order.
    /// </summary>
    [SerializeField] private MissionTermValues[] missionTerms = new MissionTermValues[2];
    [SerializeField] private int progressNumber;
    [SerializeField] private bool debugProgressMessage;

    [Header("Reward")]
    [SerializeField] private CurrencyType rewardCurrency = CurrencyType.Coins;
    [SerializeField] private ContentObject rewardContent;
    [SerializeField] private int rewardAmount = 5;

    [Header("Task")]
    [SerializeField] private MissionContentObject preMissionToShow;
    [SerializeField] private MissionProgressValues missionProgessValues;

    private const string MISSION_COMPLETE = "MISSION_COMPLETE_";
    private const string MISSION_PROGRESS = "MISSION_PROGRESS_";
    private const string MISSION_REWARDED = "MISSION_REWARDED_";

    public override string GetName() {
        // With null or no slots, baseTerm is translated with no arguments.
        if (missionTerms == null || missionTerms.Length == 0) {
            return I2.Loc.LocalizationManager.GetTranslation($"{baseTerm}");
        } else {
            string[] _missionText = new string[missionTerms.Length];

            for (int i = 0; i < missionTerms.Length; i++) {
                // Example: slots [Progress, Translate] with progressNumber 10 produce the
                // arguments "10" and the second slot's translated text.
                if (missionTerms[i].GetTermType() == MissionTermType.Progress) {
                    _missionText[i] = progressNumber + "";
                } else if (missionTerms[i].GetTermType() == MissionTermType.Challenge) {
                    _missionText[i] = missionProgessValues.GetChallengeNumber() + "";
                } else {
                    _missionText[i] = missionTerms[i].GetText();
                }
            }

            return CoolFunctions.GetFormatedLocalizedText(baseTerm, _missionText);
        }
    }

    public bool GetMissionComplete() {
        // A RescueNPC mission counts as complete once its reward content is unlocked and the
        // reward has not been claimed, even if the saved complete flag is false. After rewarding,
        // only the saved flag decides.
        if (GetMissionTaskType() == MissionTaskType.RescueNPC && !GetMissionRewarded() && GetRewardContent().GetUnlocked()) {
            return true;
        }

        return SavingManager.Instance.GetDataAsBool(StatsManager.Instance.GetGameSaveFile(), $"{MISSION_COMPLETE}{GetMissionSaveTerm()}", false);
    }

    public bool GetMissionRewarded() {
        return SavingManager.Instance.GetDataAsBool(StatsManager.Instance.GetGameSaveFile(), $"{MISSION_REWARDED}{GetMissionSaveTerm()}", false);
    }

    public int GetMissionProgress() {
        return SavingManager.Instance.GetDataAsInt(StatsManager.Instance.GetGameSaveFile(), $"{MISSION_PROGRESS}{GetMissionSaveTerm()}", 0);
    }

    private string GetMissionSaveTerm() {
        return "_" + Index;
    }

    public MissionTaskDifficulty GetDifficulty() {
        return taskDifficulty;
    }

    public int GetProgressNumber() {
        return progressNumber;
    }

    public CurrencyType GetRewardCurrency() {
        return rewardCurrency;
    }

    public ContentObject GetRewardContent() {
        return rewardContent;
    }

    public int GetRewardAmount() {
        return rewardAmount;
    }

    public string GetRewardText() {
        // Example: rewardAmount 5 with Coins gives "5 " followed by the currency name from
        // ContentManager.
        return rewardAmount + " " + ContentManager.Instance.GetMoneyName(rewardCurrency);
    }

    public MissionTaskType GetMissionTaskType() {
        return missionProgessValues.GetMissionTaskType();
    }

    public MissionProgressValues GetMissionProgressValues() {
        return missionProgessValues;
    }

    public override ContentCategoryType GetContentType() {
        return ContentCategoryType.Mission;
    }

    public bool GetDebugComplete(MissionTaskType _taskType) {
        // True only for the DebugCompleteAll task type while the config's debug mode is on.
        if (_taskType == MissionTaskType.DebugCompleteAll && ConfigManager.Instance.GetDebug()) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A completed mission always shows. Otherwise a set prerequisite must be complete first, and
    /// with no prerequisite the mission shows.
    /// </summary>
    public bool CanShowMission() {
        if (GetMissionComplete()) {
            return true;
        }

        if (preMissionToShow != null && !preMissionToShow.GetMissionComplete()) {
            return false;
        }

        return true;
    }

    //Progress
    public void IncrementMissionProgress(int _amount = 1) {
        //Progress
        if (GetMissionProgress() < progressNumber) {
            // Progress only grows while below the target, and one step can overshoot: 4 of 5 plus
            // 3 saves 7. With progressNumber 0 nothing is added, but the mission is marked
            // complete on the first call.
            SetMissionProgress(GetMissionProgress() + _amount);
        }

        //Complete
        if (GetMissionProgress() >= progressNumber) {
            // This runs after the increment and on every call, so a finished mission rewrites its
            // complete flag each time.
            SetMissionComplete(true);
        }
    }
    /// <summary>
    /// Writes only to the save data; nothing in this class calls Save, unlike
    /// ContentObject.UnlockContent.
    /// </summary>
    public void SetMissionProgress(int _value) {
        SavingManager.Instance.SetData(StatsManager.Instance.GetGameSaveFile(), $"{MISSION_PROGRESS}{GetMissionSaveTerm()}", _value);
        if (debugProgressMessage) Debug.Log($"{GetMissionSaveTerm()} is {_value}");
    }
    public void SetMissionComplete(bool _value) {
        SavingManager.Instance.SetData(StatsManager.Instance.GetGameSaveFile(), $"{MISSION_COMPLETE}{GetMissionSaveTerm()}", _value);
        if (debugProgressMessage) Debug.Log($"{GetMissionSaveTerm()} completed!");
    }
    public void SetMissionRewarded(bool _value) {
        SavingManager.Instance.SetData(StatsManager.Instance.GetGameSaveFile(), $"{MISSION_REWARDED}{GetMissionSaveTerm()}", _value);
    }
    public void ResetMissionProgress() {
        SetMissionProgress(0);
        SetMissionComplete(false);
        SetMissionRewarded(false);
    }

    /// <summary>
    /// This overload applies no filters: a matching task type, or DebugCompleteAll in debug mode,
    /// adds _progressAmount directly.
    /// </summary>
    public void TryMissionIncrement(MissionTaskType _missionTaskType, int _progressAmount = 1) {
        if (_missionTaskType == missionProgessValues.GetMissionTaskType() || GetDebugComplete(_missionTaskType)) {
            IncrementMissionProgress(_progressAmount);
        }
    }
    public void TryMissionIncrement(MissionProgressValues _missionProgressValues) {
        // Uses the event's own task type, while the other overload lets the caller name the task
        // type separately.
        CheckToIncrementMissionProgress(_missionProgressValues.GetMissionTaskType(), _missionProgressValues);
    }
    public void TryMissionIncrement(MissionTaskType _missionTaskType, MissionProgressValues _missionProgressValues) {
        CheckToIncrementMissionProgress(_missionTaskType, _missionProgressValues);
    }
    /// <summary>
    /// Each filter enabled on this asset must accept the event, and the first failure ends the
    /// checks. Character, weapon, enemy name, enemy type, biome, drop type and NPC type need
    /// equality. The event's challenge number and squad count must be at least the required value.
    /// </summary>
    private void CheckToIncrementMissionProgress(MissionTaskType _missionTaskType, MissionProgressValues _missionProgressValues) {
        if (_missionTaskType == missionProgessValues.GetMissionTaskType()) {
            bool _validMissionProgress = true;

            if (missionProgessValues.GetCharacterValid() && missionProgessValues.GetCharacter() != _missionProgressValues.GetCharacter()) {
                _validMissionProgress = false;
            } else if (missionProgessValues.GetWeaponValid() && missionProgessValues.GetWeapon() != _missionProgressValues.GetWeapon()) {
                _validMissionProgress = false;
            } else if (missionProgessValues.GetEnemyNameValid() && missionProgessValues.GetEnemyName() != _missionProgressValues.GetEnemyName()) {
                _validMissionProgress = false;
            } else if (missionProgessValues.GetEnemyTypeValid() && missionProgessValues.GetEnemyType() != _missionProgressValues.GetEnemyType()) {
                _validMissionProgress = false;
            } else if (missionProgessValues.GetChallengeNumberValid() && _missionProgressValues.GetChallengeNumber() < missionProgessValues.GetChallengeNumber()) {
                _validMissionProgress = false;
            } else if (missionProgessValues.GetBiomeValid() && missionProgessValues.GetBiomeType() != _missionProgressValues.GetBiomeType()) {
                _validMissionProgress = false;
            } else if (missionProgessValues.GetDropTypeValid() && missionProgessValues.GetDropType() != _missionProgressValues.GetDropType()) {
                _validMissionProgress = false;
            } else if (missionProgessValues.GetNPCTypeValid() && missionProgessValues.GetNPCType() != _missionProgressValues.GetNPCType()) {
                _validMissionProgress = false;
            } else if (missionProgessValues.GetSquadCountValid() && missionProgessValues.GetSquadCount() > _missionProgressValues.GetSquadCount()) {
                _validMissionProgress = false;
            }

            if (_validMissionProgress) {
                IncrementMissionProgress(_missionProgressValues.GetProgressAmount());
            }
        }
    }
}

/// <summary>
/// One slot of mission text. Translate slots translate insertedText, and other types return
/// insertedText as it is written.
/// </summary>
[Serializable]
public struct MissionTermValues {
    [SerializeField] private MissionTermType termType;
    [SerializeField] private string insertedText;

    public MissionTermType GetTermType() {
        return termType;
    }

    /// <summary>
    /// GetName calls this only for slots that are neither Progress nor Challenge; those two are
    /// replaced by numbers there, and their insertedText is not read.
    /// </summary>
    public string GetText() {
        if (termType == MissionTermType.Translate) {
            return I2.Loc.LocalizationManager.GetTranslation($"{insertedText}");
        } else {
            return insertedText;
        }
    }
}
