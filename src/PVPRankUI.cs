/*
 * One rank visual with a fixed set of star containers, always walked left to right by world x
 * position. Init lights the first N stars, where N is the parent PVPRanksUI's current star count.
 * Animate resets the stars to the previous count, then animates each star whose state changes, one
 * after another. Compare orders visuals by how many containers they have.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using PrivoTro.DragonFire;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
public class PVPRankUI : MonoBehaviour {

    public PVPRankStarContainer[] stars;
    private PVPRanksUI pvpRanks;

    public void Init(PVPRanksUI pvpRanks) {
        this.pvpRanks = pvpRanks;
        int i = 0;
        // Sorting by x each time makes the order of the inspector array irrelevant.
        foreach (PVPRankStarContainer star in stars.OrderBy((star => star.transform.position.x))) {
            bool enabledPreviously = i < pvpRanks.stars;
            star.Init(pvpRanks.pvpRankStarPrefab, enabledPreviously);
            // Toggling enabled runs the container's OnEnable or OnDisable, which sets the star's
            // "On" bool.
            star.enabled = enabledPreviously;
            i++;
        }
    }

    public void Animate(int previousStars, int newStars) {
        StartCoroutine(AnimateCoroutine(previousStars, newStars));
    }

    /// <summary>
    /// Requires Init first, since pvpRanks supplies the prefab. Example: 3 containers, previous 1,
    /// new 2 means only index 1 differs, so it alone is animated with enabled true.
    /// </summary>
    private IEnumerator AnimateCoroutine(int previousStars, int newStars) {
        int i = 0;
        foreach (PVPRankStarContainer star in stars.OrderBy((star => star.transform.position.x))) {
            bool enabledPreviously = i < previousStars;
            star.Init(pvpRanks.pvpRankStarPrefab, enabledPreviously);
            star.enabled = enabledPreviously;
            i++;
        }
        i = 0;
        foreach (PVPRankStarContainer star in stars.OrderBy((star => star.transform.position.x))) {
            bool enabledPreviously = i < previousStars;
            bool enabledCurrently = i < newStars;
            if (enabledPreviously != enabledCurrently) {
                // Yielding waits for each star, so changed stars animate one after another, 0.2 s
                // apiece.
                yield return star.Animate(enabledCurrently);
            }
            i++;
        }
    }

    public static int Compare(PVPRankUI x, PVPRankUI y) {
        // Gives ascending order by star container count when used with List.Sort.
        return x.stars.Length - y.stars.Length;
    }

}
}
