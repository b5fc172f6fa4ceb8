/*
 * Makes one card, or every card in the friendly hand, playable or unplayable by editing the battle
 * hand deck's disabledCardIds. Outside a battle it does nothing.
 */
using System;

namespace PrivoTro.DragonFire
{
  public class TASetCardPlayable: TABehaviour<TutorialSetCardPlayableDef>
  {
    
  }

  [Serializable]
  public class TutorialSetCardPlayableDef: TutorialDef
  {
    public int  cardId;
    public bool playable;
    public bool allCardInHand;

    protected override void ActivateInstantly()
    {
      if (BattleField.Instance != null)
      {
        var handDeck = MenuManager.instance.GetLoadedMenuState<BattleMenuState>().handDeck;
        if (allCardInHand)
        {
          // With allCardInHand set, cardId is ignored and each hand card is processed by its
          // config id.
          var localPlayer = BattleField.Instance.handler.Logic.LocalPlayer.GetPlayerForSide(Side.Friendly);
          foreach (var handCard in localPlayer.Hand.GetCards())
          {
            var id = handCard.config.Id;
            SetCardPlayable(handDeck, id);

          }
        }
        else
        {
          SetCardPlayable(handDeck, cardId);

        }
      }
      
    }

    private void SetCardPlayable(HandDeck handDeck, int cardId)
    {
      // An id is removed only when present and added only when absent, so this step never adds the
      // same id twice.
      if (playable && handDeck.disabledCardIds.Contains(cardId))
        handDeck.disabledCardIds.Remove(cardId);
      else if (!playable && !handDeck.disabledCardIds.Contains(cardId))
        handDeck.disabledCardIds.Add(cardId);
    }
  }
}
