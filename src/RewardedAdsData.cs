/*
 * Groups the locker, sticker and card pack ad data into one object; each is created with the
 * object, so none of them starts null.
 */
namespace PrivoTro.DragonFire
{
    public class RewardedAdsData
    {
        public LockerAdsData lockerAdsData = new LockerAdsData();
        public StickerAdsData stickerAdsDate = new StickerAdsData();
        public CardPackAdsData cardPackAdsData = new CardPackAdsData();
    }
}
