/*
 * A tab that previews one mask region of the gear worn in one slot. Setup finds that gear, clones
 * its customization data and calls SetAlphaForOutfitEditorMask on the clone only, loads the gear's
 * GearDataAsset and shows the masked sprite. It hides the tab when no gear is worn or the gear has
 * no UI mask sprite for this mask. SetSelected switches the tab art, either snapping or animating,
 * and flashes the matching part of the hero.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
	public class OutfitPalettePartPicker : MonoBehaviour {
		public MaskType mask;
		public GearType gearType;
		public Image image;
		public Image tabInactive;
		public Image tabActive;
		public Image glow;
		/// <summary>
		/// Read by OutfitPaletteHandler when the default swatch restores this gear's default color.
		/// </summary>
		public GearDataAsset gearDataAsset;

		public GearCustomizationData customizationDataCopy { get; private set; }
		
		private List<Tween> runningTweens = new List<Tween>();

		void Awake() {
		}

		public void SetSelected(bool yes, bool animate = true) {
			runningTweens.ForEach(t => t.Kill());
			runningTweens.Clear();
			
			if (!animate) {
				transform.localScale = Vector3.one;
				tabActive.gameObject.SetActive(yes);
				tabInactive.gameObject.SetActive(!yes);
				tabActive.color = Color.white;
				glow.color = Color.clear;
				return;
			}

			if (yes) {
				tabActive.gameObject.SetActive(true);
				// Both tabs stay on while the active tab fades in; the inactive tab is hidden when
				// the 1 s glow pulse completes.
				tabInactive.gameObject.SetActive(true);
				
				runningTweens.Add(
				DOTween.Sequence()
				.Append(tabActive.DOColor(Color.white, 0.5f)));
				runningTweens.Add(DOTween.Sequence()
				.Append(glow.DOColor(Color.white, 0.5f))
				.Append(glow.DOColor(Color.clear, 0.5f))
				.OnComplete(() => { tabInactive.gameObject.SetActive(false); }));

				transform.localScale = Vector3.one;
				runningTweens.Add(transform.PunchScale());
				
				SingletonMonoBehaviour<OutfitUI>.Instance.hero.FlashHero(gearType, mask, Color.white);
			}
			else {
				glow.color = Color.clear;

				transform.localScale = Vector3.one;
				tabInactive.gameObject.SetActive(true);
				tabInactive.color = Color.white;
				runningTweens.Add(
				DOTween.Sequence().Append(tabActive.DOColor(Color.clear, 0.5f)));
			}
		}

		public void Setup() {
			var dGear = ClientMetaGame.MetaPlayer.ActiveGear.Find(g => g.slot == gearType);
			if (dGear == null) {
				image.sprite = null;
				image.color = Color.clear;
				gameObject.SetActive(false);
				return;
			}
			
			customizationDataCopy = ClientMetaGame.MetaPlayer.GetGearCustomizationData(dGear.itemId).Clone(); // note, this is a copy!
			customizationDataCopy.SetAlphaForOutfitEditorMask(this.mask);

			// load gear balance asset onload so we can find out the "default" color for this gear
			gearDataAsset = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GearDataAsset>(dGear.ingameId, false);
			
			var ingameAsset = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(dGear.AssetId);
			if (ingameAsset == null)
				throw new System.Exception("Outfit UI asset " + dGear.AssetId + " is not found from Asset List");
			
			var asset = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(ingameAsset.Bundle, ingameAsset.Name, null);

			// check which mask we are after
			var masks = GearCustomizer.GetUIMaskSprites(dGear.AssetId);
			// Index 0 is used for MaskA and index 1 for any other mask; a gear with no sprite at
			// that index hides the tab.
			if (masks[this.mask == MaskType.MaskA ? 0 : 1] != null) {
				gameObject.SetActive(true);

				image.sprite = asset;
				image.color = Color.white; // set default image color for gear

				// setup mask according to color selections
				GearCustomizer.SetCustomization(image, dGear, asset, customizationDataCopy, this.mask);
				
				// set mask pivot point from the gear's UI graphic bounds
				if (gearDataAsset.uiGraphicBounds.size.magnitude > 0.01f) {
					// The bounds position is in pixels and the sprite's pixel size is its bounds
					// size times pixelsPerUnit, so the result is a fraction; e.g. a 256 px wide
					// sprite (2.56 units at 100 ppu) with bounds x 64 gives xmin 0.25 and pivot x
					// 0.75. Bounds of near-zero size skip this step.
					var xmin = gearDataAsset.uiGraphicBounds.position.x / (asset.bounds.size.x * asset.pixelsPerUnit);
					var ymin = gearDataAsset.uiGraphicBounds.position.y / (asset.bounds.size.y * asset.pixelsPerUnit);

					this.image.rectTransform.pivot = new Vector2(1f - xmin, ymin);
					// Zeroing the position puts the new pivot exactly on the anchor.
					this.image.rectTransform.anchoredPosition = Vector2.zero;
				}
			}
			else {
				gameObject.SetActive(false);
			}
		}
	}
}
