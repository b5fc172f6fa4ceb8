/*
 * Plain mutable state for locker rewarded ads, with a countdown derived from its next-available
 * timestamp.
 */
namespace PrivoTro.DragonFire
{
    public class LockerAdsData
    {
        public bool isEnabled;
        public uint numOfRewardedAdsLockerGiven;
        public uint maxRewardedAdsLockerCount;
        public uint nextLockerRewardedAdsTimeStamp;
        public string checkSumSeed;

        public LockerAdsData() {}

        /// <summary>
        /// TimeUtil computes the countdown from the stored timestamp and returns it as an unsigned
        /// count.
        /// </summary>
        public uint TimeUntilLockerAdsAvailable()
        {
            return TimeUtil.RemainingSecondsToOnlineTime(nextLockerRewardedAdsTimeStamp);
        }
    }
}
