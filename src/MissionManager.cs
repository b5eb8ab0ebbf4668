/*
 * Picks, saves and restores the day's daily missions and passes progress events on to missions.
 * Setup compares a date with the stored mission date. A new date draws fresh dailies through
 * RefreshDailyMissions, which writes each slot's pool index to the save file. A first call on an
 * unchanged date reads those indexes back through LoadDailyMissions instead. The CallMissionUpdate
 * overloads hand each event to every milestone mission, then to every active daily mission, while
 * LocalLoadoutValues is a separate serializable record of loadout indexes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Torrolin.Works;
using DG.Tweening;
using Mirror;

[System.Serializable]
public struct LocalLoadoutValues
{
    public int CharacterIndex;
    public int SkinIndex;
    public int WeaponIndex;
    public int HammerIndex;
    public int BannerIndex;
    public int RaftIndex;
    public int[] EmoteIndexes;
    public int EquippedCharacterIndex;
    public int EquippedWeaponIndex;




    /// <summary>
    /// Every index starts at zero, and the emote array gets _emoteSize zeroed slots.
    /// </summary>
    public LocalLoadoutValues(int _emoteSize)
    {
        CharacterIndex = 0;
        SkinIndex = 0;
        WeaponIndex = 0;
        HammerIndex = 0;
        BannerIndex = 0;
        RaftIndex = 0;
        EmoteIndexes = new int[_emoteSize];
        EquippedCharacterIndex = 0;
        EquippedWeaponIndex = 0;
    }
}

public class MissionManager : Singleton<MissionManager>
{
    // ---- Data ----
    public const int DAILY_MISSION_COUNT = 3;

    /// <summary>
    /// Each daily slot i is saved under this prefix followed by i, from 0 to DAILY_MISSION_COUNT -
    /// 1.
    /// </summary>
    private const string SAVE_DAILY_PREFIX = "SAVE_MISSION_DAILY_";


    // ---- Mission Content ----
    [Header("Content")]
    [SerializeField] List<MissionContentObject> activeDailyMissions = new List<MissionContentObject>();

    // Hard Coded Content
    [SerializeField] List<MissionContentObject> milestoneMissions = new List<MissionContentObject>();
    [SerializeField] List<MissionContentObject> dailyMissions = new List<MissionContentObject>();
    [SerializeField] List<MissionContentObject> eventMissions = new List<MissionContentObject>();


    /// <summary>
    /// Marks that daily missions are in memory, so later Setup calls on the same date skip
    /// reloading them from the save.
    /// </summary>
    private bool setup = false;


    private void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    // ---- Setup ----
    public void Setup(int _localDate)
    {
        // A changed date stores the new date and rerolls the dailies; this path sets setup even if
        // it was already true.
        if (_localDate != Singleton<StatsManager>.Instance.GetMissionDate())
        {
            Singleton<StatsManager>.Instance.SetMissionDate(_localDate);

            RefreshDailyMissions();
            setup = true;

            return;
        }

        if (!setup)
        {
            LoadDailyMissions();
            setup = true;
        }
    }

    public void RefreshDailyMissions()
    {
        activeDailyMissions.Clear();

        bool containsCurrency = false;
        bool containsBottle = false;

        // Random - Selection
        for (int i = 0; i < DAILY_MISSION_COUNT; i++)
        {
            int index = UnityEngine.Random.Range(0, dailyMissions.Count);
            // The reset and the save below run before the pick is checked, and a rejected pick
            // retries the same slot, so its saved index is overwritten by the next try.
            MissionContentObject nextMission = dailyMissions[index];

            // Resets mission
            nextMission.ResetMissionProgress();

            // Save Daily mission index
            Singleton<SavingManager>.Instance.SetData(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_DAILY_PREFIX + i.ToString(), index);

            // Ensure missions aren't repeated
            bool addMission = true;
            // A pick is rejected if it is already active, or if it is Hard and
            // CheckMissionDifficulty refuses it.
            if (!activeDailyMissions.Contains(nextMission) && CheckMissionDifficulty(nextMission.GetDifficulty()))
            {
                // Ensure missions of both currency availability

                if (i == DAILY_MISSION_COUNT-1)
                {
                    // On the last slot, a missing bottle reward is demanded first, then a missing
                    // coin reward. Example: two coin missions already drawn means only a bottle
                    // mission fills slot 2; one coin and one bottle means any unique, allowed
                    // mission does.
                    if (!containsBottle && nextMission.GetRewardCurrency() != CurrencyType.Bottles)
                    {
                        addMission = false;
                    }
                    else if (!containsCurrency && nextMission.GetRewardCurrency() != CurrencyType.Coins)
                    {
                        addMission = false;
                    }
                }
            }   
            else
            {
                // Loop back to try again
                addMission = false;
            }

            // Add a new mission
            if (addMission)
            {
                activeDailyMissions.Add(nextMission);

                if (nextMission.GetRewardCurrency() == CurrencyType.Coins)
                {
                    containsCurrency = true;
                }
                else if (nextMission.GetRewardCurrency() == CurrencyType.Bottles)
                {
                    containsBottle = true;
                }
                
            }
            else
            {
                // Undoes the loop's increment so the same slot is drawn again.
                i--;
            }
        }
    }

    public void LoadDailyMissions()
    {
        activeDailyMissions.Clear();

        for (int i = 0; i < DAILY_MISSION_COUNT; i++)
        {
            // When no index is saved for a slot, the default i loads dailyMissions[i] into slot i.
            int index = Singleton<SavingManager>.Instance.GetDataAsInt(Singleton<StatsManager>.Instance.GetGameSaveFile(), SAVE_DAILY_PREFIX + i.ToString(), i);
            MissionContentObject loadedMission = dailyMissions[index];

            activeDailyMissions.Add(loadedMission);
        }
    }

    // ---- Content Management ----
    public int GetMilestoneMissionCount()
    {
        return milestoneMissions.Count;
    }

    public int GetActiveDailyMissionCount()
    {
        return activeDailyMissions.Count;
    }

    public MissionContentObject GetMilestoneMission(int _index)
    {
        return milestoneMissions[_index];
    }

    public MissionContentObject GetActiveDailyMission(int _index)
    {
        return activeDailyMissions[_index];
    }

    // ---- Mission Triggers ----
    public void CallMissionUpdate(MissionTaskType _missionTaskType, int _progressAmount = 1)
    {
        // Misson Tasks
        for (int i = 0; i < milestoneMissions.Count; i++)
        {
            // Milestones get the progress first, then active dailies; eventMissions and inactive
            // dailies get nothing.
            milestoneMissions[i].TryMissionIncrement(_missionTaskType, _progressAmount);
        }

        for (int i = 0; i < activeDailyMissions.Count; i++)
        {
            activeDailyMissions[i].TryMissionIncrement(_missionTaskType, _progressAmount);
        }
    }

    public void CallMissionUpdate(MissionProgressValues _missionProgressValues)
    {
        // Misson Tasks
        for (int i = 0; i < milestoneMissions.Count; i++)
        {
            milestoneMissions[i].TryMissionIncrement(_missionProgressValues);
        }

        for (int i = 0; i < activeDailyMissions.Count; i++)
        {
            activeDailyMissions[i].TryMissionIncrement(_missionProgressValues);
        }
    }
    public void CallMissionUpdate(MissionTaskType _missionTaskType, MissionProgressValues _missionProgressValues)
    {
        for (int i = 0; i < milestoneMissions.Count; i++)
        {
            milestoneMissions[i].TryMissionIncrement(_missionTaskType, _missionProgressValues);
        }

        for (int i = 0; i < activeDailyMissions.Count; i++)
        {
            activeDailyMissions[i].TryMissionIncrement(_missionTaskType, _missionProgressValues);
        }
    }

    // ---- Mission Tasks ----
    bool CheckMissionDifficulty(MissionTaskDifficulty _difficulty)
    {
        // Hard missions only become eligible once the player has beaten the super kraken; every
        // other difficulty is always allowed.
        if (_difficulty is MissionTaskDifficulty.Hard)
        {
            if (Singleton<StatsManager>.Instance.GetBeatSuperKraken())
            {
                return true;
            }

            return false;
        }

        return true;
    }
}
