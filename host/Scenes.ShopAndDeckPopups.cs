using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterShopAndDeckPopups()
		{
			EngineHost.RegisterScene("OfferPopup", BuildOfferPopup);
			EngineHost.RegisterScene("ThemeLimitPopup", BuildThemeLimitPopup);
		}

		/// <summary>
		/// A store offer over the map: its title, time left, the contents of each layout (a main
		/// item, further items and the description), the price buttons that buy it, and close.
		/// </summary>
		private static void BuildOfferPopup()
		{
			OfferPopup popup = Popup<OfferPopup>("OfferPopup");
			GameObject canvas = popup.gameObject;
			popup.debugText = Child<DragonFireText>(canvas, "DebugText");
			popup.title = Child<DragonFireText>(canvas, "Title");
			popup.textTimer = Child<DragonFireText>(canvas, "TimeLeft").gameObject.AddComponent<TextTimer>();
			popup.offerContent = Child<OfferPopupContent>(canvas, "Content");
			OfferPopupContent.OfferContentLayout[] layouts = (OfferPopupContent.OfferContentLayout[])System.Enum.GetValues(typeof(OfferPopupContent.OfferContentLayout));
			popup.offerContent.contentLayouts = new OfferPopupContent.ContentLayout[layouts.Length];
			for (int i = 0; i < layouts.Length; i++)
			{
				GameObject root = Child(popup.offerContent.gameObject, layouts[i].ToString());
				popup.offerContent.contentLayouts[i] = new OfferPopupContent.ContentLayout { layout = layouts[i], layoutRootObj = root, mainOfferItem = OfferItem(root, "MainItem"), descriptionText = Child<DragonFireText>(root, "Description") };
				for (int item = 1; item < new[] { 1, 2, 3, 5 }[i]; item++)
				{
					OfferItem(root, "Item" + item);
				}
			}
			popup.priceComponent = Child<ProductPriceComponent>(canvas, "Price");
			popup.priceComponent.coinButton = PriceButton(popup.priceComponent.gameObject, "CoinPriceButton");
			popup.priceComponent.hardCurrencyButton = PriceButton(popup.priceComponent.gameObject, "CashPriceButton");
			popup.priceComponent.iapButton = PriceButton(popup.priceComponent.gameObject, "InAppPriceButton");
			popup.priceComponent.OnButtonClicked.AddListener(popup.BuyOffer);
			GameButton(canvas, "CloseButton", popup.OnClosePressed);
		}

		private static OfferLootItem OfferItem(GameObject parent, string name)
		{
			OfferLootItem item = Child<OfferLootItem>(parent, name);
			item.itemIcon = Child<Image>(item.gameObject, "Icon");
			item.itemAmountText = Child<DragonFireText>(item.gameObject, "Amount");
			return item;
		}

		/// <summary>
		/// The deck builder's warning that a card of a third theme drops a theme: the theme
		/// dropped, the two kept, the "don't show again" toggle, and yes or no.
		/// </summary>
		private static void BuildThemeLimitPopup()
		{
			ThemeLimitPopup popup = Popup<ThemeLimitPopup>("ThemeLimitPopup");
			GameObject canvas = popup.gameObject;
			popup.discardTheme = Theme(canvas, "DiscardTheme");
			popup.selectedThemes = new[] { Theme(canvas, "SelectedTheme1"), Theme(canvas, "SelectedTheme2") };
			popup.dontShowToggle = Child<Toggle>(canvas, "DontShowToggle");
			popup.dontShowToggle.onValueChanged.AddListener(popup.OnToggleClick);
			GameButton(canvas, "YesButton", popup.OnYesClick);
			GameButton(canvas, "NoButton", popup.OnNoClick);
		}

		private static ThemeIcon Theme(GameObject parent, string name)
		{
			ThemeIcon icon = Child<ThemeIcon>(parent, name);
			icon.image = Child<Image>(icon.gameObject, "Icon");
			icon.text = Child<DragonFireText>(icon.gameObject, "Name");
			return icon;
		}
	}
}
