using System;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class TASpawnUnit : TABehaviour<TutorialSpawnUnitDef>
  {
  }

  [Serializable]
  public class TutorialSpawnUnitDef : TutorialDef
  {
    public Side           playerSide;
    public OverlayElement spawnPositionElement;
    public int            cardId;
    public int healthModifier;
    public int damageModifier;
    public bool applyLevelToCard;
    public int extraStickers;
    public bool recycleToDeck;
    public bool spawnWithBeam = true;

    /// <summary>
    /// spawnPositionElement must resolve to an object, since its position is read without a null
    /// check.
    /// </summary>
    protected override void ActivateInstantly()
    {
      var pos = spawnPositionElement.GetObject();
      var position = pos.transform.position;

      var player = BattleField.Instance.handler.Logic.LocalPlayer.GetPlayerForSide(playerSide);

      Card card = player.FindCardFromDeck(cardId);

      // If the card is not in the player's deck, a fresh card is built from its config. Health and
      // damage modifiers apply only to such built cards.
      if (card==null)
      {
        //card wasn't in local players deck. Does the card actually exist?
        CardConfig cardConfig = CardConfigs.GetCardById(cardId);
        card = new Card(cardConfig);

        if (healthModifier != 0)
          card.characterConfig.health.Add(healthModifier);

        if (damageModifier != 0)
          card.characterConfig.damage.Add(damageModifier);
      }

      if (card!=null)
      {
        if (applyLevelToCard)
        {
          //the current battle level x is determined by the level id. Since b11 level ids have changed, we need a different way for determining this
          //these cards can now have multiple "stickers" (=different modes) so the amount of "stickers" that should be used to level the card is:
          //passed in the callback: [amount of stickers per level] for this level + [amount of stickers from the spawnedUnits Listelement]
          //e.g. during Tusk's tutorial, the SpawnCard gave 2 stickers for level 1 and sticker[6] was selected from Listelement => tusk is leveled as if he has 8 stickers.
          //e.g. during Mog's tutorial, the SpawnCard gave 1 sticker for level 1 and Mog.asset has no stickers => Mog is leveld as if he has 1 sticker

          //this issue was first solved in BattleLogic.Spawning -> retrieved trut the battle level (stickers per level) and the Spawn sticker amount
          //now that spawning has been changed to a Power, the logic for setting the stickes for each card has been gone. Therefor, we need to implement it separately here:

          var battle = BattleField.Instance.handler.Logic;
          var battleLevel = battle.Level.GetStickerAmount();
          var spawnerStickerAmount = GetStickerAmountFromSpawnerConfig(cardId);

          // Replaces the card with a newly leveled one. Because of that, modifiers applied above
          // do not carry over. For example, a battle level worth 2 stickers plus 6 from the
          // spawner gives 8 stickers before the card's own additional stickers are added.
          card = GetLeveledCard(cardId, battleLevel, spawnerStickerAmount);
        }

        // Units appear either through the beam spawn or through the player's SpawnCard. Every
        // other card type is played as a power from the side's hero.
        if (card.config.Type == CardType.Character)
        {
          if (spawnWithBeam)
          {
            BattleField.Instance.handler.CreateUnit(card, GetTeamForSide(playerSide), position);
          }
          else
          {
            player.SpawnCard(card, position, true, recycleToDeck);  
            
          }
         
        }
        else
        {
          var powerHandler = BattleField.Instance.handler.Logic.powerHandler;
          //find hero in current side
          powerHandler.ActivatePlayCard(card, position, player.Hero, player);
        }
        
      }
      else
      {
        Debug.LogWarning("Could not find card with ID: "+cardId);
      }
    }

    Team GetTeamForSide(Side side)
    {
      // Side value 0 is friendly. Every other value maps to the opponent.
      return ((byte) side) == 0 ? Team.PlayerA : Team.PlayerB;
    }

    /// <summary>
    /// Returns null when the config is missing. Cards without a tech tree come back unleveled.
    /// </summary>
    public static Card GetLeveledCard(int cardId, int numStickers, int extraStickers)
    {
      var cardConfig = CardConfigs.GetCardById(cardId);
      if (cardConfig == null)
      {
        Debug.LogError("No card config found for " + cardId);
        return null;
      }

      var card = new Card(cardConfig);
      if (card.techTree != null)
      {
        numStickers += card.config.additionalStickers;
        numStickers += extraStickers;

        var numPoints = card.techTree.GenerateTechTree(numStickers);
        card.techTree.Apply(numPoints);
      }

      return card;
    }

    /// <summary>
    /// Uses the first spawner holding this card and the first level entry for it. Returns 0 when
    /// none is found.
    /// </summary>
    public static int GetStickerAmountFromSpawnerConfig(int cardId)
    {
      //first, which Spawner should we refer to
      var spawner = SpawnAction.spawners.FirstOrDefault(x => x.Cards.FirstOrDefault(y => y != null && y.config!=null && y.config.Id==cardId) != null);

      if(spawner != null)
      {
        //which spawned Unit should we refer to
        var unitLevel = spawner.CardSerializedList.FirstOrDefault(y => y.cardId == cardId);
        if (unitLevel != null && unitLevel.levelData != null && unitLevel.levelData.Count > 0)
          return unitLevel.levelData.First().stickers; //select the first level. Should always be this for Spawn Unit actions....
      }

      return 0; //no sticker found

    }
  }
}
