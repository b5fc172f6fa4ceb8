/*
 * Mutable state for sticker ads: an enabled flag, a given count, a maximum count and the
 * next-available timestamp that feeds the countdown helper.
 */
namespace PrivoTro.DragonFire
{
    public class StickerAdsData
    {
        public bool isEnabled;
        public uint numOfStickerAdsGiven;
        public uint maxStickerAdsCount;
        public uint nextStickerAdsTimeStamp;

        public StickerAdsData() { }

        public uint TimeUntilStickerAdsAvailable()
        {
            return TimeUtil.RemainingSecondsToOnlineTime(nextStickerAdsTimeStamp);
        }
    }
}
