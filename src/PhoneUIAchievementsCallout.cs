/*
 * Supplies a callout badge count: the number of achievements ready to claim. Start waits for the
 * achievements data to initialise. After that, every achievement completion or claim message
 * recounts and raises OnCalloutDataUpdate for listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    public class PhoneUIAchievementsCallout : MonoBehaviour, ICalloutDataSource {

        public event System.Action OnCalloutDataUpdate;

        private int unclaimedAchievements;

        private void Awake() {
            Messenger<PlayerGameStatsManager.Achievement>.AddListener("OnAchievementCompleted", OnAchievementCompleted);
            // Claims go to the same handler, since a claim changes the ready-to-claim count.
            Messenger<PlayerGameStatsManager.Achievement>.AddListener("OnAchievementClaimed", OnAchievementCompleted);
        }

        private void OnDestroy() {
            Messenger<PlayerGameStatsManager.Achievement>.RemoveListener("OnAchievementCompleted", OnAchievementCompleted);
            Messenger<PlayerGameStatsManager.Achievement>.RemoveListener("OnAchievementClaimed", OnAchievementCompleted);
        }

        private IEnumerator Start() {
            while (!Singleton<PhoneUIData>.Instance.achievements.Init()) {
                yield return null;
            }
            Init();
        }

        private void OnAchievementCompleted(PlayerGameStatsManager.Achievement arg1) {
            Init();
        }

        void Init() {
            unclaimedAchievements = Singleton<PhoneUIData>.Instance.achievements.NumberOfAchievementsReadyToBeClaimed();
            // Raised only when there are subscribers.
            if (OnCalloutDataUpdate != null) {
                OnCalloutDataUpdate();
            }
        }

        public bool calloutNotification {
            // Always false; this source reports only a number.
            get { return false; }
        }

        public int calloutNumber {
            // Zero until the first Init has run.
            get { return unclaimedAchievements; }
        }
    }
}
