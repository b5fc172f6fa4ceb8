/*
 * Shows a localized prefix followed by the time left until the daily shop of shopType changes,
 * rewritten every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    [RequireComponent(typeof(DragonFireText))]
    public class DailyShopItemTimer : MonoBehaviour
    {
        private string _textPrefix;
        private DragonFireText _timerText;
        public StoreConstants.DailyShopType shopType = StoreConstants.DailyShopType.Main;
        
        private string textPrefix
        {
            get
            {
                // The prefix is looked up once and cached; an empty lookup result is looked up
                // again on each access.
                if (string.IsNullOrEmpty(_textPrefix))
                {
                    _textPrefix = LocalizationManager.Instance.GetText("DF_SHOP_NEW_ITEM_IN");
                }
                return _textPrefix;
            }
        }

        private DragonFireText timerText
        {
            get
            {
                // The text component is fetched on first use; RequireComponent keeps it present on
                // the object.
                if (_timerText == null)
                {
                    _timerText = GetComponent<DragonFireText>();
                }
                return _timerText;
            }
        }

        void Update()
        {
            if (timerText != null)
            {
                var fullTextToSet = textPrefix + " " + TimeUtil.TimeStampToString(Store.Instance.dailyShop.GetRemainingOfferTime(shopType) );
                timerText.Dftc.SetText(fullTextToSet);
            }
        }
    }
}
