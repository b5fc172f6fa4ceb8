/*
 * Fills the popup header with a product name and, for cards, a rarity label and two rarity icons.
 * The card overload shows the rarity elements and the product overload hides them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class DailyShopPopupTitle : MonoBehaviour
	{
		public DragonFireText productTitleText;
		public DragonFireText rarityText;
		public Image rarityImage1;
		public Image rarityImage2;
		public RectTransform rarityContainer;

		public void Init(Card card)
		{
			productTitleText.Text = LocalizationManager.Instance.GetCardNameText(card.config);
			ShowRarity(true);
			SetRarity(card.config.rarityLevel, card.config.theme);
		}

		public void Init(StoreProduct storeProduct, object product)
		{
			productTitleText.Text = storeProduct.GetLocalizedName();
			ShowRarity(false);
		}


		private void ShowRarity(bool show)
		{
			rarityContainer.gameObject.SetActive(show);
			rarityImage1.gameObject.SetActive(show);
			rarityImage2.gameObject.SetActive(show);
		}

		private void SetRarity(int rarityLevel, string theme)
		{
			string rarity = CardItemUtil.GetRarity(rarityLevel);
			rarityText.Text = CardItemUtil.GetRarityNameText(rarity);
			rarityText.Color = ThemeUtil.rarityColor(rarityLevel);
			
			string spriteName;

			if (rarity == "Common")
			{
				// Common rarity icons differ per theme, so the theme name goes into the sprite
				// name; other rarities share one icon.
				spriteName = "Rarity" + rarity + theme + "IconWithBg";
			}
			else
			{
				spriteName = "Rarity" + rarity + "IconWithBg";
			}

			try
			{
				// If the sprite lookup throws, an error naming the sprite is logged and both icons
				// keep their previous sprites.
				var sprite = ThemeUtil.GetSpriteAsset(spriteName);
				rarityImage2.sprite = rarityImage1.sprite = sprite;
			}
			catch 
			{
				Debug.LogError(spriteName + " icon missing");
			}
		}
	}
}
