/*
 * Runs the outfit color editor: a set of part pickers, each tied to a gear type and mask, plus a
 * palette of color swatches. Setup must keep its order, because the first swatch shows the default
 * color of the active picker's gear and so needs a picker to be chosen first. Pressing a swatch
 * writes the color into the player's customization data for the active gear, broadcasts the
 * change, redraws the hero and reselects the matching swatch. A static field exposes the instance
 * set in Awake.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire {
public class OutfitPaletteHandler : MonoBehaviour, IPaletteListener {
	public OutfitPalettePartPicker[] pickers;
	public OutfitPaletteColor[] colors;
	public RectTransform paletteRoot;

	public Sprite selectedTabImage;
	public Sprite unselectedTabImage;
	
	void Awake() {
		instance = this;
	}

	public void Setup() {
		// Each child is unparented before Destroy, because Destroy only takes effect at the end of
		// the frame and childCount would otherwise never drop, so the loop would not end.
		while (paletteRoot.childCount > 0) {
			var child = paletteRoot.GetChild(0);
			child.SetParent(null);
			Destroy(child.gameObject);
		}
		SetupPickers();
		
		// Picks the first picker that its Setup left active, without touching the palette, which
		// does not exist yet.
		SetDefaultPickerSelection();
		
		SetupPalette();
		UpdatePaletteSelection(animate: false);
	}

	private void SetupPalette() {
		var uiColorPrefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>("ColorPalette", false);

		var colorList = new List<OutfitPaletteColor>();

		var defaultColor = GetDefaultColor();
		// Index 0 is always the default swatch; its itemId 0 is what OnPressColor checks when
		// restoring the gear's default color.
		colorList.Add(AddColor(uiColorPrefab, CreateDefaultColorConfig(defaultColor)));

		// Sorted by sortOrder; because OrderBy is stable, swatches with equal sortOrder keep
		// unlocked ones ahead of locked ones.
		var availableColors = ColorConfigs.colors.Values.OrderBy(x => x.locked).OrderBy(x => x.sortOrder);

		foreach (var c in availableColors) {
			colorList.Add(AddColor(uiColorPrefab, c));
		}

		colors = colorList.ToArray();
		activeColor = null;
	}

	private Color GetDefaultColor() {
		// Stays white when no gear is worn in the active picker's slot or its GearDataAsset can't
		// be loaded; otherwise it becomes the asset's colorA or colorB, depending on the picker's
		// mask.
		var defaultmeshColor = Color.white;
		
		// first we need to find out default color
		var activeGear = ClientMetaGame.MetaPlayer.ActiveGear.Find(g => g.slot == activePicker.gearType);
		if (activeGear != null) {
			var activeGearIngameConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(activeGear.ingameId);
			var gearBalanceAsset = activeGearIngameConfig == null ? null : OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GearDataAsset>(activeGearIngameConfig.Bundle, activeGearIngameConfig.Name, null);
			if (gearBalanceAsset != null) {
				defaultmeshColor = activePicker.mask == MaskType.MaskA ? gearBalanceAsset.colorA : gearBalanceAsset.colorB;
			}
			else {
				Debug.LogWarning("Gear asset " + activeGear.ingameId + " not found!");
			}
		}
		else {
			Debug.LogWarning("No active gear for slot " + activePicker.gearType);
		}
		return defaultmeshColor;
	}
	
	private OutfitPaletteColor AddColor(GameObject colorPrefab, ColorConfig color)
	{
		var uiColor = Instantiate(colorPrefab);
		uiColor.transform.SetParent(this.paletteRoot, false);
		uiColor.transform.localScale = Vector3.one;
		var uiColorItem = uiColor.GetComponent<OutfitPaletteColor>();
		uiColorItem.Setup(this, color, false);

		return uiColorItem;
	}

	private ColorConfig CreateDefaultColorConfig(Color color)
	{
		return new ColorConfig(
			_color: color,
			_name : "default_color",
			_sortOrder : -1,
			_itemId: 0
		);
	}

	private void SetupPickers()
	{
		foreach (var t in pickers) {
			t.Setup();
		}
	}

	private void SetDefaultPickerSelection()
	{
		foreach (var picker in pickers) {
			if(picker.gameObject.activeSelf) {
				SetPickerSelection(picker, false, false);
				break;
			}
		}
	}

	private void SetPickerSelection(OutfitPalettePartPicker selected, bool updatePalette = true, bool animate = true) {
		foreach (var r in pickers) {
			r.SetSelected(r == selected, animate);
		}
		activePicker = selected;

		if (updatePalette)
			UpdatePaletteSelection(animate: false);
	}
	
	public void OnPressTab(OutfitPalettePartPicker tab) {
		SetPickerSelection(tab);
	}

	public Vector3 GetDefaultColorScale()
	{
		return new Vector3(1f, 1f, 1f);
	}

	private void UpdatePaletteSelection(bool animate)
	{
		// Deselects the old swatch, recolors the default swatch for the current picker, then
		// selects the first swatch whose color equals the saved color for the mask. A saved color
		// equal to the default therefore picks index 0, and when nothing matches, activeColor
		// keeps the old swatch, which is now unselected.
		if (activeColor != null) {
			activeColor.SetSelected(false, animate);
		}
		

		var defaultColor = GetDefaultColor();
		colors[0].UpdateColor(CreateDefaultColorConfig(defaultColor));
		
		// than set current skin selection to active
		var gear = ClientMetaGame.MetaPlayer.ActiveGear.Find(g => g.slot == activePicker.gearType);
		if (gear == null) {
			return;
		}
		var dprofile = ClientMetaGame.MetaPlayer.GetGearCustomizationData(gear.itemId);

		if (dprofile != null) {
			Color c = activePicker.mask == MaskType.MaskA ? dprofile.colorA : dprofile.colorB;
			
			foreach (var sd in colors) {
				if (sd.color.color == c) {
					activeColor = sd;
					activeColor.SetSelected(true, animate);
					break;
				}
			}
		}
	}


	// color list interaction
	public void OnPressColor(OutfitPaletteColor color) {
		var gear = ClientMetaGame.MetaPlayer.ActiveGear.Find(g => g.slot == activePicker.gearType);
		if (gear == null) {
			return;
		}
		var dprofile = ClientMetaGame.MetaPlayer.GetGearCustomizationData(gear.itemId);

		if (dprofile != null) {
			// The color before the change, used to flash the hero after everything is refreshed.
			var c = (activePicker.mask == MaskType.MaskA) ? dprofile.colorA : dprofile.colorB;
		
			if (color.color.itemId == 0) {
				// set default color
				dprofile.SetOneDefaultColor(activePicker.mask, activePicker.gearDataAsset);
			}
			else {
				dprofile.SetItemColor(activePicker.mask, color.color.itemId);	
			}
				
			// Listeners such as OutfitItem re-run their Setup for this gear, and
			// activePicker.Setup below rebuilds its preview from a fresh copy.
			Messenger<ItemId>.Broadcast("GearCustomizationChanged", gear.itemId);

			SingletonMonoBehaviour<OutfitUI>.Instance.hero.UpdateHero(true);
			UpdatePaletteSelection(true); // select color in color palette
			
			// Refresh partpicker colors/custimization pieces
			activePicker.Setup();
			
			SingletonMonoBehaviour<OutfitUI>.Instance.hero.FlashHero(gear.slot, activePicker.mask, c);
		}
	}

	private OutfitPaletteColor activeColor;
	private OutfitPalettePartPicker activePicker;
	
	public static OutfitPaletteHandler instance; 
}
}
