/*
 * Holds the state of card pack ads: whether they are on, when the next one may be shown, counters
 * for opened and special packs, and the pack ids and description keys to use.
 */
namespace PrivoTro.DragonFire
{
    public class CardPackAdsData
    {
        public bool isEnabled;
        public uint nextCardPackAdsTimeStamp;
        public uint numOfAdsCardPackOpened;
        public uint specialPackCounter;
        public uint normalPackId;
        public uint specialPackId;
        public string normalPackDescriptionKey;
        public string specialPackDescriptionKey;

        /// <summary>
        /// Returns the seconds still left before nextCardPackAdsTimeStamp, as worked out by
        /// TimeUtil.RemainingSecondsToOnlineTime.
        /// </summary>
        public uint TimeUntilCardPackAdsAvailable()
        {
            return PrivoTro.DragonFire.TimeUtil.RemainingSecondsToOnlineTime(this.nextCardPackAdsTimeStamp);
        }
    }
}
