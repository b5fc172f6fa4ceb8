/*
 * Credits a chosen card to the local player, either by counting a play offscreen or by playing it
 * next to the hero. This happens at once, or only after a battle ends with the hero alive. In the
 * delayed case, activation subscribes ResultHandler to "EndBattle" and adds an exit requirement
 * that holds until that handler has credited the card. Reset clears the flags and unsubscribes.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class TASetBattleExp : TABehaviour<TutorialSetBattleExpDef>
  {
  }

  [Serializable]
  public class TutorialSetBattleExpDef : TutorialDef
  {
    public bool afterLevelWon;
    public int  cardId    = 35;
    public int  level     = 1;
    public int  exp       = 100;
    public bool offScreen;

    private bool active;

    private bool listening;


    private bool ended;

    public TutorialSetBattleExpDef()
    {
      if (afterLevelWon)
        Messenger.AddListener("EndBattle", ResultHandler);
    }


    /// <summary>
    /// Each copy hooks its own handler to "EndBattle" while it is active, so the copy's own active
    /// and ended flags respond to the battle result.
    /// </summary>
    public override TutorialDef ShallowCopy()
    {
      TutorialDef retVal = base.ShallowCopy();

      // The copy starts unsubscribed, so its own activation adds its own handler instead of
      // relying on the source's subscription.
      if (afterLevelWon)
        (retVal as TutorialSetBattleExpDef).listening = false;

      return retVal;
    }

    ~TutorialSetBattleExpDef()
    {
      if (listening)
        Messenger.RemoveListener("EndBattle", ResultHandler);
    }

    private void ResultHandler()
    {
      // If the battle ends with the local hero dead, nothing is credited and the step keeps
      // waiting.
      if (active && afterLevelWon && BattleField.Instance.handler.Logic.LocalPlayer.Hero.alive)
      {
        AddExp();
        ended = true;
        StopListening();
      }
    }

    private void StopListening()
    {
      if (listening)
      {
        Messenger.RemoveListener("EndBattle", ResultHandler);
        listening = false;
      }
    }


    protected override void ActivateInstantly()
    {
      if (!afterLevelWon)
        AddExp();
      else
      {
        active = true;
        if (!listening)
        {
          Messenger.AddListener("EndBattle", ResultHandler);
          listening = true;
        }
        var requirement = new DelegateRequirement(CheckEnd);
        exitRequirements.Add(requirement);
      }
    }

    private void AddExp()
    {
      var card = ClientMetaGame.MetaPlayer.FindCardFromDeck(cardId);
      var localPlayer = BattleField.Instance.handler.Logic.LocalPlayer;
      var cardInPlay = localPlayer.playedCards.cards.Contains(cardId);

      // A card that is already in playedCards gets nothing more, so activating twice does not play
      // it twice.
      if (!cardInPlay)
      {
        if (offScreen)
        {
          card.exp.session.AddPlayCount();
        }
        else
        {
          //drop the card just to the left and slightly below the hero.
          var position = localPlayer.Hero.position + 1.5f * Vector3.left - 2.5f * Vector3.forward;

          // Mana is only ever raised, and only to exactly the cost: 2 mana with a cost of 4
          // becomes 4, while 6 stays 6, so PlayCard can afford the card.
          if (localPlayer.Mana.CurrentMana<card.config.ManaCost)
            localPlayer.Mana.CurrentMana = card.config.ManaCost;
          
          localPlayer.PlayCard(cardId, position);
        }
      }
    }

    public override void Reset()
    {
      base.Reset();
      ended = false;
      active = false;
      StopListening();
    }

    private bool CheckEnd()
    {
      return ended;
    }
  }
}
