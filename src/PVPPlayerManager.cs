/*
 * Sends player-side PvP requests to the online client and reports each reply as a Messenger
 * broadcast. It also prices the early card-pack unlock from PVP.cardPackUnlockPrice and the
 * player's reward timer.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PVPPlayerManager
    {
        public PVPPlayer            data                = new PVPPlayer();

        public void UpdatePlayerStatus()
        {
            Online.Instance.rdvPvPClient.RequestPlayerStatus(OnPlayerStatusDelegate);
        }

        void OnPlayerStatusDelegate(RDVService.Error error)
        {
            // Broadcast whatever the error, so listeners cannot tell success from failure here.
            Messenger.Broadcast("PVPPlayerUpdated");
        }


        public void ClaimCardPack()
        {
            Online.Instance.rdvPvPClient.RequestClaimCardPack(OnCardPackClaimed);
        }

        void OnCardPackClaimed(RDVService.Error error)
        {
            // Listeners get true only for NoError.
            Messenger<bool>.Broadcast("PVPCardPackClaimed", error == RDVService.Error.NoError);
        }

        public int GetCardPackUnlockPrice()
        {
            if (PVP.cardPackUnlockPrice != null)
            {
                uint curTime        = Online.Instance.GetTime();
                // Charges a share of the full price in proportion to the time left. The guard
                // keeps the unsigned subtraction from wrapping and avoids dividing by zero.
                if (curTime < data.nextRewardUnlockTime && data.nextRewardTotalTime > 0)
                {
                    uint timeLeft   = data.nextRewardUnlockTime - curTime;
                    StoreProduct.ProductPrice price       = PVP.cardPackUnlockPrice.GetActivePrice();

                    // Rounded up: price 100, total 3600, with 1000 left gives 27.8, which becomes
                    // 28.
                    return (int)Mathf.Ceil((float)price.currency.value * (float)timeLeft / (float)data.nextRewardTotalTime);
                }
                else
                {
                    // Once the unlock time is reached, or with no total time, the full active
                    // price is returned.
                    StoreProduct.ProductPrice price       = PVP.cardPackUnlockPrice.GetActivePrice();
                    return price.currency.value;
                }
            }
            return 0;
        }
	}
}
