/*
 * Wraps a store product as a popup offer, reading its layout, item order, localized texts, expiry
 * and tracking id from the product's JSON customization string. An offer without customization
 * stays invalid. Whether the popup shows depends on IsOfferActive and on how often it may repeat.
 * The time the popup was first shown is saved per offer id and read back to find expiry, repeats
 * and whether the conditions still need checking.
 */
using UnityEngine;
using System.Collections.Generic;
using FullSerializer;
using System.Linq;

namespace PrivoTro.DragonFire
{
public class OfferProduct
{
    public StoreProduct product;

    public OfferPopupContent.OfferContentLayout layout;

    public uint expirationTime;

    /// <summary>
    /// Integer values taken from the "order" array in the customization.
    /// </summary>
    public int[] itemsOrder;

    /// <summary>
    /// Maps language names to text; null when the customization has no such object.
    /// </summary>
    private Dictionary<string, fsData> titleDict; 
    private Dictionary<string, fsData> descriptionDict;

    public string title
    {
        get
        {
            return ParseLocalization(LocalizationManager.Instance.SelectedLanaguage.ToString(), titleDict);
        }
    }

    public string description
    {
        get
        {
            return ParseLocalization(LocalizationManager.Instance.SelectedLanaguage.ToString(), descriptionDict);
        }
    }

    public bool isValid { get; private set; }
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="storeProduct">StoreProduct</param>
    public OfferProduct(StoreProduct storeProduct)
    {
        // default offer product not valid

        isValid = false;

        product = storeProduct;
        // save offer notification time if needed
        var playerData = product.GetPlayerData();

        // Copies the player's popup time into the saved shown time only once, when none has been
        // saved yet.
        if (playerData.popupTime != 0 && !IsOfferShownToPlayer())
            OfferPopupNotification.SaveOfferShownTime(product.offerId, playerData.popupTime);

        if (string.IsNullOrEmpty(product.customization))
            return;

        fsData data = fsJsonParser.Parse(product.customization);
        Dictionary<string, fsData> objectDict = data.AsDictionary;
        
        layout = JSONUtils.ParseEnum("layout", objectDict, OfferPopupContent.OfferContentLayout.Items_1);
        // A missing "order" key gives an empty array.
        itemsOrder = JSONUtils.ParseArray("order", objectDict, new List<fsData>()).Select(x=> (int)x.AsInt64).ToArray();
        
        titleDict = JSONUtils.ParseObject("title" , objectDict, null);
        descriptionDict = JSONUtils.ParseObject("description", objectDict, null);

        expirationTime = (uint)JSONUtils.ParseLong("expiration_time", objectDict, 0);
        // The tracking id is written back onto the wrapped product, not kept here.
        product.trackingId = (uint)JSONUtils.ParseLong("tracking_id", objectDict, 0);

        // have customization with valid data so valid offer product
        isValid = true; 
    }
    
    /// <summary>
    /// Falls back to the English entry when the selected language is missing or empty, and gives an
    /// empty string when the dictionary is null.
    /// </summary>
    private string ParseLocalization(string lang, Dictionary<string, fsData> dict)
    {
        string result = string.Empty;

        if (dict != null)
        {
            result = JSONUtils.ParseString(lang, dict, string.Empty);
            if (string.IsNullOrEmpty(result))
                result = JSONUtils.ParseString(LocalizationManager.Lang.English.ToString(), dict, string.Empty);
        }
        return result;
    }

    /// <summary>
    /// Check if we can show offer popup to the player
    /// </summary>
    /// <returns>True if the offer is active and the popup frequency allows showing it</returns>
    public bool CanShowOfferPopup()
    {
        if (IsOfferActive() && ShowOfferNotification())
            return true;

        return false;
    }

    public bool IsOfferActive()
    {
        if (!OfferManager.offersActive)
            return false;

        var iapInfo = product.GetIAPInformation();
        if (iapInfo != null && !iapInfo.IsReady())
            return false;

        // Example: popupTime 1000 and expirationTime 3600 make the offer inactive once online time
        // passes 4600. A zero in either value disables this check.
        if (product.GetPlayerData().popupTime > 0 && expirationTime > 0 && (product.GetPlayerData().popupTime + expirationTime < OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime()))
            return false;

        // A purchase limit of zero means unlimited. Once the offer has been shown, its conditions
        // are no longer checked.
        if (product.purchaseLimit == 0 || product.purchaseLimit > product.purchasedCount)
            if (product.IsAvailable() && (IsOfferShownToPlayer() || OnDemandSingletonMonoBehaviour<ConditionChecker>.Instance.CheckConditions(product.conditions)))
                return true;

        return false;
    }

    /// <summary>
    /// Get remaining offer active time
    /// </summary>
    /// <returns>In seconds</returns>
    public uint GetRemainingTime()
    {
        uint curTime = OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime();
        // Example: popupTime 1000, expirationTime 3600 and now 2000 give 2600. If either value is
        // zero, the product's own endTime is used instead.
        uint endTime = (expirationTime <= 0 || product.GetPlayerData().popupTime <= 0)?product.endTime:(product.GetPlayerData().popupTime + expirationTime);
        // Clamps to zero so the unsigned subtraction cannot wrap.
        return (endTime > curTime)?(endTime - curTime):0;
    }

    private bool IsOfferShownToPlayer()
    {
        return OfferPopupNotification.GetOfferShownTime(product.offerId) != 0;
    }

    private bool ShowOfferNotification()
    {
		uint offeShownTime = OfferPopupNotification.GetOfferShownTime(product.offerId);
        if (offeShownTime == 0)
            return true;

        // Example: shown at 1000 with frequency 86400 allows showing again once time passes 87400.
        // A zero frequency means it shows only once.
        if (product.popUpFrequency != 0 && (offeShownTime + product.popUpFrequency) < OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime())
            return true;

        return false;
    }
}
}
