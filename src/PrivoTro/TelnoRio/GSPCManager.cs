/*
 * Keeps achievement progress on the device in PlayerPrefs, with one JSON record per achievement
 * stored under a key built from its id. SignIn runs LoadAchievements, which fills the base class's
 * per-player dictionaries from saved or fresh records and copies their state onto the definitions.
 * ReportProgress accumulates pending steps, turns them into a clamped percentage, hands it to the
 * base class, copies the definition's completion back into the record and saves it. The
 * leaderboard, display, sign-out and serialization overrides do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace PrivoTro.TelnoRio
{
    public class GSPCManager : PlayerGameStatsManager
    {
        /// <summary>
        /// Sign-in is local only: saved records are loaded and the callback, if given, receives
        /// true.
        /// </summary>
        public override void SignIn(Action<bool> callback = null)
        {
            ShowDefaultAchievementCompletionBanner(true);
            LoadAchievements();
            if (callback != null)
            {
                callback(true);
            }
        }

        public override void SignOut()
        {
        }

        public override void ReportProgress(string achId, double steps = 1)
        {
            // When achievements are disabled the method returns before touching saved data or the
            // base class.
            if (!AutoBuilderVersion.EnableAchievements) return;
            // The cast yields null both for unknown ids and for records of another type, and
            // either case is only logged.
            var achievement = GetAchievementData(achId) as GSPCManagerAchivement;
            if (achievement != null)
            {
                PlayerGameStatsManager.Achievement achievementData = GetAchievementFromStoreAchievementId(achievement.id);
                // Steps from earlier reports of the same achievement are added to this one and the
                // total is stored back, so steps accumulate across calls.
                if (PlayerAchievementsPendingProgressDict.ContainsKey(achievementData.Id))
                {
                    steps += PlayerAchievementsPendingProgressDict[achievementData.Id];
                    PlayerAchievementsPendingProgressDict[achievementData.Id] = steps;
                }
                else
                {
                    PlayerAchievementsPendingProgressDict.Add(achievementData.Id, steps);
                }

                // Converts the saved percentage back into steps, where Steps/Maxsteps*100 is the
                // percent one step is worth. With Steps 1 and Maxsteps 10 a step is 10%, so a
                // saved 30% gives prevCompletion 3; reporting 1 step with nothing pending makes
                // steps 4 and progress 40.
                var prevCompletion = achievement.percentCompleted / (achievementData.Steps / (double)achievementData.Maxsteps * 100);
                steps += prevCompletion;
                var progress = steps * (achievementData.Steps / (double)achievementData.Maxsteps) * 100;
                // Keeps the percentage within 0 to 100 even when accumulated steps pass the
                // maximum.
                var newProgress = (float)Mathf.Clamp((float)progress, 0, 100);


                // Subtracting prevCompletion passes only the accumulated pending steps, 1 in the
                // example above.
                OnAchievementProgressReported(achievementData, newProgress, steps - prevCompletion);

                // The record takes its percentage and completion from the definition after the
                // report, and is saved so LoadAchievements can restore it later.
                achievement.percentCompleted = achievementData.PercentCompleted;
                achievement.completed = achievementData.Completed;

                var playerPref = AchievementPlayerPref(achievement.id);
                PlayerPrefs.SetString(playerPref, JsonUtility.ToJson(achievement));
            }
            else
            {
                Debug.Log("Achievement Not Found achievementId = " + achId);
            }


            // Runs even when the achievement was not found; in the found case steps still includes
            // prevCompletion here.
            base.ReportProgress(achId, steps);
        }

        public override void ShowAchievements()
        {
        }

        public override void ReportScore(string leaderboardId, long score)
        {
        }

        public override void ShowLeaderboards()
        {
        }

        /// <summary>
        /// Each definition gets its saved record, or a new one titled and described with the
        /// definition's name; the record's completed, percentage and hidden values then overwrite
        /// the definition's.
        /// </summary>
        public override void LoadAchievements()
        {
            foreach (var kpv in PlayerAchievementsDefinitionsDict)
            {
                var achievementData2 = kpv.Value;
                var achievementDataId = achievementData2.Id;
                var playerPref = AchievementPlayerPref(achievementDataId);
                GSPCManagerAchivement achievement = null;
                if (PlayerPrefs.HasKey(playerPref))
                {
                    achievement = JsonUtility.FromJson<GSPCManagerAchivement>(PlayerPrefs.GetString(playerPref));
                }
                else
                {
                    achievement = new GSPCManagerAchivement
                    {
                        id = achievementDataId,
                        title = achievementData2.Name,
                        description = achievementData2.Name,
                        hidden = false,
                    };
                }

                PlayerAchievementsData[achievementData2.Id] = achievement;
                PlayerAchievementDescriptionData[achievementData2.Id] = achievement;
                // Only properties of the stored definition objects change, not the dictionary, so
                // the enumeration stays valid.
                PlayerAchievementsDefinitionsDict[achievementData2.Id].Completed = achievement.completed;
                PlayerAchievementsDefinitionsDict[achievementData2.Id].PercentCompleted = achievement.percentCompleted;
                PlayerAchievementsDefinitionsDict[achievementData2.Id].Hidden = achievement.hidden;
            }
        }

        public override void ShowDefaultAchievementCompletionBanner(bool value)
        {
        }

        /// <summary>
        /// Only saved keys are deleted; in-memory records and definitions keep their values until
        /// LoadAchievements runs again and creates fresh records.
        /// </summary>
        public override void ResetAllAchievements()
        {
            foreach (var kpv in PlayerAchievementsDefinitionsDict)
            {
                var achievementData = kpv.Value;
                var achievementId = achievementData.Id;
                var playerPref = AchievementPlayerPref(achievementId);
                PlayerPrefs.DeleteKey(playerPref);
            }
        }

        public override void SerializeData()
        {
        }

        public override void DeSerializeData()
        {
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Loading, reporting and resetting all build the key here, so they address the same entry.
        /// </summary>
        private string AchievementPlayerPref(string AchievementId)
        {
            return "Achievement_" + AchievementId;
        }

        /// <summary>
        /// Store ids are the definition dictionary's keys; an unknown id returns null.
        /// </summary>
        public override PlayerGameStatsManager.Achievement GetAchievementFromStoreAchievementId(string storeAchievementId)
        {
            PlayerGameStatsManager.Achievement achievement = null;
            if (PlayerAchievementsDefinitionsDict.TryGetValue(storeAchievementId, out achievement))
            {
                return achievement;
            }
            return null;
        }
    }

    /// <summary>
    /// JsonUtility reads and writes these public fields, and the explicit interface members expose
    /// them through Unity's social-platform interfaces.
    /// </summary>
    [Serializable]
    public class GSPCManagerAchivement : IAchievementDescription, IAchievement
    {
        public string id;
        public string description;
        public bool completed;
        public bool hidden;
        public DateTime lastReportedDate;
        public double percentCompleted;
        public int points;
        public string title;

        string IAchievementDescription.achievedDescription
        {
            get { return description; }
        }

        bool IAchievement.completed
        {
            get { return completed; }
        }

        bool IAchievementDescription.hidden
        {
            get { return hidden; }
        }

        bool IAchievement.hidden
        {
            get { return hidden; }
        }

        string IAchievementDescription.id
        {
            get { return id; }
            set { id = value; }
        }

        string IAchievement.id
        {
            get { return id; }
            set { id = value; }
        }

        Texture2D IAchievementDescription.image
        {
            get { return null; }
        }

        DateTime IAchievement.lastReportedDate
        {
            get { return lastReportedDate; }
        }

        double IAchievement.percentCompleted
        {
            get { return percentCompleted; }
            set { percentCompleted = value; }
        }

        int IAchievementDescription.points
        {
            get { return points; }
        }

        string IAchievementDescription.title
        {
            get { return title; }
        }

        /// <summary>
        /// Achieved and unachieved descriptions return the same text.
        /// </summary>
        string IAchievementDescription.unachievedDescription
        {
            get { return description; }
        }

        /// <summary>
        /// Progress goes through the manager's ReportProgress rather than through the record.
        /// </summary>
        void IAchievement.ReportProgress(Action<bool> callback)
        {
            throw new NotSupportedException();
        }
    }
}
