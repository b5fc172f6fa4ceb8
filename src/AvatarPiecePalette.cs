/*
 * Shows the color swatches for the gear slot chosen by OpenPalette and writes the pressed color
 * back through AvatarMakerMenuState. Swatches are built once, lazily, by CheckIfLoaded, whichever
 * of Start or UpdateSelection calls it first. They are ordered unlocked first, then by sortOrder.
 * UpdateSelection deselects the previous swatch and marks the one matching the player's stored
 * color for the active slot.
 */
using System.Collections.Generic;

using System.Linq;

using UnityEngine;

namespace PrivoTro.DragonFire {
	public class AvatarPiecePalette : MonoBehaviour, IPaletteListener
	{

		public RectTransform paletteRoot;

		public GearType activePieceType;

		OutfitPaletteColor[] colors;
		OutfitPaletteColor activeColor;

		bool loaded;

		public void Start()
		{
			CheckIfLoaded();
		}

		OutfitPaletteColor AddColor(GameObject colorPrefab, ColorConfig color) {
			GameObject go = Instantiate(colorPrefab);
			go.transform.SetParent(paletteRoot, false);
			// The 0.8 scale matches the value GetDefaultColorScale reports.
			go.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			OutfitPaletteColor comp = go.GetComponent<OutfitPaletteColor>();
			comp.Setup(this, color, false);
			return comp;
		}

#region IPaletteListener Methods
		public Vector3 GetDefaultColorScale() {
			return new Vector3(0.8f, 0.8f, 0.8f);
		}

		public void OnPressColor(OutfitPaletteColor color)
		{
			AvatarMakerMenuState.instance.SetColor(activePieceType, color.color.itemId);
			// Only a press animates the new selection. Opening the palette selects without
			// animation.
			UpdateSelection(true);
		}

		ColorConfig CreateDefaultColorConfig(Color color) {
			return new ColorConfig(color, "default_color", -1, (ItemId)0);
		}
#endregion

		public void OpenPalette(GearType forType, ItemId selectedColor)
		{
			this.activePieceType = forType;
			gameObject.SetActive(true);
			UpdateSelection();
		}

		void CheckIfLoaded() {
			// The loaded flag keeps a second call from adding a duplicate set of swatches.
			if (loaded) { return; }
			GameObject colorPrefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>("ColorPalette");

			List<OutfitPaletteColor> loadedColors = new List<OutfitPaletteColor>();

			foreach (var c in ColorConfigs.colors.Values
				.OrderBy(x => x.locked).ThenBy(x => x.sortOrder)) {
				loadedColors.Add(AddColor(colorPrefab, c));
			}

			colors = loadedColors.ToArray();

			loaded = true;
		}

		void UpdateSelection(bool animate = false) {
			CheckIfLoaded();

			if (activeColor != null) {
				activeColor.SetSelected(false, true);
			}

			ItemId colorId = ClientMetaGame.MetaPlayer.GetAvatarPieceColorCustomization(activePieceType);

			foreach (var c in colors) {
				// If no swatch matches the stored color, nothing is marked selected.
				if (c.color.itemId == colorId) {
					activeColor = c;
					c.SetSelected(true, animate);
					return;
				}
			}
		}
	}
}
