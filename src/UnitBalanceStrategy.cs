/*
 * Raises the score of each character card in proportion to how rare its character type is among
 * the AI's units on the field. Units are counted per type and the largest count is found. Each
 * character card then gains the gap between that maximum and its own type's count, or the full
 * maximum when its type is absent. Scores for other card types are left as they were.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class UnitBalanceStrategy : AICardEvaluator.IStrategy
    {
        /// <summary>
        /// Cleared and rebuilt on every run.
        /// </summary>
        public Dictionary<CharacterType, int> typesInPlay = new Dictionary<CharacterType, int>();

        public UnitBalanceStrategy()
        {

        }



        public void RunStrategy(Player player, Card[] hand, List<Unit> friendlyUnits, List<Unit> enemyUnits, List<AICardEvaluator.CardScore> scores)
        {
            typesInPlay.Clear();

            // With no friendly units the list is null, and the scores are left untouched.
            if (friendlyUnits == null)
                return;

            foreach (var character in friendlyUnits)
            {
                var characterType = character.CharacterConfig.CharacterType;
                if (!typesInPlay.ContainsKey(characterType))
                {
                    typesInPlay.Add(characterType, 1);
                }
                else
                {
                    typesInPlay[characterType] += 1;
                }
            }

            int maxTypeCount = 0;
            foreach (var typeCountPair in typesInPlay)
            {
                maxTypeCount = Math.Max(maxTypeCount, typeCountPair.Value); // max amount of units have the same cardType
            }

            for (int i = 0; i < scores.Count; i++)
            {
                var score = scores[i];
                // Looks the card up by id, so duplicate cards in hand all resolve to the first
                // matching one.
                var card = AICardEvaluator.GetCardWithIdForPlayer(player, scores[i].cardId);
                if (card.config.Type == CardType.Character)
                {
                    if (typesInPlay.ContainsKey(card.config.CharacterConfig.CharacterType))
                    {
                        // For example, with 3 Warriors and 1 Archer on the field the maximum is 3:
                        // a Warrior card gains 0, an Archer card gains 2, and a card whose type is
                        // absent gains 3.
                        score.score += (maxTypeCount - typesInPlay[card.config.CharacterConfig.CharacterType]);
                    }
                    else
                    {
                        score.score += maxTypeCount;
                    }
                }
                // CardScore is a struct, so the modified copy has to be written back for the
                // change to stick.
                scores[i] = score;
            }
        }
    }
}
