using System.Collections.Generic;
using PrivoTro.DragonFire;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterOutfit()
		{
			EngineHost.RegisterScene("OutfitPopup", BuildOutfitPopup);
			EngineHost.RegisterAsset("UI/OutfitItem", BuildOutfitItem);
			EngineHost.RegisterAsset("UI/OutfitItemSlot", BuildOutfitItemSlot);
			EngineHost.RegisterAsset("UI/OutfitItemRow", BuildOutfitItemRow);
			EngineHost.RegisterScene("ConfirmPurchasePopup", BuildConfirmPurchasePopup);
			// Only the starter hat is colorable. The shirt and sword are plain gear assets.
			EngineHost.RegisterAsset("StarterHatIngame", () => ColorableGearAsset(GearType.Head));
			EngineHost.RegisterAsset("StarterShirtIngame", () => GearAsset(GearType.Body));
			EngineHost.RegisterAsset("StarterSwordIngame", () => GearAsset(GearType.Weapon));
		}

		/// <summary>
		/// The outfit from the deck builder: the hero the gear is dropped on, the shelves of gear
		/// under their head, body and weapon tabs, the canvas a dragged item is drawn on and the
		/// area it keeps to, the palette with its part tabs, and the deck's thumbnails.
		/// </summary>
		private static void BuildOutfitPopup()
		{
			EventSystemObject();
			GameObject canvas = Canvas("OutfitPopup");
			// The popup's canvas renders through a camera of its own. The drag canvas below shares
			// this camera.
			canvas.GetComponent<Canvas>().worldCamera = new GameObject("OutfitCamera").AddComponent<Camera>();
			OutfitPopupUI popup = canvas.AddComponent<OutfitPopupUI>();
			popup.id = "OutfitPopup";
			popup.mainUICanvas = canvas.GetComponent<Canvas>();
			canvas.AddComponent<TopMenuConfig>().topMenu = BuildTopMenu(canvas);
			GameButton(canvas, "AvatarButton", popup.OpenAvatarCustomization);

			GameObject view = Child(canvas, "Outfit");
			// The view stays inactive while it is wired. Awake of the components added to it
			// therefore runs only at the SetActive(true) at the end, after their fields are set.
			view.SetActive(false);
			OutfitUI ui = view.AddComponent<OutfitUI>();
			popup.outfitUI = ui;
			ui.mainCanvas = popup.mainUICanvas;
			ui.dragCanvas = Child<Canvas>(canvas, "DragCanvas");
			ui.dragCanvas.worldCamera = canvas.GetComponent<Canvas>().worldCamera;
			ui.dragAreaLimits = (RectTransform)Child(canvas, "DragArea").transform;
			ui.dragAreaLimits.sizeDelta = new Vector2(1080f, 1920f);
			GameObject hero = Child(view, "OutfitViewHero");
			BuildHeroAnimation(hero);
			// This replaces the eight map animations from BuildHeroAnimation with the single
			// outfit pose, on this hero's own data asset. The true argument is needed because the
			// view is still inactive.
			hero.GetComponentInChildren<SkeletonAnimation>(true).skeletonDataAsset.animations = new[] { new AnimationForm { name = "Idle_Outfit" } };
			hero.GetComponentInChildren<MeshRenderer>(true).sharedMaterials = new[] { new Material(Shader.Find("Hero")) { name = "HeroMaterial" } };
			hero.AddComponent<HeroGearHandler>();
			ui.hero = hero.AddComponent<OutfitViewHero>();
			hero.AddComponent<HeroOutfitPartDragHandler>().hero = ui.hero;
			// One prefab serves all three gear types. The name matches the asset registered to
			// BuildOutfitItem.
			ui.headItemPrefab = ui.bodyItemPrefab = ui.weaponItemPrefab = Resources.Load<GameObject>("UI/OutfitItem");

			GameObject shelves = Child(view, "ItemContainer");
			ScrollRect scroll = shelves.AddComponent<ScrollRect>();
			scroll.viewport = (RectTransform)shelves.transform;
			scroll.content = (RectTransform)Child(shelves, "Content").transform;
			shelves.AddComponent<ScrollRectTool>();
			ui.itemContainer = shelves.AddComponent<ItemContainer>();
			ui.itemContainer.Container = scroll.content;
			// The shelves reuse that same item prefab for head, body and weapon, and one slot
			// prefab for all three.
			ui.itemContainer.headItemPrefab = ui.itemContainer.bodyItemPrefab = ui.itemContainer.weaponItemPrefab = ui.headItemPrefab;
			ui.itemContainer.headSlotPrefab = ui.itemContainer.bodySlotPrefab = ui.itemContainer.weaponSlotPrefab = Resources.Load<GameObject>("UI/OutfitItemSlot");
			ui.itemContainer.itemRowPrefab = Resources.Load<GameObject>("UI/OutfitItemRow").GetComponent<OutfitItemRow>();

			TabSelectionHandlerGroup tabs = Child<TabSelectionHandlerGroup>(view, "Tabs");
			tabs.handlers = new List<TabSelectionHandler>();
			// Tabs are stored at their gear type's value. Every type in GearConfig.Types must have
			// a value below the array's length, or the store throws IndexOutOfRangeException.
			ui.tabGroup = new TabSelectionHandler[GearConfig.Types.Length];
			foreach (GearType type in GearConfig.Types)
			{
				GameObject go = Child(tabs.gameObject, type + "Tab");
				// The tab stays inactive while it is wired, for the same reason as the view.
				go.SetActive(false);
				go.AddComponent<SoundPlayer>();
				TabSelectionHandler tab = go.AddComponent<TabSelectionHandler>();
				tab.group = tabs;
				tab.bgr = go.AddComponent<Image>();
				tab.image = Child<Image>(go, "Icon");
				tab.onSelected = new UnityEngine.Events.UnityEvent();
				// The listener captures this copy, so each tab shows its own gear type.
				GearType shown = type;
				tab.onSelected.AddListener(() => ui.itemContainer.ShowItems(shown));
				ui.tabGroup[(int)type] = tab;
				go.SetActive(true);
			}

			ui.paletteButton = (RectTransform)Button(view, "PaletteButton", popup.OnColorPalettePressed).transform;
			Child<Image>(ui.paletteButton.gameObject, "Ring");
			ui.paletteLargeDarkBg = Child<Image>(view, "PaletteShade");
			ui.paletteBgTab = (RectTransform)Child(view, "PaletteTab").transform;
			ui.palette = Child<OutfitPaletteHandler>(ui.paletteBgTab.gameObject, "Palette");
			ui.palette.paletteRoot = (RectTransform)Child(ui.palette.gameObject, "Colors").transform;
			List<OutfitPalettePartPicker> pickers = new List<OutfitPalettePartPicker>();
			// Four pickers in this order: Head MaskA, Head MaskB, Body MaskA, Body MaskB. Each is
			// named by type and mask joined, such as HeadMaskAPicker.
			foreach (GearType type in new[] { GearType.Head, GearType.Body })
			{
				foreach (MaskType mask in new[] { MaskType.MaskA, MaskType.MaskB })
				{
					GameObject go = Child(ui.palette.gameObject, type + "" + mask + "Picker");
					go.AddComponent<Image>();
					go.AddComponent<Button>();
					OutfitPalettePartPicker picker = go.AddComponent<OutfitPalettePartPicker>();
					// The lambda captures the picker made on the line above, so each button passes
					// its own picker.
					go.GetComponent<Button>().onClick.AddListener(() => ui.palette.OnPressTab(picker));
					picker.gearType = type;
					picker.mask = mask;
					picker.image = Child<Image>(go, "Part");
					picker.tabInactive = Child<Image>(go, "TabInactive");
					picker.tabActive = Child<Image>(go, "TabActive");
					picker.glow = Child<Image>(go, "Glow");
					pickers.Add(picker);
				}
			}
			ui.palette.pickers = pickers.ToArray();
			view.SetActive(true);

			popup.widgetPlayerDeckBrowser = Child<WidgetPlayerDeckBrowser>(canvas, "WidgetDeck");
			popup.widgetPlayerDeckBrowser.slots = new List<WidgetCardSlot>();
			// One deck thumbnail for each card place, numbered 0 to DeckSize - 1.
			for (int i = 0; i < PlayerConfig.DeckSize; i++)
			{
				popup.widgetPlayerDeckBrowser.slots.Add(DeckThumbnail(popup.widgetPlayerDeckBrowser.gameObject, i));
			}
		}

		/// <summary>
		/// A piece of gear as the shelf and the drag show it: its picture, its mannequin mask, and
		/// the handle a finger drags it by.
		/// </summary>
		private static GameObject BuildOutfitItem()
		{
			GameObject go = new GameObject("OutfitItem", typeof(RectTransform));
			OutfitItem item = go.AddComponent<OutfitItem>();
			item.itemImage = go.AddComponent<Image>();
			item.maskImage = Child<Image>(go, "Mask");
			item.maskImage.gameObject.AddComponent<Mask>();
			go.AddComponent<ItemDragHandler>();
			return go;
		}

		private static GameObject BuildOutfitItemSlot()
		{
			GameObject go = new GameObject("OutfitItemSlot", typeof(RectTransform));
			OutfitItemSlot slot = go.AddComponent<OutfitItemSlot>();
			slot.mannequin = Child<Image>(go, "Mannequin");
			slot.mannequinStand = Child<Image>(go, "MannequinStand");
			slot.disabledColor = Color.gray;
			return go;
		}

		/// <summary>
		/// A shelf of four places for gear, with its hanger bar.
		/// </summary>
		private static GameObject BuildOutfitItemRow()
		{
			GameObject go = new GameObject("OutfitItemRow", typeof(RectTransform));
			OutfitItemRow row = go.AddComponent<OutfitItemRow>();
			// The row always holds four places, named Place0 to Place3.
			row.slots = new GameObject[4];
			for (int i = 0; i < row.slots.Length; i++)
			{
				row.slots[i] = Child(go, "Place" + i);
			}
			row.hangerBar = Child(go, "HangerBar");
			row.shelf = Child(go, "Shelf");
			return go;
		}

		/// <summary>
		/// The question before products are bought together: their total on yes, and no.
		/// </summary>
		private static void BuildConfirmPurchasePopup()
		{
			ConfirmPurchasePopup popup = Popup<ConfirmPurchasePopup>("ConfirmPurchasePopup");
			popup.gameObject.AddComponent<SoundPlayer>();
			Localized(popup.gameObject, "Title", "DF_CONFIRM_PURCHASE_TITLE");
			Localized(popup.gameObject, "Message", "DF_CONFIRM_PURCHASE_MESSAGE");
			popup.yesBtn = GameButton(popup.gameObject, "YesButton", popup.DoYes);
			popup.yesBtn.textKey = "DF_COMMON_YES";
			popup.noBtn = GameButton(popup.gameObject, "NoButton", popup.DoNot);
			popup.noBtn.textKey = "DF_COMMON_NO";
		}

		/// <summary>
		/// Gear whose first mask part takes a palette colour.
		/// </summary>
		private static Object ColorableGearAsset(GearType type)
		{
			GearDataAsset gear = (GearDataAsset)GearAsset(type);
			gear.maskBits = GearDataAsset.MaskBitA;
			return gear;
		}
	}
}
