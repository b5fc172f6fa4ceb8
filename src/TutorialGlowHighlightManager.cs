using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
  // There probably should be some different hierarchy (less coupled with tutorial) for this component.
  public class TutorialGlowHighlightManager : SingletonMonoBehaviour<TutorialGlowHighlightManager> {
    /// <summary>
    /// Cloned once for every highlight added.
    /// </summary>
    public RectTransform GlowHighlightTemplateForUI;
    // provide current elements that are highlighted by glow as keys, and store their respective new glow objects as values
    public Dictionary<string, Tuple<RectTransform, RectTransform>> currentGlows = new Dictionary<string, Tuple<RectTransform, RectTransform>>();

    private void OnEnable() {
      Messenger.AddListener("OnSceneChange", OnSceneChangeHandler);
    }

    private void OnDisable() {
      Messenger.RemoveListener("OnSceneChange", OnSceneChangeHandler);
    }

    // Always delete all references to in-game objects on scene change
    private void OnSceneChangeHandler() {
      // clear out glows
      currentGlows.Clear();
    }

    // Given parent, create a new glowhighlight for UI and attach it to the new parent.
    public void AddHighlight(string id, RectTransform target, Vector3 scaleBy) {
      var newHighlight = Instantiate(GlowHighlightTemplateForUI);
      // Image components can't have children, so parent to something above the image.
      if (( target.GetComponent<Image>() == null )) {
        newHighlight.SetParent(target, false);
        // As the first sibling, the glow draws before the target's other children, that is, behind
        // them.
        newHighlight.SetAsFirstSibling();
      }
      // Layout groups (Grids, Horizontal Layouts, etc.) dictate the position of their children.
      else if (target.parent.GetComponent<LayoutGroup>() == null) {
        // Set parent as the element's immediate parent, and set the glow at the same index (behind the target).
        newHighlight.SetParent(target.parent, false);
        // Taking the target's index moves the target one place later, so the glow draws behind it.
        newHighlight.SetSiblingIndex(target.GetSiblingIndex());
        // If parented in this way, copy all relevant positioning/resizing fields from the original.
        newHighlight.anchorMin = target.anchorMin;
        newHighlight.anchorMax = target.anchorMax;
        newHighlight.sizeDelta = target.sizeDelta;
        // The world position is copied after the anchors and size, so the glow lines up with the
        // target.
        newHighlight.position = target.position;
        newHighlight.localScale = target.localScale;
      }
      // If the parent has a layout group, neither of the above cases are valid.
      else {
        // The clone is still scaled and recorded here, although it stays unparented.
        Debug.LogError("Glow highlight not supported for target element: " + target);
      }

      // Scale up the element the glow belongs to
      Vector3 newLocalScale = newHighlight.localScale;
      // scaleBy multiplies the copied scale. A target at scale 1 with scaleBy (1.2, 1.2, 1) gives
      // a glow at 1.2, 1.2, 1.
      newLocalScale.x *= scaleBy.x;
      newLocalScale.y *= scaleBy.y;
      newLocalScale.z *= scaleBy.z;
      newHighlight.localScale = newLocalScale;

      // Add highlight to glow list for bookkeeping
      currentGlows.Add(id, new Tuple<RectTransform, RectTransform>(target, newHighlight));
    }

    // Remove highlight glow by id
    public void RemoveHighlight(string id) {
      // Remove all highlights if id is empty (Cleanup on action end).
      if (string.IsNullOrEmpty(id)) {
        // Loop through all current glows and destroy glow object.
        foreach (var glow in currentGlows) {
          // Only the glow object is destroyed; the highlighted target is left alone.
          Destroy(glow.Value.second.gameObject);
        }
        // Clear list
        currentGlows.Clear();
      }
      // Check if id exists in current glows list
      else if (currentGlows.ContainsKey(id)) {
        var glow = currentGlows[id].second;
        Destroy(glow.gameObject);
        currentGlows.Remove(id);
      }
    }
  }
}
