/*
 * Holds a card's rarity and its per-match session data. playCount starts at zero, AddPlayCount
 * raises it, and ResetMatchExperience, which ClientMetaPlayer.StartMatch calls for each card,
 * clears it.
 */
using UnityEngine;
using FullSerializer;

namespace PrivoTro.DragonFire
{
    [System.Serializable]
    public class Experience
    {

        public Experience(int rarity)
        {
            cardRarity = rarity;
            session = new SessionData();
        }

        public int cardRarity { get; private set; }
        public SessionData session { get; private set; }

        public class SessionData {
            public SessionData()
            {
                // The constructor reuses the reset, so a new session starts at zero plays.
                ResetMatchExperience();
            }

            public int playCount { get; private set; }

            public void ResetMatchExperience()
            {
                playCount = 0;
            }

            public void AddPlayCount()
            {
                playCount++;
            }
        };
    }
}
