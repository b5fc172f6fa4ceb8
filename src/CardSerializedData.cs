/*
 * Stored form of a card: its config id, tech tree bits, star level and level data, with the
 * runtime sticker and bonus values excluded from serialization. Each getter looks up the config by
 * id and logs and returns null when none exists. Otherwise it builds a new Card whose tech tree is
 * set from the saved bits, a sticker count or a star level before it is applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    [System.Serializable]
    public class CardSerializedData
    {
        /// <summary>
        /// Serialized value.
        /// </summary>
        public int cardId;

        /// <summary>
        /// Serialized value.
        /// </summary>
        public long techTreeBits;

        /// <summary>
        /// Serialized value.
        /// </summary>
        public int starLevel;

        /// <summary>
        /// Level data copied from card pack configurations.
        /// </summary>
        public List<CardLevel> levelData;

        /// <summary>
        /// NonSerialized keeps these runtime values out of the saved data.
        /// </summary>
        [NonSerialized]
        public int numStickers = 0;

        [NonSerialized]
        public int extraHealth = 0;

        [NonSerialized]
        public int extraDamage = 0;

        public Card getCard()
        {
            CardConfig config = CardConfigs.GetCardById(cardId);
            if (config == null)
            {
                Debug.LogError("No card config found for " + cardId);
                return null;
            }

            Card newCard = new Card(config);

            if (newCard.techTree != null)
            {
                // Restores the saved bits for the saved star level, then applies level 0 as the
                // Card constructor does.
                newCard.techTree.SetBits(starLevel, techTreeBits);
                newCard.techTree.Apply(0);
            }

            return newCard;
        }

        public Card getLeveledCard(int numStickers, int level = -1)
        {
            // Stores the caller's count before the card and level-data stickers are added below.
            this.numStickers = numStickers;

            CardConfig config = CardConfigs.GetCardById(cardId);
            if (config == null)
            {
                Debug.LogError("No card config found for " + cardId);
                return null;
            }

            Card newCard = new Card(config);

            if (newCard.techTree != null)
            {
                numStickers += newCard.config.additionalStickers;

                if (levelData.Count > 0)
                {
                    // Only the first level entry counts: 4 passed in, 2 from the card and 3 from
                    // levelData[0] give 9. levelData must be non-null whenever the card has a tech
                    // tree.
                    numStickers += levelData[0].stickers;
                }

                int finalLevel = newCard.techTree.GenerateTechTree(numStickers);

                newCard.techTree.Apply(finalLevel);
            }
            return newCard;
        }

        public Card getStarLeveledCard(int starLevel)
        {
            CardConfig config = CardConfigs.GetCardById(cardId);
            if (config == null)
            {
                Debug.LogError("No card config found for " + cardId);
                return null;
            }

            Card newCard = new Card(config);

            if (newCard.techTree != null)
            {
                // The tech tree receives one less than the requested star level.
                newCard.techTree.FillStarLevel(starLevel - 1);
                newCard.techTree.Apply(0);
            }

            return newCard;
        }

        public CardSerializedData Clone()
        {
            // MemberwiseClone copies fields shallowly, so the clone shares the same levelData
            // list.
            return MemberwiseClone() as CardSerializedData;
        }
    }
}
