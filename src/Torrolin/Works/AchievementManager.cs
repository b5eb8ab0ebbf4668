/*
 * Tracks achievement unlocks in the "achievements" save file and mirrors them to the running
 * platform. Each Achievement stores its unlocked flag under "achievement_<Index>_unlocked". On
 * unlock, it looks up its identifier for the current platform and passes it to APIManager. The
 * manager loads the save file once SavingManager raises OnReady, and it finds achievements by
 * Index in the list held in the options. It can also bind the save to one platform player, so that
 * locally earned achievements are sent again to that player's account. The display helpers show
 * shared hidden text and a hidden icon while a hidden achievement is still locked.
 */
using I2.Loc;
using Torrolin.Works.Modules;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Torrolin.Works
{
    /// <summary>
    /// This class manages achievements using the SavingManager and the APIManager. Call Achievement related functions from this class and configure the achievements
    /// on Telrifen Options.
    /// </summary>
    public class AchievementManager : Singleton<AchievementManager>
    {
        [System.Serializable]
        public class Achievement
        {
            [Header("Achievement")]
            public string Name = "";
            public string Index = "";
            /// <summary>
            /// One entry per platform. Unlock uses the first entry whose Platform equals the
            /// running platform, and sends nothing when no entry matches.
            /// </summary>
            public AchievementPlatformIdentifier[] PlatformIdentifiers;
            [Tooltip("This is the term that Achievement Manager will search for localized strings based off.\nThis term should be" +
                " something like \"achievement_test\", since this manager will search for \"achievement_test_name\" and \"achievement_test_description\".")]
            public string LocalizationTerm = "";
            public bool Hidden;
            public Sprite UnlockedIcon;
            public Sprite LockedIcon;

            /// <summary>
            /// With _save false, the flag is neither written nor saved and only the platform call
            /// happens. ValidateAchievementsOnPlatform uses this to resend unlocks that are already
            /// stored.
            /// </summary>
            public void Unlock(bool _save = true)
            {
                if(_save)
                {
                    // Sets the flag in the save data, and the Save call after the platform call
                    // persists the "achievements" file once for this unlock.
                    Singleton<SavingManager>.Instance.SetData("achievements", "achievement_" + Index + "_unlocked", true);
                }

                AchievementPlatformIdentifier _identifier = null;

                foreach(AchievementPlatformIdentifier _platformIdentifier in PlatformIdentifiers)
                {
                    if(_platformIdentifier.Platform == Telrifen.GetPlatform())
                    {
                        _identifier = _platformIdentifier;
                        break;
                    }
                }

                if(_identifier != null)
                {
                    Singleton<APIManager>.Instance.UnlockAchievement(_identifier);
                }

                if(_save)
                {
                    Singleton<SavingManager>.Instance.Save("achievements");
                }
            }

            public bool GetUnlocked()
            {
                // Defaults to false when the key is missing, so an Index that was never unlocked
                // reads as locked.
                return Singleton<SavingManager>.Instance.GetDataAsBool("achievements", "achievement_" + Index + "_unlocked", false);
            }

            /// <summary>
            /// Example: a locked hidden achievement returns the shared hidden icon, and once
            /// unlocked it returns UnlockedIcon whether it is hidden or not.
            /// </summary>
            public Sprite GetCurrentIcon()
            {
                if(GetUnlocked())
                {
                    return UnlockedIcon;
                }

                else
                {
                    if(Hidden)
                    {
                        return Telrifen.Options.Achievements.HiddenAchievementIcon;
                    }
                    else
                    {
                        return LockedIcon;
                    }
                }
            }

            /// <summary>
            /// Builds the term by suffix, so LocalizationTerm "achievement_test" looks up
            /// "achievement_test_name". A locked hidden entry gets the shared hidden name instead.
            /// </summary>
            public string GetCurrentLocalizedName()
            {
                if(Hidden && !GetUnlocked())
                {
                    return Telrifen.Options.Achievements.HiddenAchievementName;
                }
                else
                {
                    return LocalizationManager.GetTranslation(LocalizationTerm + "_name");
                }
            }

            public string GetCurrentLocalizedDescription()
            {
                if (Hidden && !GetUnlocked())
                {
                    return Telrifen.Options.Achievements.HiddenAchievementDescription;
                }
                else
                {
                    return LocalizationManager.GetTranslation(LocalizationTerm + "_description");
                }
            }
        }

        [System.Serializable]
        public class AchievementPlatformIdentifier
        {
            public Telrifen.Platforms Platform;

            public string Identifier = "";

            public string GetIdentifierAsString()
            {
                return Identifier;
            }

            /// <summary>
            /// Int32.Parse throws FormatException for non-numeric text such as an empty Identifier,
            /// and OverflowException for values beyond the int range.
            /// </summary>
            public int GetIdentifierAsInt()
            {
                return System.Int32.Parse(Identifier);
            }
        }

        void Start()
        {
            // Loading is deferred to SavingManager's OnReady event instead of running here, so the
            // achievements file is read only after that event fires.
            Singleton<SavingManager>.Instance.OnReady.AddListener(LoadAchievementSaveFile);
        }

        /// <summary>
        /// Binds the save to a player only once. When the stored identifier is empty, it stores _id
        /// and returns true; otherwise it keeps the stored value and returns false. It does not
        /// call Save itself.
        /// </summary>
        public bool SetPlayerIdentifier(string _id)
        {
            if(Singleton<SavingManager>.Instance.GetDataAsString("achievements", "player_identifier", "") == "")
            {
                Singleton<SavingManager>.Instance.SetData("achievements", "player_identifier", _id);
                return true;
            }

            return false;
        }

        /// <summary>
        /// An empty stored identifier counts as a match, because it is bound to _id at that moment.
        /// After that, only the same _id returns true.
        /// </summary>
        public bool DoesPlayerIdentifierMatch(string _id)
        {
            if(Singleton<SavingManager>.Instance.GetDataAsString("achievements", "player_identifier", "") == "")
            {
                return SetPlayerIdentifier(_id);
            }

            return Singleton<SavingManager>.Instance.GetDataAsString("achievements", "player_identifier", "") == _id ? true : false;
        }

        public void LoadAchievementSaveFile()
        {
            Singleton<SavingManager>.Instance.Load("achievements");
        }

        /// <summary>
        /// Unlocks the achievement by index.
        /// </summary>
        public void UnlockAchievement(string _index)
        {
            // Keeps scanning after a hit, so every entry sharing this Index is unlocked. An
            // unknown Index does nothing.
            foreach(Achievement _achievement in GetAchievements())
            {
                if(_achievement.Index == _index)
                {
                    _achievement.Unlock();
                }
            }
        }
        
        /// <summary>
        /// Returns if the player has the achievement.
        /// </summary>
        public bool HasAchievement(string _index)
        {
            // Returns the state of the first matching entry, and false for an unknown Index.
            foreach(Achievement _achievement in GetAchievements())
            {
                if(_achievement.Index == _index)
                {
                    return _achievement.GetUnlocked();
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null for an unknown Index.
        /// </summary>
        public Achievement GetAchievement(string _index)
        {
            foreach(Achievement _achievement in GetAchievements())
            {
                if(_achievement.Index == _index)
                {
                    return _achievement;
                }
            }

            return null;
        }

        public Achievement[] GetAchievements()
        {
            return Telrifen.Options.Achievements.Achievements;
        }

        /// <summary>
        /// Validates if player has achievement unlocked by checking the player identifier with the player identifier in the save. (this will be empty if it has not been streamed nor saved before)
        /// </summary>
        public void ValidateAchievementsOnPlatform(string _playerIdentifier)
        {
            // Sends each locally unlocked achievement to the platform again, but only when the
            // save belongs to this player or has no owner yet; for a different player nothing is
            // sent. Unlock(false) keeps the save data from being rewritten.
            if (DoesPlayerIdentifierMatch(_playerIdentifier))
            {
                foreach (Achievement _achievement in GetAchievements())
                {
                    if (_achievement.GetUnlocked())
                    {
                        _achievement.Unlock(false);
                    }
                }
            }
        }
    }
}
