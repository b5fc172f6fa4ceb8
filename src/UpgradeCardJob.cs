/*
 * Upgrades a card's tech tree sticker slot. It sends the request to the server, shows the level-up
 * in the card popup straight away, then waits for the reply. A failed reply reverses the local
 * change by returning the slot's costs to the inventory and clearing the sticker, then shows an
 * error popup. A successful reply logs upgrade, coin and sticker analytics.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class UpgradeCardJob : JobBase
    {
        Card card;
        CardPopup cardPopup;
        int y;
        int x;

        /// <summary>
        /// Null means no reply yet; HasValue distinguishes that from a reply of NoError.
        /// </summary>
        RDVService.Error? error = null;

        public UpgradeCardJob(Card card, int x, int y, CardPopup cardPopup)
        {
            this.card = card;
            this.cardPopup = cardPopup;
            this.y = y;
            this.x = x;
        }

        public override void Init()
        {
        }
        public override void Cleanup()
        {
        }
        public override IEnumerator Run()
        {
            Online.Instance.rdvTechTree.RequestInsertStickers(OnServerResponse, card.config.Id, y);
            // The popup levels up before the server answers, which is why the failure branch below
            // has to undo it.
            cardPopup.LevelUp();

            while (!error.HasValue)
                yield return null;

            if (error != RDVService.Error.NoError)
            {
                foreach (ItemPile item in card.techTree.StickerCosts(x, y))
                {
                    item.AddToInventory(ClientMetaGame.MetaPlayer.inventory, card);
                }

                card.techTree.SetStickerAt(x, y, false, false);
                cardPopup.UpdateInfo();
                // The DF_ prefix makes ShowErrorPopup treat this string as a localization key.
                yield return ShowErrorPopup("DF_CARDPOPUP_UPGRADE_FAILED");
            }
            else
            {
                // Analytics failures are caught and logged so they cannot abort the coroutine
                // after a successful upgrade.
                try
                {
                    OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogPlayerCardUpgradedEvent("Upgrade", card, Utilities.getCardUpgradeLocation());
                    foreach (ItemPile itemPile in card.techTree.StickerCosts(x, y))
                    {
                        if (itemPile.id == ItemId.SoftCurrency)
                        {
                            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogPlayerCoinsSpentEvent(Utilities.getCardUpgradeLocation(), EventTrackingManager.CoinSinkType.CardUpgrade, card.config.Id.ToString(), EventTrackingManager.CoinType.Coins, itemPile.amount, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(ItemId.SoftCurrency));
                        }
                        else if (itemPile.id.IsSticker())
                        {
                            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogStickerUsedEvent(itemPile.id.StickerLevel(), card.config.Id, itemPile.amount);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Something when wrong reporting the events!");
                    Debug.LogException(ex);
                }
            }
        }

        private void OnServerResponse(RDVService.Error result)
        {
            error = result;
        }
    }
}
