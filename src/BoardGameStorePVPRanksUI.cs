/*
 * Drives the rank panel in the board game store. Each time the object is enabled it hides the rank
 * and, if PVP is available, polls PVP init every frame until it succeeds. It then pushes a reward
 * popup when the player has moved up a rank, and shows the rank bar, animated when the previous
 * rank differs from the current one. If PVP is unavailable the panel deactivates itself. Between
 * Start and OnDestroy it also forwards "PVPRankRefreshed" messages straight to the rank display.
 */
using System.Collections;
using System.Collections.Generic;
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire {
public class BoardGameStorePVPRanksUI : MonoBehaviour {
    public PVPRanksUI ranksUI;

    void Start() {
        Messenger<PVPPlayer.PVPRank, PVPPlayer.PVPRank>.AddListener("PVPRankRefreshed", OnPVPRankRefreshed);
    }

    void OnDestroy() {
        Messenger<PVPPlayer.PVPRank, PVPPlayer.PVPRank>.RemoveListener("PVPRankRefreshed", OnPVPRankRefreshed);
    }

    void OnEnable() {
        // Started from OnEnable rather than Start, so the whole check runs again every time the
        // panel is shown.
        StartCoroutine(GetRank());
    }

    private IEnumerator GetRank() {
        ranksUI.HideRank();
        if (PVP.Instance.IsAvailable()) {
            // Init is polled once per frame until it reports true, so everything below sees loaded
            // player data.
            while (!PVP.Instance.Init()) {
                yield return null;
            }
            // rank reward
            PVPPlayer.PVPRank previousRank = PVP.Instance.player.data.previousRank;
            PVPPlayer.PVPRank currentRank = PVP.Instance.player.data.currentRank;
            // A higher rank number than the previous one counts as a promotion. The reward is keyed
            // by the rank that was left. The menu-stack check keeps the popup from being pushed
            // twice.
            if (previousRank != null && previousRank.rank < currentRank.rank && !MenuManager.instance.IsStateInMenuStack("PvPRewardPopup")) {
                PVPReward rankReward = PVP.Instance.GetRankingReward(previousRank.rank);
                if (rankReward != null && rankReward.TotalItemsAmount > 0) {
                    GetComponentInParent<MenuState>().PushChild("PvPRewardPopup", PVP.Instance.GetRankingReward(previousRank.rank), false);
                    // Only the saved previousRank is advanced, so the popup is not offered again
                    // on the next enable. The local previousRank still holds the old value, so the
                    // rank bar below can still animate the change.
                    PVP.Instance.player.data.previousRank = PVP.Instance.player.data.currentRank;
                }
                else {
                    // The saved previousRank is left as it was in this branch, so the same error
                    // is logged on every later enable.
                    Debug.LogError("PVP rank " + previousRank.rank + " reward missing");
                }
            }
            // rank bar
            if (previousRank != null && (previousRank.rank != currentRank.rank || previousRank.stars != currentRank.stars)) {
                ranksUI.SetupRank(previousRank, currentRank);
            }
            else {
                ranksUI.SetupRank(currentRank);
            }
        }
        else {
            gameObject.SetActive(false);
        }
    }

    private void OnPVPRankRefreshed(PVPPlayer.PVPRank previousRank, PVPPlayer.PVPRank currentRank) {
        ranksUI.SetupRank(previousRank, currentRank);
    }
}
}
