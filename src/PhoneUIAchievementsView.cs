using System.Collections;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// The phone's achievements app: once the claimed achievements are known, each achievement
    /// that is not hidden (or is completed) shows its progress, and a completed one its reward to
    /// claim. The phone stays open while a claim is on its way.
    /// </summary>
    public class PhoneUIAchievementsView : PhoneUIView
    {
        public ScrollList achievementList;

        private bool claiming;

        public override PhoneUIMenuState.View view
        {
            get { return PhoneUIMenuState.View.Achievements; }
        }

        protected override string titleKey
        {
            get { return "DF_PHONE_UI_ACHIEVEMENTS"; }
        }

        public override void Init(object param = null)
        {
            base.Init(param);
            StopAllCoroutines();
            StartCoroutine(ShowAchievements());
        }

        public override bool IsInProgresss()
        {
            return claiming;
        }

        private IEnumerator ShowAchievements()
        {
            achievementList.Clear();
            achievementList.SetState(ScrollList.ListState.Loading);
            while (!Singleton<PhoneUIData>.Instance.achievements.Init())
            {
                yield return null;
            }

            PlayerGameStatsManager gameStats = GameStatsManager.Instance.GameStats;
            foreach (string achievementId in gameStats.PlayerAchievements.Values)
            {
                PlayerGameStatsManager.Achievement achievement = gameStats.GetAchievement(achievementId);
                if (!achievement.Hidden || achievement.Completed)
                {
                    achievementList.AddListEntry(achievement);
                }
            }
        }

        public void Claim(PlayerGameStatsManager.Achievement achievement)
        {
            if (claiming)
            {
                return;
            }

            claiming = true;
            Singleton<PhoneUIData>.Instance.achievements.ClaimAchievement(achievement.ServerId, (list, success) =>
            {
                claiming = false;
                if (success)
                {
                    Messenger<PlayerGameStatsManager.Achievement>.Broadcast("OnAchievementClaimed", achievement);
                    Init();
                }
            });
        }
    }
}
