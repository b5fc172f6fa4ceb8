/*
 * Deck is a serializable CardList for one player and adds no behaviour.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    [Serializable]
    public class Deck : CardList
    {
        public Deck(Player player) : base(player)
        {
        }
    }
}
