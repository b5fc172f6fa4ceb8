using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// An achievement in the phone: its name and how far it is done; once completed, its claim
    /// button until it is claimed.
    /// </summary>
    public class PhoneUIAchievementEntry : ScrollListEntry
    {
        public DragonFireText nameText;
        public DragonFireText progressText;
        public GameObject claimButton;
        public GameObject claimedObject;

        private PlayerGameStatsManager.Achievement achievement;

        public override void Init(object data = null)
        {
            achievement = data as PlayerGameStatsManager.Achievement;
            if (achievement == null)
            {
                return;
            }

            bool claimed = Singleton<PhoneUIData>.Instance.achievements.claimedAchievements.Contains(achievement.ServerId);
            nameText.Text = achievement.Name;
            progressText.Text = (int)achievement.PercentCompleted + "%";
            claimButton.SetActive(achievement.Completed && !claimed);
            claimedObject.SetActive(claimed);
        }

        public void ClaimButton()
        {
            GetComponentInParent<PhoneUIAchievementsView>().Claim(achievement);
        }
    }
}
