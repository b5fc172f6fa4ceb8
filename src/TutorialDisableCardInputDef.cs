/*
 * Tutorial action that switches drag input on or off for the listed cards in the battle hand.
 */
using System.Linq;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
  public class TADisableCardInput : TABehaviour<TutorialDisableCardInputDef> {
  }
  [System.Serializable]
  public class TutorialDisableCardInputDef : TutorialDef {
    public int[] cardId;
    public bool disable = true;

    protected override void ActivateInstantly() {
      Debug.LogWarning("This action is deprecated. Use disableInput instead, with card elements specified");
      HandDeck handdeck = MenuManager.instance.GetLoadedMenuState<BattleMenuState>().handDeck;

      var cards = handdeck.GetComponentsInChildren<IngameCardDrag>(true);
      foreach (var card in cards) {
        // The search includes inactive card objects. A card matches when its config Id appears in
        // cardId, and disable set to true turns its drag component off.
        if (card.metaCard != null && card.metaCard.config != null && cardId.Contains(card.metaCard.config.Id)) {
          card.enabled = !disable;
        }
      }

    }
  }
}
