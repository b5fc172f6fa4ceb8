/*
 * FreeCardPack works out free pack timing in seconds from nextCardPackTimeStamp and
 * cardPackInterval. InGameNewsData lets news show once its cooldown has passed, and keeps its
 * timestamp in game values at minute resolution.
 */
using FullSerializer;

namespace PrivoTro.DragonFire
{
    public class FreeCardPack
    {
        public uint cardPackInterval;
        public uint nextCardPackTimeStamp;

        public const int MaxFreeCardPackCount = 2;
        
        public uint TimeUntilFreeCardPack()
        {
            return TimeUtil.RemainingSecondsToOnlineTime(this.nextCardPackTimeStamp);
        }

        /// <summary>
        /// If the next pack is already due, this reports the time until the pack after it, one
        /// interval later, and 0 if that one is due too.
        /// </summary>
        public uint TimeUntilNextFreeCardPack()
        {
            uint remainingTimeForNextFreeCard = TimeUtil.RemainingSecondsToOnlineTime(this.nextCardPackTimeStamp);
            if(remainingTimeForNextFreeCard == 0) {
                remainingTimeForNextFreeCard = TimeUtil.RemainingSecondsToOnlineTime((uint)(this.nextCardPackTimeStamp + cardPackInterval));
                if(remainingTimeForNextFreeCard == 0) {
                    return 0;
                }
            }
            return remainingTimeForNextFreeCard;
        }

        /// <summary>
        /// A zero timestamp counts as one pack. Otherwise one pack is due at the timestamp, plus
        /// one for each full interval after it, capped at MaxFreeCardPackCount. For example, with
        /// interval 100 and server time 250 past the timestamp, the count reaches 2 and stops at
        /// the cap; at 50 past, it is 1.
        /// </summary>
        public int GetAvailableCardPackCount()
        {
            int count = 0;
            
            if (nextCardPackTimeStamp == 0)
                return 1;
            
            long serverTime = OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime();
            long remainingTime = serverTime - nextCardPackTimeStamp;
            
            while (remainingTime >= 0 && count < MaxFreeCardPackCount)
            {
                count++;
                remainingTime -= cardPackInterval;
            }

            return count;
        }
    }


    public class InGameNewsData
    {
        public uint coolDownTime = 3600;

        public bool canShowInGameNews
        {
            get {
                // True once more than coolDownTime seconds have passed since newsTimeStamp.
                return this.newsTimeStamp + coolDownTime < TimeUtil.GetEpochTimeStamp();
            }
            private set {}
        }

        public uint newsTimeStamp
        {
            get { 
                // Stored as whole minutes, so seconds are truncated. For example, 3725 is stored
                // as 62 and read back as 3720.
                return (uint)(ClientMetaGame.MetaPlayer.gameValues.GetValue(GameValueId.InGameNewsTimeStamp) * 60);
            }
            set {
                ClientMetaGame.MetaPlayer.gameValues.SetValue(GameValueId.InGameNewsTimeStamp, (int)((value / 60)));            
            }
        }

    }

}
