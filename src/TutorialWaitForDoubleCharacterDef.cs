/*
 * Holds a tutorial step until the local player's hand holds a card for which
 * HandDeck.DoubleCharacterCheck returns false. It then stores that card's on-screen object in
 * TutorialReferenceStorage under storeCardIntoTutorialID, where later steps, such as spawn
 * positions, can read it by id.
 */
using System;
using UnityEngine;
using System.Linq;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
  public class TAWaitForDoubleCharacter: TABehaviour<TutorialWaitForDoubleCharacterDef>
  {
  }

  [Serializable]
  public class TutorialWaitForDoubleCharacterDef: TutorialDef
  {
    public string storeCardIntoTutorialID;

    protected override void ActivateInstantly()
    {
      var requirement = new DelegateRequirement(DoubleCharacterPresent);
      exitRequirements.Add(requirement);
    }

    private bool DoubleCharacterPresent()
    {
      // Until the battle and its local player exist, the check simply reports false.
      if (BattleField.Instance == null || BattleField.Instance.handler == null ||
          BattleField.Instance.handler.Logic == null || BattleField.Instance.handler.Logic.LocalPlayer == null)
      {
        return false;
      }

      // Hand entries are ids; each one is resolved to the deck's card so it can be matched to a
      // CardUI by reference.
      foreach (var handCardId in BattleField.Instance.handler.Logic.LocalPlayer.Hand.cards)
      {
        var card = BattleField.Instance.handler.Logic.LocalPlayer.FindCardFromDeck(handCardId);
        if (!HandDeck.DoubleCharacterCheck(card))
        {
          var handDeck = MenuManager.instance.GetLoadedMenuState<BattleMenuState>().handDeck;
          
          var cardsInHand = handDeck.GetComponentsInChildren<CardUI>();
          
          var cardUi = cardsInHand.Where(x => x.Card == card).First();
          if (cardUi == null)
          {
            Debug.LogError("Tutorial failed to find GO for card with double character");
            //problem. should never happen, but...
            
          }

          TutorialReferenceStorage.storage.Add(storeCardIntoTutorialID, cardUi.gameObject);
          return true;

        }
      }

      return false;

    }
  }
}
