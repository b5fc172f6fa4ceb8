/*
 * Fills one card face from a reward or store item of several possible types. SetData first resets
 * the face to a neutral state. It then branches on the item's runtime type to set the name,
 * sprite, material, tint and amount. The item and tier override are stored so that
 * LoadHighResolutionImage and UnloadHighResolutionImage can rebuild the same face at another
 * resolution through SetData. OnDestroy releases the graphics when the last build was high
 * resolution.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class CardItemUI : MonoBehaviour
	{
		public DragonFireText cardName;
		public RectTransform front;
		public RectTransform cardPack;
		public DragonFireText description;

		[Header("Images")]
		public Image image;
		public Image cardPackImage;

		[Header("Amounts")]
		public CardUIAmount softCurrencyAmount;
		public CardUIAmount pvpCurrencyAmount;
		public CardUIAmount hardCurrencyAmount;
		public CardUIAmount genericAmount;
		public DragonFireText cardPackAmount;

		/// <summary>
		/// Kept so that resolution changes can call SetData again with the same item.
		/// </summary>
		public object item;

		/// <summary>
		/// True whenever the last SetData ran with lowRes false; OnDestroy relies on it to release
		/// graphics.
		/// </summary>
		bool highResLoaded = false;
		private StoreConstants.ProductTierOverride overrideTier;

		public class CardPackItemUI
		{
			public string imageId;
			public int amount;
		}

		public void SetData(
			object item,
			bool lowRes = false,
			StoreConstants.ProductTierOverride overrideTier = StoreConstants.ProductTierOverride.ColorNone)
		{
			this.item = item;
			// Every field a branch may set is reset first, so a reused card does not keep the
			// previous item's material, tint or pack view.
			cardName.Text = string.Empty;
			var description = string.Empty;
			highResLoaded   = !lowRes;
			this.description.SetActive(false);
			front.gameObject.SetActive(true);
			cardPack.gameObject.SetActive(false);
			this.overrideTier = overrideTier;
			image.material = null;
			image.color = Color.white;

			HideAmounts();

			if (item is ItemPile)
			{
				var card = (ItemPile) item;
				// Stickers are checked before the currency ids, and any other pile id falls
				// through to a generic amount.
				if (card.id.IsSticker())
				{
					cardName.Text = LocalizationManager.Instance.GetText("DF_STICKER");
					image.sprite  = StickerUtils.StickerCardSprite(card.id, lowRes);
					genericAmount.Init(card.amount);
				}
				else if (card.id == ItemId.SoftCurrency)
				{
					cardName.Text = LocalizationManager.Instance.GetText("DF_COIN");
					image.sprite  = CardItemUtil.GetCoinCardSprite(card.amount, lowRes, overrideTier);
					softCurrencyAmount.Init(card.id, card.amount);
				}
				else if (card.id == ItemId.PVPCurrency)
				{
					cardName.Text = LocalizationManager.Instance.GetText("DF_PVPCOIN");
					image.sprite  = CardItemUtil.GetPVPCoinCardSprite(lowRes);
					pvpCurrencyAmount.Init(card.id, card.amount);
				}
				else if (card.id == ItemId.HardCurrency)
				{
					cardName.Text = LocalizationManager.Instance.GetText("DF_CASH");
					image.sprite  = CardItemUtil.GetHardCurrencyCardSprite(card.amount, lowRes, overrideTier);
					hardCurrencyAmount.Init(card.id, card.amount);
				}
				else if (card.id.IsColor())
				{
					cardName.Text = LocalizationManager.Instance.GetText("DF_COLOR");
					image.sprite = ThemeUtil.GetSpriteAsset(CardItemUtil.GetColorCardName(lowRes));
					var colorConfig = ColorConfigs.GetColorConfig(card.id);

					var maskMaterial = OnDemandSingletonMonoBehaviour<GameManagers>
						.Instance.AssetConfigs.FindAssetConfig("UIDefaultRGMask");
					// A missing asset entry or material throws instead of showing a color card
					// without its mask.
					if (maskMaterial == null)
					{
						throw new System.Exception("Asset with name UIDefaultAlphaMask is not found from Asset List");
					}

					var mat = OnDemandSingletonMonoBehaviour<AssetManagement>
						.Instance.AssetCache.GetAsset<Material> (
							maskMaterial.Bundle,
							maskMaterial.Name,
							maskMaterial.ParentAsset);

					if (mat == null)
					{
						throw new System.Exception($"Could not load material with name {maskMaterial.Name}");
					}

					image.material = mat;

					// Without a color config, the card keeps the white tint set during the reset.
					if (colorConfig != null)
					{
						image.color = colorConfig.color;
					}

					genericAmount.Init(1);
				}
				else
				{
					genericAmount.Init(card.amount);
				}
			}
			else if (item is CardPackItemUI)
			{
				cardPack.gameObject.SetActive(true);
				front.gameObject.SetActive(false);

				var cpkItem = item as CardPackItemUI;
				cardPackImage.sprite = OnDemandSingletonMonoBehaviour<AssetManagement>
					.Instance.AssetCache.GetAsset<Sprite> (cpkItem.imageId);
				// An amount of 0 is shown as 1.
				var amount = cpkItem.amount == 0 ? 1 : cpkItem.amount;
				cardPackAmount.Text = CardItemUtil.AmountString(amount);
			}
			else if (item is HeroEquippableItemConfig)
			{
				var outfit = item as HeroEquippableItemConfig;
				cardName.Text = LocalizationManager.Instance.GetText($"DF_NAME_{outfit.nameKey}");
				image.sprite = CardItemUtil.GetOutfitCard(outfit.AssetId, outfit.slot, lowRes);
				genericAmount.Init(1);
			}
			else if (item is GearConfig)
			{
				var gearConfig = item as GearConfig;
				var sprite = ThemeUtil.GetSpriteAsset(gearConfig.AssetId);
				GearCustomizationData customData = new GearCustomizationData(gearConfig.itemId);
				image.sprite = sprite;
				GearCustomizer.SetCustomization(
					image,
					gearConfig,
					sprite,
					customData,
					ClientMetaGame.MetaPlayer.skinColor);
				genericAmount.Init(1);
			}
			else
			{
				// Unknown types are only logged, and the face keeps its reset state.
				Debug.LogError("Unknown parameter " + item);
			}

			this.description.Text = description;
		}

		public void HideAmounts()
		{
			softCurrencyAmount.gameObject.SetActive(false);
			pvpCurrencyAmount.gameObject.SetActive(false);
			hardCurrencyAmount.gameObject.SetActive(false);
			genericAmount.gameObject.SetActive(false);
		}

		/// <summary>
		/// Passing true reloads the low resolution art with the stored overrideTier, so tiered coin
		/// and cash art keeps its tier.
		/// </summary>
		public void UnloadHighResolutionImage(bool restoreLowResImage = false)
		{
			// Graphics are released by sprite name and scene name, so image.sprite must be set
			// when this runs.
			CardPopupUtility.UnloadGraphics(image.sprite.name, gameObject.scene.name);

			if (restoreLowResImage)
			{
				// Rebuilding with lowRes true also clears highResLoaded.
				SetData(item, true, overrideTier);
			}
		}
		
		public void LoadHighResolutionImage()
		{
			highResLoaded = true;
			SetData(item, false, overrideTier);
		}
		
		void OnDestroy()
		{
			// The flag is cleared first, and false is passed so that the destroyed card is not
			// rebuilt.
			if (highResLoaded)
			{
				highResLoaded         = false;
				UnloadHighResolutionImage(false);
			}
        }
	}
}
