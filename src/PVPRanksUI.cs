/*
 * Shows the player's PVP rank as a number, a banner and one of several child rank visuals chosen
 * by stars per rank. Awake collects every child PVPRankUI, including inactive ones, and sorts them
 * by star count. SetupRank stores the rank, activates only the matching visual and seeds its stars
 * from that data. The two-rank overload first shows the previous rank, then animates its star
 * change when the rank number is the same. HideRank clears the number and hides the banner.
 */
using System.Collections.Generic;
using UnityEngine;
using PrivoTro.DragonFire;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
public class PVPRanksUI : MonoBehaviour {

    public DragonFireText rankNumber;
    public RectTransform rankBanner;
    public PVPRankStar pvpRankStarPrefab;
    /// <summary>
    /// PVPRankUI.Init reads the star count from here through the stars property.
    /// </summary>
    public PVPPlayer.PVPRank data;

    private int rank {
        get { return data.rank; }
    }

    public int stars {
        get { return data.stars; }
    }

    private List<PVPRankUI> ranks = new List<PVPRankUI>();

    private void Awake() {
        // includeInactive true finds visuals that are currently hidden.
        GetComponentsInChildren(true, ranks);
        ranks.Sort(PVPRankUI.Compare);
    }

    /// <summary>
    /// Returns the smallest visual with enough containers. Example: visuals with 3 and 5 stars and
    /// starsOnRank 4 returns the 5-star one and logs an error; starsOnRank 6 returns null.
    /// </summary>
    private PVPRankUI GetRankUI(int starsOnRank) {
        foreach (PVPRankUI ranksUI in ranks) {
            if (ranksUI != null && ranksUI.stars.Length >= starsOnRank) {
                if (ranksUI.stars.Length > starsOnRank) {
                    Debug.LogError("We don't have an specific rank visual for this amount of stars " + starsOnRank);
                }
                return ranksUI;
            }
        }
        return null;
    }

    public void SetupRank(PVPPlayer.PVPRank previousRank, PVPPlayer.PVPRank currentRank) {
        if (previousRank != null && previousRank.rank == currentRank.rank) {
            // The previous rank is shown first so Init seeds the old star count before Animate
            // moves to the new one.
            SetupRank(previousRank);
            PVPRankUI ranksUI = GetRankUI(currentRank.starsOnRank);
            ranksUI.Animate(previousRank.stars, currentRank.stars);
        }
        else {
            SetupRank(currentRank);
        }
    }

    public void HideRank() {
        rankNumber.Text = "";
        rankBanner.gameObject.SetActive(false);
    }

    public void SetupRank(PVPPlayer.PVPRank data) {
        this.data = data;
        PVPRankUI ranksUI = GetRankUI(data.starsOnRank);
        foreach (PVPRankUI ui in ranks) {
            // Every other visual is deactivated; if no visual matched, all are hidden.
            ui.gameObject.SetActive(ranksUI == ui);
        }
        if (ranksUI != null) {
            ranksUI.Init(this);
        }
        // A rank of zero or below leaves the number blank.
        if (rank > 0) {
            rankNumber.Text = rank.ToString();
        }
        else {
            rankNumber.Text = string.Empty;
        }
        // The banner shows only when a visual was found.
        rankBanner.gameObject.SetActive(ranksUI != null);
    }


    [ContextMenu("Play animation Up")]
    private void TestAnimationUp() {
        PVPPlayer.PVPRank previousRank = new PVPPlayer.PVPRank { rank = 1, stars = 1, starsOnRank = 3 };
        PVPPlayer.PVPRank currentRank = new PVPPlayer.PVPRank { rank = 1, stars = 2, starsOnRank = 3 };
        SetupRank(previousRank, currentRank);
    }

    [ContextMenu("Play animation Down")]
    private void TestAnimationDown() {
        PVPPlayer.PVPRank previousRank = new PVPPlayer.PVPRank { rank = 1, stars = 2, starsOnRank = 3 };
        PVPPlayer.PVPRank currentRank = new PVPPlayer.PVPRank { rank = 1, stars = 1, starsOnRank = 3 };
        SetupRank(previousRank, currentRank);
    }

    public void ShowSeasonRewards() {
        if (!AutoBuilderVersion.EnableRankRewards) {
            return;
        }
        MenuState rootState = MenuManager.instance.GetTopmostState();
        // Skips the push when the topmost state is already the reward popup; this object's
        // transform is passed as the popup data.
        if (rootState != null && rootState.sceneName != "PvPRewardPopup") {
            rootState.PushChild("PvPRewardPopup", gameObject.transform, false);
        }
    }
}
}
