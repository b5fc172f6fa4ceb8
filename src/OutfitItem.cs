/*
 * Shows one gear config as an image in the outfit list. Setup finds the config's sprite through
 * the asset configs and cache, applies the player's customization and skin color, and loads an
 * optional mannequin mask sprite. Awake subscribes to customization and texture-cache messages
 * that re-run Setup, and OnDestroy removes both listeners.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class OutfitItem : MonoBehaviour
	{
		public Image itemImage;
		public Image maskImage;
		public GearConfig config;
		public GearCustomizationData customizationData;
		
		private void OnEnable()
		{
			// Copies the component's enabled flag onto the image, so toggling the component, as
			// OutfitItemSlot.SetItemVisible does, shows or hides the sprite.
			if (itemImage != null)
			{
				itemImage.enabled = enabled;
			}
		}

		private void OnDisable()
		{
			if (itemImage != null)
			{
				itemImage.enabled = enabled;
			}
		}

		public void DisableMask()
		{
			if (maskImage != null) {
				maskImage.gameObject.GetComponent<Mask>().enabled = false;
				maskImage.gameObject.GetComponent<Image>().enabled = false;
			}
		}
		
		public void Setup(GearConfig config, GearCustomizationData customizationData)
		{
			this.config = config;
			this.customizationData = customizationData;

			var ingameAsset = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(config.AssetId);
			// A config whose AssetId is missing from the asset configs is treated as an error and
			// stops setup.
			if (ingameAsset == null)
				throw new System.Exception("Outfit UI asset " + config.AssetId + " is not found from Asset List");
			
			var asset = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(
				ingameAsset.Bundle, ingameAsset.Name, null);
			itemImage.sprite = asset;

			GearCustomizer.SetCustomization(itemImage, config, asset, customizationData, ClientMetaGame.MetaPlayer.skinColor);

			// set mask
			var maskAssetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(config.AssetId + "_MaskMannequin");
			if (maskAssetConfig == null) {
				// missing UI assets
				if (maskImage != null) {
					Debug.LogWarning("Outfit is missing UI mask: " + config.AssetId);
					maskImage.sprite = null;
					maskImage.enabled = false;
					DisableMask();
				}
			}
			else {
				if (maskImage != null) {
					var maskAsset = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(
						maskAssetConfig.Bundle, maskAssetConfig.Name, null);
					maskImage.sprite = maskAsset;
				}
			}
		}
		
		void Awake()
		{
			Messenger.AddListener("GearCustomizerTextureCacheCleared", OnGearCustomizerCacheCleared);
			Messenger<ItemId>.AddListener("GearCustomizationChanged", OnGearCustomizationChanged);
		}

		void OnGearCustomizationChanged(ItemId gearId)
		{
			// Only an item showing the changed gear reloads, using fresh data from the player.
			if (config != null && config.itemId == gearId) {
				customizationData = ClientMetaGame.MetaPlayer.GetGearCustomizationData(gearId);
				Setup(config, customizationData);
			}
		}

		void OnGearCustomizerCacheCleared()
		{
			Setup(config, customizationData);
		}
		
		void OnDestroy()
		{
			Messenger<ItemId>.RemoveListener("GearCustomizationChanged", OnGearCustomizationChanged);
			Messenger.RemoveListener("GearCustomizerTextureCacheCleared", OnGearCustomizerCacheCleared);
		}
	}
}
