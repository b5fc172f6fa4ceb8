/*
 * Builds and applies a Spine skin for a hero from an IGearDataSource. The source is an override if
 * one is set, otherwise a component on the same object. UpdateGear merges the source's gear
 * configs, avatar pieces and default pieces into one item per GearType. For each item it loads its
 * GearDataAsset, turns each allowed slot sprite into a tinted region attachment and adds it to one
 * skin. That skin goes onto the skeleton from CharacterAnimationHandler. The skin is built once
 * and reused until Reset clears it, and the materials made for non-avatar gear are kept per
 * GearType for GetCachedMaterials.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Spine;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class HeroGearHandler : MonoBehaviour
	{
		/// <summary>
		/// Only rebuilt while null, so after the gear changes a caller must use Reset; a plain
		/// UpdateGear call just reapplies this same skin.
		/// </summary>
		private Skin heroSkin = null;
		/// <summary>
		/// Filled only during a skin rebuild and cleared at its start, so it holds the materials of
		/// the last build, without duplicates, for non-avatar gear only.
		/// </summary>
		private Dictionary<GearType, List<Material>> materialCache = new Dictionary<GearType, List<Material>>();

		private IGearDataSource overriddenGearDataSource = null;
		private IGearDataSource _gearDataSource = null;
		/// <summary>
		/// The override always wins; without one, the source is looked up on this GameObject once
		/// and then kept, unless the lookup returned null.
		/// </summary>
		private IGearDataSource gearDataSource
		{
			get
			{
				if( overriddenGearDataSource == null )
				{
					if( _gearDataSource == null )
					{
						_gearDataSource = GetComponent<IGearDataSource>();
					}

					return _gearDataSource;
				}

				return overriddenGearDataSource;
			}
			set
			{
				// Replaces only the fallback source, so it has no effect while an override is set.
				_gearDataSource = value;
			}
		}

		CharacterAnimationHandler _animationHandler;
		CharacterAnimationHandler animationHandler
		{
			get
			{
				if( _animationHandler == null )
				{
					_animationHandler = GetComponent<CharacterAnimationHandler>();
				}
				
				return _animationHandler;
			}
		}

		void Start()
		{
			UpdateGear();
		}
		
		#region Gear changing

		/// <summary>
		/// The skin is not rebuilt here; follow with Reset for the new source to show.
		/// </summary>
		public void SetOverrideGearDataSource( IGearDataSource gearDataSource )
		{
			overriddenGearDataSource = gearDataSource;	
		}

		public Color GetSkinColor()
		{
			return ( gearDataSource != null ) ? gearDataSource.GetSkinColor() : Color.black;
		}

		/// <summary>
		/// Returns null when the source has no gear list. Later writes win: a second gear in the
		/// same slot replaces the first, and an avatar piece replaces gear in its slot.
		/// </summary>
		private Dictionary<GearType, HeroEquippableItemConfig> GetActiveHeroEquipment()
		{
			var equipment = new Dictionary<GearType, HeroEquippableItemConfig>();

			var gearConfigs = gearDataSource.GetGearConfig();
			if( gearConfigs == null )
			{
				return null;
			}
			foreach( var g in gearConfigs )
			{
				equipment[g.slot] = (HeroEquippableItemConfig)g;
			}

			// With no Body gear, a bare body is used instead, "NakedLady" for a Female gender and
			// "NakedShirt" for any other.
			if( gearConfigs.Find( gearconf => gearconf.slot == GearType.Body ) == null )
			{
				equipment[GearType.Body] = HeroEquippableItemConfigs.GetEquippableItemConfig( gearDataSource.GetGender() == Gender.Female ? "NakedLady" : "NakedShirt" );
			}

			var avatarConfigs = gearDataSource.GetAvatarCustomization();
			if( avatarConfigs != null )
			{
				foreach( var av in avatarConfigs )
				{
					equipment[av.slot] = av;
				}
			}

			// Any avatar piece slot that is still empty gets its default item, unless that default
			// is ItemId.None.
			foreach( var type in AvatarPieceConfig.Types)
			{
				if( !equipment.ContainsKey( type ) && HeroEquippableItemConfig.defaultGear[type] != ItemId.None )
				{
					equipment[type] = HeroEquippableItemConfigs.GetEquippableItemConfig( HeroEquippableItemConfig.defaultGear[type] );
				}
			}

			return equipment;
		}

		public void UpdateGear()
		{
			if( gearDataSource == null ) { return; }

			if( heroSkin == null )
			{
				materialCache.Clear();
				heroSkin = new Skin("GearSkin");

				var equipment = GetActiveHeroEquipment();
				if( equipment == null )
				{
					// Cleared again so the next call retries the build instead of reusing an empty
					// skin.
					heroSkin = null;
					return;
				}
				foreach( var gear in equipment.Values )
				{
					AssetConfig gearAssetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig( gear.ingameId );
					GearDataAsset gearData = (gearAssetConfig != null) ? AssetManagement.Instance.AssetCache.GetAsset<GearDataAsset>(gearAssetConfig.Bundle, gearAssetConfig.Name) : null;
					if (gearAssetConfig == null || gearData == null)
					{
						// Gear with no asset config or no loaded asset is skipped, and the rest of
						// the skin is still built.
						Debug.LogError( "Couldn't find gear asset " + gear.ingameId);
						continue;
					}

					var slots = gearData.gearSlots;
					// With a head item equipped, hair uses its alternate slot set when the asset
					// has one.
					if (gearData.gearType == GearType.Hair && HasHat() && gearData.altGearSlots != null)
					{
						slots = gearData.altGearSlots;
					}

					if (gearData.gearType == GearType.FacialHair)
					{
						// Only the source's gear list is checked here, not avatar pieces or
						// defaults.
						GearConfig head = gearDataSource.GetGearConfig().FirstOrDefault(g => g.slot == GearType.Head);
						if (head != null && head.ShouldHideBeardWhenEquipped())
						{
							continue;
						}
					}

					foreach( var slot in slots )
					{
						var slotType = slot.slot;
						// A slot is used only if it is one allowed for this gear type and it has a
						// sprite.
						if( GearDataAsset.slotsForGearType[gearData.gearType].Any( st => st == slotType ) && slot.sprite != null )
						{
							string slotName = slotType.ToString() + "_Skin";

							AddToSkin(heroSkin, slotType, slotName, slot, gear, ColorTool.ColorToHex(gearDataSource.GetSkinColor(), true) );
						}
					}
				}
			}
			
			animationHandler.skeletonAnimation.skeleton.SetSkin(heroSkin);
		}

		public void Reset()
		{
			heroSkin = null;
			UpdateGear();
		}

		void AddToSkin(Skin skin, GearDataAsset.GearSlot slotType, string attachmentName, GearDataAsset.GearSlotItem gearSlot, HeroEquippableItemConfig gear, string skinColor)
		{
			string slotName = slotType.ToString();
			if( gearSlot.sprite != null )
			{
				GearCustomizationData gearColor = null;
				// Compares the exact runtime type, so only a plain GearConfig counts as gear; any
				// other type, including a subclass, takes the avatar path.
				bool isAvatar = gear.GetType() != typeof(GearConfig);
				if (!isAvatar)
				{
					gearColor = gearDataSource.GetGearCustomization(gear.nameKey);
				}
				else
				{
					ItemId color = gearDataSource.GetAvatarPieceColor(gear.slot);
					ColorConfig colorConfig = ColorConfigs.GetColorConfig(color);
					// An avatar piece with no color config falls back to the customizer's default
					// black.
					Color colorValue = ( colorConfig != null ) ? colorConfig.color : GearCustomizer.GetDefaultBlackColor();

					gearColor = new GearCustomizationData(gear.itemId, colorValue, color);
				}

				int slotId = animationHandler.skeletonAnimation.skeleton.FindSlotIndex(slotName);
				// Skeletons without this slot name get nothing for it, and the warning is logged.
				if (slotId == -1)
				{
					Debug.LogWarning("Slot index is -1 for slot = "+ slotName);
					return;
				}

				Material mat;
				skin.AddAttachment(slotId, attachmentName, GetRegion(slotType, gear, gearSlot.sprite, gearColor, isAvatar, skinColor, out mat));

				if (!isAvatar)
				{
					if (!materialCache.ContainsKey(gear.slot))
					{
						materialCache[gear.slot] = new List<Material>();
					}
					if (!materialCache[gear.slot].Contains(mat))
					{
						materialCache[gear.slot].Add(mat);
					}
				}
			}
		}

		/// <summary>
		/// Returns the cached list itself, not a snapshot, so it changes on the next rebuild.
		/// </summary>
		public IEnumerable<Material> GetCachedMaterials(GearType slot)
		{
			if (!materialCache.ContainsKey(slot))
			{
				return Enumerable.Empty<Material>();
			}
			return materialCache[slot];
		}

		/// <summary>
		/// True when the source's gear list has any item in the Head slot.
		/// </summary>
		bool HasHat()
		{
			return gearDataSource.GetGearConfig().FirstOrDefault(g => g.slot == GearType.Head) != null;
		}

		RegionAttachment GetRegion(GearDataAsset.GearSlot slotType, HeroEquippableItemConfig gear, Sprite gearSprite, GearCustomizationData customizationData, bool isAvatar, string skinColor, out Material mat)
		{
			RegionAttachment attachment = null;

			if (isAvatar)
			{
				Sprite mask = GearCustomizer.GetMaskSprite(gearSprite.name);

				// Maps each hair or facial hair slot to the head wear slot whose mask crops it.
				// For example, Hair_Side_Left is cropped by the hat's Head_Wear_Side sprite.
				var hairBackMap = new Dictionary<GearDataAsset.GearSlot, GearDataAsset.GearSlot>();
				hairBackMap.Add(GearDataAsset.GearSlot.Hair_Front, GearDataAsset.GearSlot.Head_Wear_Front);
				hairBackMap.Add(GearDataAsset.GearSlot.Hair_Back, GearDataAsset.GearSlot.Head_Wear_Back);
				hairBackMap.Add(GearDataAsset.GearSlot.Hair_Side, GearDataAsset.GearSlot.Head_Wear_Side);
				hairBackMap.Add(GearDataAsset.GearSlot.Hair_Side_Left, GearDataAsset.GearSlot.Head_Wear_Side);
				hairBackMap.Add(GearDataAsset.GearSlot.Hair_Front_Behind, GearDataAsset.GearSlot.Head_Wear_Front);
				hairBackMap.Add(GearDataAsset.GearSlot.FacialHair_Front, GearDataAsset.GearSlot.Head_Wear_Front);
				hairBackMap.Add(GearDataAsset.GearSlot.FacialHair_Side, GearDataAsset.GearSlot.Head_Wear_Side);


				Sprite[] combinedSprites;
				if ((gear.slot == GearType.Hair || gear.slot == GearType.FacialHair) && HasHat() && hairBackMap.ContainsKey(slotType))
				{
					// get head wear sprite for cropping
					GearConfig headWear = gearDataSource.GetGearConfig().FirstOrDefault(g => g.slot == GearType.Head);

					var headWearAssetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(headWear.ingameId);
					GearDataAsset headWearData = (headWearAssetConfig != null) ? AssetManagement.Instance.AssetCache.GetAsset<GearDataAsset>(headWearAssetConfig.Bundle, headWearAssetConfig.Name) : null;
					GearDataAsset.GearSlot headGearSlot = hairBackMap[slotType];
					Sprite headMask = null;
					// The loop does not stop at the first match, so the last matching slot with a
					// sprite sets headMask.
					if( headWearData != null )
					foreach( var slot in headWearData.gearSlots )
					{
						if( slot.slot == headGearSlot && slot.sprite != null )
						{
							var maskName = slot.sprite.name + "_MaskRGB";
							headMask = AssetManagement.Instance.AssetCache.GetAsset<Sprite>(maskName);

						}
					}
					// Has two entries even if headMask stayed null, so the extra-mask material
					// path is still taken.
					combinedSprites = new Sprite[] { mask, headMask };
				}
				else
				{
					combinedSprites = new Sprite[] { mask };
				}

				// The region name joins the sprite name and the skin color hex. Avatar pieces use
				// the Color shader variant, and gear uses the plain one.
				attachment = gearSprite.ToRegionAttachment(gearSprite.name + "_" + skinColor, combinedSprites, "DragonFire/CharacterShaderCustomizationColor");

				// The atlas page's material is only the base; the customizer's returned material
				// is what is handed back through mat.
				mat = (attachment.RendererObject as Spine.AtlasRegion).page.rendererObject as Material;
				if (combinedSprites.Length > 1)
				{
					mat = GearCustomizer.GetCustomizedMaterialWithExtraMask(mat, gear, gearSprite, combinedSprites[1], customizationData, gearDataSource.GetSkinColor());
				}
				else
				{
					mat = GearCustomizer.GetCustomizedMaterial(mat, gear, gearSprite, customizationData, gearDataSource.GetSkinColor());
				}
			}
			else
			{
				Sprite mask = GearCustomizer.GetMaskSprite(gearSprite.name);

				attachment = gearSprite.ToRegionAttachment(gearSprite.name + "_" + skinColor, new Sprite[] { mask }, "DragonFire/CharacterShaderCustomization");

				mat = (attachment.RendererObject as Spine.AtlasRegion).page.rendererObject as Material;
				mat = GearCustomizer.GetCustomizedMaterial(mat, gear, gearSprite, customizationData, gearDataSource.GetSkinColor());
			}

			return attachment;
		}

		#endregion
	}
}
