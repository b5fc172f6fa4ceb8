/*
 * A slot that owns one instantiated star and drives its Animator through the "On" bool and the
 * "Animate" trigger. Init creates the star only once. Enabling or disabling the container then
 * switches "On", and Animate plays a transition that lasts 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrivoTro.DragonFire;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
public class PVPRankStarContainer : MonoBehaviour {

    private PVPRankStar _star;

    public void Awake() {
        OnDisable();
        Image image = GetComponent<Image>();
        if (image != null) {
            // The slot's own Image is hidden; only the instantiated star is visible.
            image.enabled = false;
        }
    }

    public void Init(PVPRankStar star, bool enabled) {
        // Later Init calls leave the star's "On" state alone. Callers change it by toggling this
        // component's enabled flag, which runs OnEnable or OnDisable.
        if (_star == null) {
            _star = Instantiate<PVPRankStar>(star, transform, false);
            _star.GetComponent<Animator>().SetBool("On", enabled);
        }
    }

    public void OnEnable() {
        if (_star != null) {
            _star.GetComponent<Animator>().SetBool("On", true);
        }
    }

    public void OnDisable() {
        if (_star != null) {
            _star.GetComponent<Animator>().SetBool("On", false);
        }
    }

    public Coroutine Animate(bool enabled) {
        // The returned Coroutine can be yielded on to wait until the star's animation step has
        // finished.
        return StartCoroutine(AnimateCoroutine(enabled));
    }

    private IEnumerator AnimateCoroutine(bool enabled) {
        Animator animator = _star.GetComponent<Animator>();
        animator.SetBool("On", !enabled);
        animator.SetTrigger("Animate");
        // Callers that yield on Animate wait this long for each star.
        yield return new WaitForSeconds(0.2f);
    }

}
}
