/*
 * Holds deck builder tutorial actions that only log deprecation warnings, except the scroll
 * action, which can still move a ScrollRect so that a target element is in view and can lock
 * vertical scrolling.
 */
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
  public class TAOutfitDeckBuildLoadMode : TABehaviour<TutorialOutfitDeckBuildLoadModeDef> {

  }
  [System.Serializable]
  public class TutorialOutfitDeckBuildLoadModeDef : TutorialDef {
    /// <summary>
    /// Stories that name this type still parse into an action, which only logs a warning when
    /// activated.
    /// </summary>
    protected override void ActivateInstantly() {
      Debug.LogWarning("Use of deprecated action TAOutfitDeckBuildLoadMode. Load mode does not exist for the Deckbuilder anymore.");
    }
  }

  public class TAOutfitDeckBuildScrollDeck : TABehaviour<TutorialOutfitDeckBuildScrollDeckDef> {

  }
  [System.Serializable]
  public class TutorialOutfitDeckBuildScrollDeckDef : TutorialDef {
    public DeckBuilderScrollView scroller;
    public float targetNormalizedScrollPosition;
    public OverlayElement targetElement;
    public bool setScrollPosition = true;
    public bool lockScrolling = true;

    [ContextMenu("Run Action")]
    protected override void ActivateInstantly() {
      Debug.LogWarning("Deprecated tutorial action. Use TAScroller instead");
      ScrollRect sr = null;
      
      var scrollPos = targetNormalizedScrollPosition;
      if (targetElement!= null && targetElement.name.Length > 0) {
        var go = targetElement.GetObject();
        if (go != null) {
          sr = go.GetComponentInParent<ScrollRect>();
          var RTextentsScreenspace = sr.content.InScreenSpaceRect();
          var worldTopBot = new { Length = 0f, Top = RTextentsScreenspace.max.y, Bot = RTextentsScreenspace.min.y };
          var elePosition = go.GetComponent<RectTransform>().InScreenSpacePosition().y;
          // Maps the element's screen-space height to 0..1 within the content rect. With content
          // spanning y 100 to 500 and the element at 300, the position is (300 - 100) / 400 = 0.5,
          // on ScrollRect's bottom-0, top-1 vertical scale.
          scrollPos = (elePosition - worldTopBot.Bot) / (worldTopBot.Top - worldTopBot.Bot);
        } else {
          Debug.LogError("Could not find given overlay element");
        }
      }
      

      // sr is only set when the target element resolved, so without one the action changes
      // nothing.
      if (sr != null) {
        if (setScrollPosition) {
          sr.verticalNormalizedPosition = scrollPos;
        }

        // lockScrolling set to true turns off vertical dragging for the player, whether or not the
        // position was set.
        sr.vertical = !lockScrolling;
      }
    }

    public enum DeckBuilderScrollView {
      Deck,
      Book,
      OutfitItemContainer,
    }
  }

  public class TAOutfitDeckBuildSetMode : TABehaviour<TutorialOutfitDeckBuildSetMode> {

  }
  [System.Serializable]
  public class TutorialOutfitDeckBuildSetMode : TutorialDef {
    public bool instant = false;
    public bool refreshCardBook = false;
    public string outfitDeckBuildMenuStateId = "OutfitDeckBuildUIState";
    public bool setMode = true;

    protected override void ActivateInstantly() {
      Debug.LogWarning("Deprecated tutorial action. Use TAOutfitDeckBuildLoadMode instead");
    }
  }
}
