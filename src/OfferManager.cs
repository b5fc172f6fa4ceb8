using UnityEngine;
using System.Collections.Generic;
using PrivoTro.DragonFire;
using Object = UnityEngine.Object;

namespace PrivoTro.DragonFire
{
    public class OfferManager
    {
        /// <summary>
        /// Seconds between offer catalog reloads.
        /// </summary>
        private const float RefreshOffersInterval = 600f;
        public static bool offersActive = true;

        private float offersLoadedTime = 0f;

        private List<OfferProduct> offers = new List<OfferProduct>();

        public OfferManager()
        {
            Messenger<StoreConstants.Category>.AddListener("StoreCategoryLoaded", OnOffersLoaded);
        }

        /// <summary>
        /// Fires for every store category; only Offers loads reset the refresh timer.
        /// Each Offers load replaces the previously loaded offers.
        /// </summary>
        private void OnOffersLoaded(StoreConstants.Category category)
        {
            if (category == StoreConstants.Category.Offers)
            {
                // Lets also set up timers after offers are loaded
                offersLoadedTime = Time.time;
                offers.Clear();
                List<StoreProduct> products = Store.Instance.products.GetProductsByCategory(category);
                foreach (StoreProduct product in products)
                {
                    OfferProduct offer = new OfferProduct(product);
                    if (offer.isValid)
                    {
                        offers.Add(offer);
                    }
                }
                // Highest priority first, so CheckForOffers shows the top eligible offer.
                offers.Sort((a, b) => { return b.product.priority.CompareTo(a.product.priority); });
                // after offers are loaded, lets clear possible purchases that are no longer available
                OfferPopupNotification.ClearOldOffers(offers);
                CheckForOffers();
            }
        }

        /// <summary>
        /// Returns true when a reload was started, on the first call or once the 600 s interval has
        /// passed.
        /// </summary>
        public bool LoadNewOffers()
        {
            if (offersLoadedTime == 0f || offersLoadedTime + RefreshOffersInterval < Time.time)
            {
                Store.Instance.catalog.LoadCategory(StoreConstants.Category.Offers);
                return true;
            }
            return false;
        }

        // Lets see if we want to do offer popup
        public bool CheckForOffers()
        {
            bool offerShown = false;

            // If we didnt load offers yet, then we dont try to show offers
            if (!Store.Instance.catalog.IsLoaded(StoreConstants.Category.Offers))
            {
                return offerShown;
            }
            OfferProduct existingOffer = Store.Instance.offerManager.GetActiveOffer();

            foreach (OfferProduct offer in offers)
            {
                // First check if we have active offers
                if (existingOffer == null || (offer != existingOffer && offer.product.priority > existingOffer.product.priority))
                {
                    if (offer.CanShowOfferPopup())
                    {
                        ShowOffer(offer);
                        offerShown = true;
                        break;
                    }
                }

            }

            // If no new offers to show, true up the existing offer if it is available
            // Existing offer is already filtered when loaded, all the data is valid
            if (!offerShown && existingOffer != null)
            {
                if (existingOffer.CanShowOfferPopup())
                {
                    ShowOffer(existingOffer);
                    offerShown = true;
                }
            }
            return offerShown;
        }

        /// <summary>
        /// Popups are pushed only when the topmost menu is in MapScene. Elsewhere this returns
        /// false and nothing is shown.
        /// </summary>
        public bool ShowOffer(OfferProduct offer)
        {
            MenuState state = MenuManager.instance.GetTopmostState();
            
            if (state != null)
            {
                if (state.gameObject.scene.name == "MapScene")
                {
                    state.PushChild("OfferPopup", offer, false);
                    return true;
                }
            }
            return false;
        }

        public OfferProduct GetActiveOffer()
        {
            foreach (OfferProduct offer in offers)
            {

                // Offer is active and its popup has already been shown
                if (offer.IsOfferActive() && offer.product.GetPlayerData().popupTime != 0)
                {
                    return offer;
                }
            }
            return null;
        }
    }

    public static class OfferPopupNotification
    {
        /// <summary>
        /// PlayerPrefs format: records joined by '|', each "offerId.time", e.g. "12.1700|15.1800".
        /// </summary>
        private static string offerNotifSave = "OffersShownCount";

        /// <summary>
        /// Drops records whose offerId is not in the loaded offers. uint.Parse throws on a
        /// malformed record.
        /// </summary>
        public static void ClearOldOffers(List<OfferProduct> offers)
        {
            string save = PlayerPrefs.GetString(offerNotifSave);
            if (!string.IsNullOrEmpty(save))
            {
                string[] offersShownRecord = save.Split('|');
                save = string.Empty;
                // If we dont find existing offers, we remove them
                // Because offers are shown only once, we dont need offerTime record, we can
                // then just remove offers that are not found.
                foreach (string record in offersShownRecord)
                {
                    bool found = false;
                    string[] parsed = record.Split('.');
                    foreach (OfferProduct o in offers)
                    {
                        if (o.product.offerId == uint.Parse(parsed[0]))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        if (save.Length > 0)
                        {
                            save += "|";
                        }
                        save += record;
                    }
                }
                PlayerPrefs.SetString(offerNotifSave, save);
            }
        }

        public static void SaveOfferShownTime(uint offerId, uint time)
        {
            string save = PlayerPrefs.GetString(offerNotifSave);
            bool exists = false;
            if (!string.IsNullOrEmpty(save))
            {
                string[] offersShownRecord = save.Split('|');
                for (int i = 0; i < offersShownRecord.Length; i++)
                {
                    string[] parsed = offersShownRecord[i].Split('.');
                    if (uint.Parse(parsed[0]) == offerId)
                    {
                        // Replaces the existing record in place, keeping the order of the other
                        // records.
                        offersShownRecord[i] = offerId + "." + time;
                        save = string.Join("|", offersShownRecord);
                        exists = true;
                        break;
                    }
                }
            }
            if (!exists)
            {
                if (save.Length > 0)
                {
                    save += "|";
                }
                save += offerId + "." + time;
            }
            PlayerPrefs.SetString(offerNotifSave, save);
        }

        /// <summary>
        /// Returns 0 when the offer has never been recorded, the same value as a stored time of 0.
        /// </summary>
        public static uint GetOfferShownTime(uint offerId)
        {
            string save = PlayerPrefs.GetString(offerNotifSave);
            if (!string.IsNullOrEmpty(save))
            {
                string[] offersShownRecord = save.Split('|');
                foreach (string record in offersShownRecord)
                {
                    string[] parsed = record.Split('.');
                    if (uint.Parse(parsed[0]) == offerId)
                    {
                        return uint.Parse(parsed[1]);
                    }
                }
            }
            return 0;
        }
    }
}
