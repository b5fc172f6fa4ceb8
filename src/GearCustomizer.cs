/*
 * Sets up materials that recolor gear and avatar sprites through shader masks. Shader property IDs
 * are looked up once and cached in static fields. Each customize path skips avatar pieces that
 * cannot be colorized and fills in default colors from the item's GearDataAsset when the data is
 * not initialized. It then loads a mask sprite named after the original sprite plus "_MaskRGB" and
 * writes colors and mask textures into the material. The UI paths first give the Image its own
 * copy of a shared material, marked with a "_Copy" suffix, set up a UV mapping component, and then
 * assign the material. The asset list helper names the gear assets and their mask assets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public static class GearCustomizer
	{
		public readonly static string UICustomizationMaterialAssetName = "UICustomization";
		
		public readonly static string UICustomizationSelectionMaterialAssetName = "UICustomizationSelection";

		/// <summary>
		/// -1 means the ID has not been looked up yet. Any negative value makes the matching getter
		/// call Shader.PropertyToID.
		/// </summary>
		private static int _maskProperty = -1;
		
		private static int _maskColorProperty = -1;

		private static int _maskAProperty = -1;
		
		private static int _maskBProperty = -1;
		
		private static int _maskCProperty = -1;
		
		private static int _colorAPropertyy = -1;
		
		private static int _colorBProperty = -1;
		
		private static int _colorCPropertyy = -1;
		
		private static int _maskEnableProperty = -1;
		
		private static int _maskSelectProperty = -1;

		/// <summary>
		/// Mask name suffixes checked when building asset lists. "_MaskRGB" is also the suffix
		/// GetMaskSprite loads.
		/// </summary>
		private static string[] masks = {"_MaskRGB"};

		/// <summary>
		/// Each property getter below follows this lazy pattern: look up the shader ID on first use
		/// and return the cached int afterwards.
		/// </summary>
		public static int MaskProperty
		{
			get
			{
				if (_maskProperty < 0)
				{
					_maskProperty = Shader.PropertyToID("_Mask");
				}

				return _maskProperty;
			}
		}

		public static int MaskColorProperty
		{
			get
			{
				if (_maskColorProperty < 0)
				{
					_maskColorProperty = Shader.PropertyToID("_MaskColor");
				}

				return _maskColorProperty;
			}
		}

		public static int MaskAProperty
		{
			get
			{ 
				if (_maskAProperty < 0)
				{
					_maskAProperty = Shader.PropertyToID("_MaskA");
				}

				return _maskAProperty;
			}
		}

		public static int MaskBProperty
		{
			get
			{
				if (_maskBProperty < 0)
				{
					_maskBProperty = Shader.PropertyToID("_MaskB");
				}

				return _maskBProperty;
			}
		}
		
		public static int MaskCProperty
		{
			get
			{
				if (_maskCProperty < 0)
				{
					_maskCProperty = Shader.PropertyToID("_MaskC");
				}
				
				return _maskCProperty;
			}
		}
		
		public static int ColorAProperty
		{
			get
			{ 
				if (_colorAPropertyy < 0)
				{
					_colorAPropertyy = Shader.PropertyToID("_ColorA");
				}

				return _colorAPropertyy;
			}
		}
		
		public static int ColorBProperty
		{
			get
			{
				if (_colorBProperty < 0)
				{
					_colorBProperty = Shader.PropertyToID("_ColorB");
				}

				return _colorBProperty;
			}
		}
		
		public static int ColorCProperty
		{
			get
			{
				if (_colorCPropertyy < 0)
				{
					_colorCPropertyy = Shader.PropertyToID("_ColorC");
				}
				
				return _colorCPropertyy;
			}
		}

		public static int MaskEnableProperty
		{
			get
			{
				if (_maskEnableProperty < 0)
				{
					_maskEnableProperty = Shader.PropertyToID("_MaskEnable");
				}

				return _maskEnableProperty;
			}
		}
		
		public static int MaskSelectProperty
		{
			get
			{
				if (_maskSelectProperty < 0)
				{
					_maskSelectProperty = Shader.PropertyToID("_SelectMask");
				}
				
				return _maskSelectProperty;
			}
		}
		
		public static Color GetDefaultBlackColor()
		{
			return ColorTool.ColorFromHex(0x332C34, true);
		}

		public static Material GetCustomizedMaterial(Material mat, HeroEquippableItemConfig config, Sprite originalSprite, GearCustomizationData customizationData, Color skinColor)
		{
			// Exact type comparison, so a subclass of AvatarPieceConfig is not treated as an
			// avatar piece here.
			bool isAvatarPiece = config.GetType() == typeof(AvatarPieceConfig);
			if (isAvatarPiece && !AvatarPieceConfig.IsColorizable(config.slot))
			{
				return mat;
			}

			// Defaults come from the GearDataAsset loaded by the config's ingameId.
			if (!customizationData.initialized)
			{	
				GearDataAsset gearData = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GearDataAsset>(config.ingameId, false);
				customizationData.SetDefaultColors(gearData);
			}

			// Edits the passed material in place and returns the same object. The single mask goes
			// to MaskA, and MaskB gets a black texture.
			Sprite mask = GetMaskSprite(originalSprite.name);
			return CustomizeMaterial(mat, new Sprite[]{mask}, customizationData, isAvatarPiece, skinColor);
		}

		public static Material GetCustomizedMaterialWithExtraMask(Material mat, HeroEquippableItemConfig config, Sprite originalSprite, Sprite extraMaskSprite, GearCustomizationData customizationData, Color skinColor)
		{
			// Without an extra mask this is the same as GetCustomizedMaterial.
			if (extraMaskSprite == null)
			{
				return GetCustomizedMaterial(mat, config, originalSprite, customizationData, skinColor);
			}

			bool isAvatarPiece = config.GetType() == typeof(AvatarPieceConfig);
			// Non-colorizable avatar pieces still get the extra mask in slot B, with black in slot
			// A. This path skips the default colors and the MaskEnable flag.
			if (isAvatarPiece && !AvatarPieceConfig.IsColorizable(config.slot))
			{
				return CustomizeMaterial(mat, new Sprite[]{null, extraMaskSprite}, customizationData, isAvatarPiece, skinColor);
			}

			if (!customizationData.initialized)
			{	
				GearDataAsset gearData = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GearDataAsset>(config.ingameId, false);
				customizationData.SetDefaultColors(gearData);
			}

			Sprite mask = GetMaskSprite(originalSprite.name);
			var finalMat = CustomizeMaterial(mat, new Sprite[]{mask, extraMaskSprite}, customizationData, isAvatarPiece, skinColor);
			// Set only on this two-mask path.
			finalMat.SetFloat(MaskEnableProperty, 1f);
			
			return finalMat;
		}	
		
		public static void SetCustomization(Image image, HeroEquippableItemConfig config, Sprite originalSprite, GearCustomizationData customizationData, Color skinColor)
		{
			// Defaults to whatever the Image renders with now, and is replaced below only when the
			// UI material config is found.
			var mat = image.materialForRendering;
			
			bool isAvatarPiece = config.GetType() == typeof(AvatarPieceConfig);
			
			var customMaterialAssetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(UICustomizationMaterialAssetName);
			if (customMaterialAssetConfig != null)
			{
				// A material already named "_Copy" belongs to this Image, so repeated calls edit
				// it instead of copying the shared asset again.
				if (!image.materialForRendering.name.EndsWith("_Copy"))
				{
					var sharedMat = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Material>(customMaterialAssetConfig.Bundle, customMaterialAssetConfig.Name, customMaterialAssetConfig.ParentAsset);
					mat = new Material(sharedMat);
					mat.name = sharedMat.name + "_Copy";
				}
			}
			else
			{
				// After logging, the method carries on with the Image's current render material.
				Debug.LogError("Material not defined in asset list");
			}

			if (isAvatarPiece && !AvatarPieceConfig.IsColorizable(config.slot))
			{
				return;
			}
			
			if (!customizationData.initialized)
			{	
				GearDataAsset gearData = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GearDataAsset>(config.ingameId, false);
				customizationData.SetDefaultColors(gearData);
			}

			Sprite mask = GetMaskSprite(originalSprite.name);
			Material maskedMaterial = CustomizeMaterial(mat, new Sprite[]{mask}, customizationData, isAvatarPiece, skinColor);			
			// maskedMaterial and mat are the same object, because CustomizeMaterial returns its
			// argument.
			var customMaterialApplyer = image.GetOrAddComponent<OutfitUIUVMapping>();
			customMaterialApplyer.Setup(image, mat, new Sprite[]{mask});
			image.material = maskedMaterial; //material applyer must come first.
		}
		
		/// <summary>
		/// Selection variant: uses the selection material, and maskType chooses which single color
		/// and mask channel the shader shows.
		/// </summary>
		public static void SetCustomization(Image image, HeroEquippableItemConfig config, Sprite originalSprite, GearCustomizationData customizationData, MaskType maskType)
		{
			var mat = image.materialForRendering;
			
			var customMaterialAssetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(UICustomizationSelectionMaterialAssetName);
			if (customMaterialAssetConfig != null)
			{
				if (!image.materialForRendering.name.EndsWith("_Copy"))
				{
					var sharedMat = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Material>(customMaterialAssetConfig.Bundle, customMaterialAssetConfig.Name, customMaterialAssetConfig.ParentAsset);
					mat = new Material(sharedMat);
					mat.name = sharedMat.name + "_Copy";
				}
			}
			else
			{
				Debug.LogError("Material not defined in asset list");
			}
			
			if (config.GetType() == typeof(AvatarPieceConfig))
			{
				if (!AvatarPieceConfig.IsColorizable(config.slot))
				{
					return;
				}				
			}
			
			if (!customizationData.initialized)
			{	
				GearDataAsset gearData = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GearDataAsset>(config.ingameId, false);
				customizationData.SetDefaultColors(gearData);
			}

			Sprite mask = GetMaskSprite(originalSprite.name);
			Material maskedMaterial = CustomizeMaterial(mat, mask, customizationData, maskType);

			var customMaterialApplyer = image.GetOrAddComponent<PaletteOutfitUIUVMapping>();
			customMaterialApplyer.Setup(image, mat, new Sprite[]{mask});
			image.material = maskedMaterial; //material applyer must come first.
		}

		/// <summary>
		/// MaskA writes 0 and colorA, while any other maskType writes 1 and colorB. Nothing is set
		/// if the material or the mask is null.
		/// </summary>
		static Material CustomizeMaterial(Material mat, Sprite mask, GearCustomizationData customizationData, MaskType maskType)
		{
			if (mat != null && mask != null)
			{
				mat.SetFloat(MaskSelectProperty, maskType == MaskType.MaskA ? 0 : 1);				
				mat.SetColor(MaskColorProperty, maskType == MaskType.MaskA ? customizationData.colorA : customizationData.colorB);
				mat.SetTexture(MaskProperty, mask.texture);							
			}						
			
			return mat;
		}	
		
		/// <summary>
		/// Slot A takes masks[0] and slot B takes masks[1] when present. A missing or null entry
		/// gets Texture2D.blackTexture, so an earlier mask never stays bound.
		/// </summary>
		static Material CustomizeMaterial(Material mat, Sprite[] masks, GearCustomizationData customizationData, bool avatarPiece, Color skinColor)
		{
			if (mat != null)
			{		
				mat.SetColor(ColorAProperty, customizationData.colorA);
				// Avatar pieces use colorA for both channels, and ColorC always carries the skin
				// color.
				mat.SetColor(ColorBProperty, !avatarPiece ? customizationData.colorB : customizationData.colorA);
				mat.SetColor(ColorCProperty, skinColor);
				
				if (masks[0] != null)
				{
					mat.SetTexture(MaskAProperty, masks[0].texture);
				}
				else
				{
					mat.SetTexture(MaskAProperty, Texture2D.blackTexture);
				}
				
				if (masks.Length > 1 && masks[1] != null)
				{
					mat.SetTexture(MaskBProperty, masks[1].texture);
				}
				else
				{
					mat.SetTexture(MaskBProperty, Texture2D.blackTexture);
				}
			}						
			
			return mat;
		}			
						
		/// <summary>
		/// AssetId is added only when alsoUI is true, and ingameId whenever it is non-empty. Equal
		/// ids are added twice, because the list is not deduplicated.
		/// </summary>
		public static List<string> GetRequiredAssetsForCustomizedGear(HeroEquippableItemConfig g, bool alsoUI)
		{
			List<string> gearAsstNames = new List<string>();	
			
			if(alsoUI)
			{
				if(g.AssetId != null && g.AssetId.Length > 0)
				{
					AddGearRequiredAssetToList(gearAsstNames, g.AssetId);
				}
			}

			if(g.ingameId != null && g.ingameId.Length > 0)
			{
				AddGearRequiredAssetToList(gearAsstNames, g.ingameId);
			}

			return gearAsstNames;
		}

		/// <summary>
		/// Example: for asset "Sword" the list gets "Sword", plus "Sword_MaskRGB" only if an asset
		/// config with that name exists.
		/// </summary>
		static void AddGearRequiredAssetToList(List<string> list, string asset)
		{
			list.Add(asset);

			foreach(var mask in masks)
			{
				string maskAsset = asset + mask;
				var tryMaskAssetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(maskAsset);
				if (tryMaskAssetConfig != null)
				{
					list.Add(maskAsset);					
				}								
			}
		}

		/// <summary>
		/// Loads the "_MaskA" and "_MaskB" sprites for a UI sprite name and returns them in that
		/// order.
		/// </summary>
		public static Sprite[] GetUIMaskSprites(string spriteAssetName)
		{
			Sprite maskA = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(spriteAssetName + "_MaskA", true);
			Sprite maskB = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(spriteAssetName + "_MaskB", true);

			return new Sprite[]{maskA, maskB};
		}

		/// <summary>
		/// Mask lookup is by naming convention only: the original sprite's name plus "_MaskRGB".
		/// </summary>
		public static Sprite GetMaskSprite(string spriteAssetName)
		{
			return OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(spriteAssetName + "_MaskRGB", true);
		}							
	}
}
