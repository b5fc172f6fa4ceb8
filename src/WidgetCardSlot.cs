/*
 * Compact deck slot showing a card thumbnail with a border in the card's theme colour. It falls
 * back to a ThumbMissing sprite when the thumbnail isn't cached, and to a ThumbEmpty sprite with a
 * white border when there is no card.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{    
    public class WidgetCardSlot : CardSlot
    {
        public Image cardPreviewImage;
        public Image cardPreviewBorder;      

        public override void SetCardUI(Card card, CardConfig config)
        {
            // Only the card is stored; the config argument is ignored, and UpdateSlot reads the
            // card's own config.
            this.activeCard = card;
            UpdateSlot();
        }

        public override void UpdateSlot()
        {
            // card present
            if (activeCard != null && activeCard.config != null)
            {
                gameObject.name = "WidgetCardSlot(" + activeCard.config.NameKey + ")";
                // The thumbnail is looked up in the asset cache; a null result falls back to
                // ThumbMissing.
                Sprite cardIconSprite = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(activeCard.config.thumbnailName, false);
                if(cardIconSprite == null)
                    cardIconSprite = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>("ThumbMissing", false);

                cardPreviewImage.sprite = cardIconSprite;
                cardPreviewBorder.color = ThemeUtil.GetThemeColor(activeCard.config.theme);
            }
            else
            {
                gameObject.name = "Empty";
                cardPreviewImage.sprite = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>("ThumbEmpty", false);
                cardPreviewBorder.color = Color.white;
            }
        }
    }
}
