using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Tells the server about a card already evolved on the client: the popup shows the level up at
    /// once, and the evolve is undone if the server refuses.
    /// </summary>
    public class EvolveCardJob : JobBase
    {
        Card card;
        CardPopup cardPopup;

        /// <summary>
        /// Null until the server answers. Run waits on it having a value.
        /// </summary>
        RDVService.Error? error = null;

        public EvolveCardJob(Card card, CardPopup cardPopup)
        {
            this.card = card;
            this.cardPopup = cardPopup;
        }

        public override void Init()
        {
        }
        public override void Cleanup()
        {
        }
        public override IEnumerator Run()
        {
            Online.Instance.rdvTechTree.RequestEvolveCard(OnServerResponse, card.config.Id);
            cardPopup.LevelUp();

            while (!error.HasValue)
                yield return null;

            if (error != RDVService.Error.NoError)
            {
                // The star level goes back down first, so the costs and copies refunded are the
                // ones of the level that was paid for.
                card.techTree.SetBits(card.starLevel - 1, 0L);
                card.techTree.Apply();
                foreach (ItemPile item in card.costForEvolving)
                {
                    item.AddToInventory(ClientMetaGame.MetaPlayer.inventory, card);
                }
                card.AddDuplicates(card.duplicatesForEvolving);
                cardPopup.UpdateInfo();
                yield return ShowErrorPopup("DF_CARDPOPUP_UPGRADE_FAILED");
            }
            else
            {
                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogPlayerCardUpgradedEvent("Evolve", card, Utilities.getCardUpgradeLocation());
            }
        }

        private void OnServerResponse(RDVService.Error result)
        {
            error = result;
        }
    }
}
