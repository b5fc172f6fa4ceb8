/*
 * Keeps an ordered list of card ids for one player, with the end of the list as the top; ids in
 * excludedCards are skipped when drawing from the top. Ids become Card objects through the
 * player's meta data. Shuffle uses the battle logic's shared random generator, so the player's
 * Logic must be set before shuffling.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire
{
    public class CardList
    {
        public List<int> cards;

        public List<int> excludedCards;

        public CardList(Player player)
        {
            this.player = player;
            cards = new List<int>();
            excludedCards = new List<int>();
        }

        public CardList(Player player, List<int> cards)
        {
            this.player = player;
            this.cards = new List<int>(cards);
            excludedCards = new List<int>();
        }


        /// <summary>
        /// Compares counts only: 5 cards with 2 exclusions leaves 3, so not empty; it does not
        /// check that excluded ids are actually in cards.
        /// </summary>
        public bool isEmpty { get { return (cards.Count - excludedCards.Count) <= 0; } }


        public Player player
        {
            get;
            private set;
        }

        public void SynchronizeFrom(CardList remoteCopy)
        {
            // Copies cards only; excludedCards keeps its local contents.
            cards.Clear();
            cards.AddRange(remoteCopy.cards);
        }

        public void Clear()
        {
            cards.Clear();
        }

        public virtual void Add(int cardId)
        {
            // Ids already present are ignored, so the list holds no duplicates through Add.
            if (!cards.Contains(cardId))
            {
                cards.Add(cardId);                
            }
        }

        public void AddCards(List<int> cards)
        {
            // Replaces the list with a copy rather than appending to it.
            this.cards = new List<int>(cards);
        }

        public void AddCards(List<Card> cards)
        {
            this.cards = cards.Filter(card => card != null).Select(card => card.config.Id).ToList();
        }

        public void RemoveCard(int cardId)
        {
            cards.Remove(cardId);
        }

        public bool HasCard(int cardId)
        {
            return cards.Contains(cardId);
        }

        public Card GetCard(int cardId)
        {
            if (HasCard(cardId))
            {
                return player.MetaPlayer.FindCardFromDeck(cardId);
            }

            return null;
        }

        public Card[] GetCards()
        {
            return cards.Select(cardId => player.MetaPlayer.FindCardFromDeck(cardId)).Where(x => x != null).ToArray();
        }

        public int GetFromTop()
        {
            if (isEmpty)
                return -1;

            // Scans from the end: cards [3, 7, 9] with 9 excluded returns 7. Returns -1 when no
            // card can be drawn.
            for (int i = cards.Count-1; i >= 0; i--)
            {
                var id = cards[i];
                if (!excludedCards.Contains(id))
                {
                    return id;
                }
            }
            return -1;
        }

        public int GetFromTopAndRemove()
        {            
            var id = GetFromTop();

            // Ids of zero or below, including the -1 for none, are returned without removing
            // anything.
            if (id > 0)
                RemoveCard(id);       

            return id;
        }

        public int GetFromBottom()
        {
            // Returns 0 when the list is empty.
            return cards.FirstOrDefault();
        }

        public int GetRandom(System.Random rand)
        {
            // An empty list makes the index 0, which throws ArgumentOutOfRangeException.
            return cards[rand.Next(0, cards.Count)];
        }
        
        public void Shuffle()
        {
            // Performs count-squared random swaps, 25 for 5 cards; a swap may pick the same index
            // twice and leave the list unchanged.
            for (int i = 0; i < (cards.Count * cards.Count); i++)
            {
                var r0 = player.Logic.Rand.Next(0, cards.Count);
                var r1 = player.Logic.Rand.Next(0, cards.Count);

                var tmp = cards[r0];

                cards[r0] = cards[r1];
                cards[r1] = tmp;
            }
        }
    }
}
