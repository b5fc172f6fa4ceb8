/*
 * Shows card-pack progress as a small state machine. CheckState derives the state from the win
 * count against the pack's required wins and from the time left to nextRewardUnlockTime.
 * UpdateState shows the progress bar, the countdown timer or neither to match that state. Update
 * reapplies UpdateState whenever the state changes and refreshes the countdown every frame. When
 * the countdown reaches zero it re-runs CheckState. The state is recomputed after Start's init
 * wait and on every "PVPLoaded" and "PVPCardPackClaimed" message.
 */
using System.Collections;
using System.Collections.Generic;
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire {
    public class PVPPackUI : MonoBehaviour {
        private const string PvPCardPackCountKey = "PVP_CARD_PACK_COUNT";

        [Header("PackBar fill")]
        public RectTransform packState;
        public RectTransform packTimer;
        public DragonFireText packTimerText;
        public PVPPackFillBarUI packbarfill;

        public enum State {
            Loading,
            TimerIsRunning,
            Unlocking,
            Ready,
            NotEnoughWins
        }

        public State state;
        /// <summary>
        /// Both fields start at Loading, the first enum value, so Update applies UpdateState only
        /// once state differs from what it last saw.
        /// </summary>
        protected State lastState;

        void Awake() {
            Messenger.AddListener("PVPLoaded", OnPVPLoaded);
            Messenger<bool>.AddListener("PVPCardPackClaimed", OnPVPCardPackClaimed);
            // Cleared so no stale text shows before the first CheckState.
            packTimerText.Text = string.Empty;
        }

        void OnDestroy() {
            Messenger.RemoveListener("PVPLoaded", OnPVPLoaded);
            Messenger<bool>.RemoveListener("PVPCardPackClaimed", OnPVPCardPackClaimed);
        }

        private IEnumerator Start() {
            while (!PVP.Instance.Init()) {
                yield return null;
            }
            OnPVPLoaded();
        }

        void OnPVPLoaded() {
            CheckState();
            UpdateState();
        }

        void OnPVPCardPackClaimed(bool successful) {
            // The claim result is ignored; success and failure both trigger a full re-evaluation.
            OnPVPLoaded();
        }

        protected virtual void CheckState() {
            // Enough wins wins out over a pending timer. Example: winCount 3 with 3 required gives
            // Ready even if the unlock time is still ahead.
            if (PVP.Instance.player.data.winCount >= PVP.Instance.cardPackReward.GetWinCount()) {
                state = State.Ready;
            }
            else {
                uint remainingSecondsToReward = TimeUtil.RemainingSecondsToOnlineTime(PVP.Instance.player.data.nextRewardUnlockTime);
                // A remaining time of zero counts as expired. The text is set here so the timer is
                // correct at once, not only from the next Update.
                if (remainingSecondsToReward > 0) {
                    state = State.TimerIsRunning;
                    packTimerText.Text = TimeUtil.TimeStampToStringDHMS(remainingSecondsToReward);
                }
                else {
                    state = State.NotEnoughWins;
                }
            }
        }


        protected virtual void UpdateState() {
            switch (state) {
            // Unlocking and Loading hide both panels, as Ready does below.
            case State.Unlocking:
            case State.Loading:
                packState.gameObject.SetActive(false);
                packTimer.gameObject.SetActive(false);
                break;
            case State.TimerIsRunning:
                packState.gameObject.SetActive(false);
                packTimer.gameObject.SetActive(true);
                break;
            case State.Ready:
                packState.gameObject.SetActive(false);
                packTimer.gameObject.SetActive(false);
                break;
            case State.NotEnoughWins:
                packState.gameObject.SetActive(true);
                packTimer.gameObject.SetActive(false);
                PVPPlayer pvpPlayer = PVP.Instance.player.data;
                // The fill bar is rebuilt from current data every time this case is applied.
                packbarfill.Init(pvpPlayer.winCount, PVP.Instance.cardPackReward.GetWinCount());
                break;
            }
        }

        protected virtual void Update() {
            if (lastState != state) {
                UpdateState();
            }
            lastState = state;

            // The timer text is refreshed every frame while counting down.
            if (state == State.TimerIsRunning) {
                uint remainingSecondsToReward = TimeUtil.RemainingSecondsToOnlineTime(PVP.Instance.player.data.nextRewardUnlockTime);
                packTimerText.Text = TimeUtil.TimeStampToStringDHMS(remainingSecondsToReward);
                if (remainingSecondsToReward == 0) {
                    // This moves the state to Ready or NotEnoughWins. The next Update sees the
                    // change and calls UpdateState.
                    CheckState();
                }
            }
        }
    }
}
