using PrivoTro.DragonFire;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterPhone()
		{
			EngineHost.RegisterScene("PhoneUIScene", BuildPhoneUIScene);
			EngineHost.RegisterAsset("PhoneUIFrameAndroid", () => new GameObject("PhoneUIFrameAndroid", typeof(RectTransform)));
			EngineHost.RegisterScene("SettingsScene", BuildSettingsScene);
			EngineHost.RegisterAsset("UI/NotificationItem", BuildNotificationItem);
			// One builder makes two popups. The credits over the settings and over the phone
			// differ only in name.
			EngineHost.RegisterScene("SettingsCreditsPopup", () => BuildCreditsPopup("SettingsCreditsPopup"));
			EngineHost.RegisterScene("PhoneUICredits", () => BuildCreditsPopup("PhoneUICredits"));
			EngineHost.RegisterAsset("UI/CreditsStudio", BuildCreditsStudio);
			EngineHost.RegisterAsset("UI/CreditsTeam", BuildCreditsTeam);
			// A member line and a legal line are built the same way and differ only in name.
			EngineHost.RegisterAsset("UI/CreditsMember", () => BuildCreditsMember("CreditsMember"));
			EngineHost.RegisterAsset("UI/CreditsLegalText", () => BuildCreditsMember("CreditsLegalText"));
			EngineHost.RegisterScene("AvatarMakerScene", BuildAvatarMakerScene);
			EngineHost.RegisterAsset("UI/AvatarPieceGridGroup", BuildAvatarPieceGridGroup);
			EngineHost.RegisterAsset("UI/AvatarPieceRow", BuildAvatarPieceRow);
			EngineHost.RegisterAsset("UI/AvatarPiece", BuildAvatarPiece);
			EngineHost.RegisterAsset("UI/SkinColorPaletteItem", BuildSkinColorPaletteItem);
			EngineHost.RegisterAsset("ColorPalette", BuildColorPaletteColor);
			EngineHost.RegisterAsset("SkinColors", BuildSkinColors);
			// Each pair holds an asset name and the name of its GearType. Enum.Parse is
			// case-sensitive here and runs only when the asset is built. A name that isn't a
			// GearType member throws ArgumentException at that point, not at registration.
			foreach (string[] gear in new[] { new[] { "NakedShirtBodyGear", "Body" }, new[] { "NakedLadyBodyGear", "Body" }, new[] { "DefaultEyesIngame", "Eyes" }, new[] { "RoundEyesIngame", "Eyes" }, new[] { "DefaultMouthIngame", "Mouth" }, new[] { "ShortHairIngame", "Hair" }, new[] { "RoundGlassesIngame", "Glasses" } })
			{
				// Each lambda captures its own pair, because the foreach variable is fresh on
				// every iteration.
				EngineHost.RegisterAsset(gear[0], () => GearAsset((GearType)System.Enum.Parse(typeof(GearType), gear[1])));
			}
		}

		/// <summary>
		/// The phone over a menu: its frame and top bar, the home and back buttons, and its main
		/// view with its apps (settings, the avatar maker, the credits and those of PhoneApps). The
		/// top bar and each view are canvases of their own, touched through raycasters of their own.
		/// </summary>
		private static void BuildPhoneUIScene()
		{
			PhoneUIMenuState phone = Popup<PhoneUIMenuState>("PhoneUIScene");
			// Showing and hiding run on the Show parameter: Off moves to On on one value, and On
			// moves to Hiding on the other. Hiding lasts 0.3 and ends in Off, raising OnPhoneOut
			// at that same 0.3 mark.
			RuntimeAnimatorController controller = new RuntimeAnimatorController();
			controller.AddParameter("Show", AnimatorControllerParameterType.Bool);
			controller.AddState("Off", 0f);
			controller.AddState("On", 0f);
			controller.AddState("Hiding", 0.3f, "Off");
			controller.AddEvent("Hiding", 0.3f, "OnPhoneOut");
			controller.AddTransition("Off", "Show", 1f, "On");
			controller.AddTransition("On", "Show", 0f, "Hiding");
			phone.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
			phone.phoneLayout = Child(phone.gameObject, "PhoneLayout");
			phone.topBar = Child<Canvas>(phone.phoneLayout, "TopBar");
			phone.topBarText = Child<DragonFireText>(phone.topBar.gameObject, "TopBarText");
			Button(phone.topBar.gameObject, "PhoneBackButton", phone.Back);
			Button(phone.phoneLayout, "PhoneHomeButton", phone.OnHomePressed);
			phone.content = (RectTransform)Child(phone.phoneLayout, "Content").transform;
			PhoneUIMainView main = Child<PhoneUIMainView>(phone.content.gameObject, "MainView");
			// The settings and credits apps open scenes registered above, so these strings must
			// match those names.
			PhoneApp<PhoneUIAppOpenScene>(main.gameObject, "SettingsApp", PhoneUIMenuState.View.Settings).sceneName = "SettingsScene";
			PhoneApp<PhoneUIAppAvatarMaker>(main.gameObject, "AvatarMakerApp", PhoneUIMenuState.View.Avatar);
			PhoneApp<PhoneUIAppOpenScene>(main.gameObject, "CreditsApp", PhoneUIMenuState.View.Credits).sceneName = "PhoneUICredits";
			PhoneApps(main.gameObject, phone.content.gameObject);
			PhoneUIAppNews news = PhoneApp<PhoneUIAppNews>(main.gameObject, "NewsApp", PhoneUIMenuState.View.InGameNews);
			news.canvasGroup = news.gameObject.AddComponent<CanvasGroup>();
			PhoneUIInGameNewsView newsView = Child<PhoneUIInGameNewsView>(phone.content.gameObject, "NewsView");
			newsView.inGameNews = InGameNewsList(newsView.gameObject);
			// This step runs last so that the canvases added by PhoneApps and the news view are
			// included. The true argument also reaches canvases that are still inactive. A nested
			// canvas's graphics are not hit by its parent's raycaster, so each nested canvas needs
			// a raycaster of its own.
			foreach (Canvas nested in phone.phoneLayout.GetComponentsInChildren<Canvas>(true))
			{
				nested.gameObject.AddComponent<GraphicRaycaster>();
			}
		}

		/// <summary>
		/// An app icon on the main view that opens the given view. The Image and Button are added
		/// before the app component.
		/// </summary>
		private static T PhoneApp<T>(GameObject parent, string name, PhoneUIMenuState.View view) where T : PhoneUIAppButton
		{
			GameObject go = Child(parent, name);
			go.AddComponent<Image>();
			go.AddComponent<Button>();
			T app = go.AddComponent<T>();
			app.view = view;
			return app;
		}

		/// <summary>
		/// The settings over the phone: sound and music (their sliders and on/off buttons), the
		/// notifications list, the language, the promo code, the help, legal and like links, the
		/// credits and the way home.
		/// </summary>
		private static void BuildSettingsScene()
		{
			SettingsMenuState state = Popup<SettingsMenuState>("SettingsScene");
			SettingsMenu settings = Child<SettingsMenu>(state.gameObject, "Settings");
			state.settings = settings;
			GameObject go = settings.gameObject;
			settings.SoundButtonPlayer = go.AddComponent<SoundPlayer>();
			settings.GameCenterButton = Button(go, "GameCenterButton", settings.OnGameCenterButtonClick).gameObject;
			settings.GooglePlayGamesButton = Button(go, "GooglePlayGamesButton", settings.OnGooglePlayGamesButtonClick).gameObject;
			settings.SoundSlider = Child<Slider>(go, "MusicSlider");
			settings.SoundSlider.onValueChanged.AddListener(settings.OnSoundMusicAmount);
			settings.FXSlider = Child<Slider>(go, "SoundFXSlider");
			settings.FXSlider.onValueChanged.AddListener(settings.OnSoundFXAmount);
			// The on button sets the slider to 0 and the off button sets it to 1. Setting the
			// value raises onValueChanged when the value changes, so the slider's listener carries
			// the change on.
			settings.MusicOnButton = Button(go, "MusicOnButton", () => settings.SoundSlider.value = 0f).gameObject;
			settings.MusicOffButton = Button(go, "MusicOffButton", () => settings.SoundSlider.value = 1f).gameObject;
			settings.SoundFXOnButton = Button(go, "SoundFXOnButton", () => settings.FXSlider.value = 0f).gameObject;
			settings.SoundFXOffButton = Button(go, "SoundFXOffButton", () => settings.FXSlider.value = 1f).gameObject;

			settings.MiddlePanelBackgroundRT = (RectTransform)Child(go, "MiddlePanel").transform;
			settings.NotificationGroupRT = (RectTransform)Child(settings.MiddlePanelBackgroundRT.gameObject, "Notifications").transform;
			settings.NotificationTitleRT = (RectTransform)Child<DragonFireText>(settings.NotificationGroupRT.gameObject, "NotificationTitle").transform;
			settings.NotificationPanel = Child<VerticalLayoutGroup>(settings.NotificationGroupRT.gameObject, "NotificationPanel").transform;
			// Notification rows are built from the asset registered to BuildNotificationItem.
			settings.NotificationItem = Resources.Load<GameObject>("UI/NotificationItem");

			settings.languageDropdown = Child<Dropdown>(go, "LanguageDropdown");
			settings.languageDropdown.onValueChanged.AddListener(settings.OnLanguageChanged);
			settings.SelectedLanguageLabel = Child<DragonFireText>(settings.languageDropdown.gameObject, "SelectedLanguage");
			settings.languageDropdown.captionText = Child<Text>(settings.languageDropdown.gameObject, "Label");
			// The dropdown clones this template for its list. The template holds a Toggle item and
			// is kept inactive.
			GameObject template = Child(settings.languageDropdown.gameObject, "Template");
			Child<Text>(Child<Toggle>(template, "Item").gameObject, "Item Label");
			template.SetActive(false);
			settings.languageDropdown.template = (RectTransform)template.transform;
			InputField promo = Child<InputField>(go, "PromoCodeInput");
			// onValueChanged fires on each edit, and onEndEdit fires once editing ends.
			promo.onValueChanged.AddListener(settings.OnPromoCodeEntering);
			promo.onEndEdit.AddListener(settings.OnPromoCodeEntered);
			settings.PromoCodeText = Child<DragonFireText>(promo.gameObject, "PromoCodeText");

			GameButton(go, "HelpButton", settings.OnHelpButtonClick);
			GameButton(go, "SupportButton", settings.OnHelpAndSupportButtonClick);
			GameButton(go, "PrivacyPolicyButton", settings.OnPrivacyPolicyButtonClick);
			Button(go, "ShowLikeButton", settings.OnSouthParkLikeButtonClick);
			Button(go, "PublisherLikeButton", settings.OnValdemexLikeButtonClick);
			GameButton(go, "CreditsButton", state.OnCreditsButtonClick);
			Button(go, "HomeButton", state.OnHomeButtonClick);
		}

		/// <summary>
		/// A row of the notifications list: its text and its toggle.
		/// </summary>
		private static GameObject BuildNotificationItem()
		{
			GameObject go = new GameObject("NotificationItem", typeof(RectTransform));
			NotificationItem item = go.AddComponent<NotificationItem>();
			item.notifDescription = Child<DragonFireText>(go, "Description");
			item.notifToggle = Child<Toggle>(go, "Toggle");
			return go;
		}

		/// <summary>
		/// The credits over the settings or the phone: the studios, their teams and members, then
		/// the legal lines, read from the credits bundle, and the button back.
		/// </summary>
		private static void BuildCreditsPopup(string name)
		{
			Popup popup = Popup<Popup>(name);
			GameObject go = Child(popup.gameObject, "Credits");
			// The credits object stays inactive while it is wired, so the Awake of CreditsPopup
			// runs with its fields already set.
			go.SetActive(false);
			CreditsPopup credits = go.AddComponent<CreditsPopup>();
			credits.creditsContainer = Child<VerticalLayoutGroup>(go, "CreditsContainer").transform;
			credits.privotroCoreTeam = Child(credits.creditsContainer.gameObject, "CoreTeam");
			credits.valdemexPune = Child(credits.creditsContainer.gameObject, "PublisherTeam");
			credits.studioPrefab = Resources.Load<GameObject>("UI/CreditsStudio");
			credits.teamPrefab = Resources.Load<GameObject>("UI/CreditsTeam");
			credits.memberPrefab = Resources.Load<GameObject>("UI/CreditsMember");
			credits.legalTextPrefab = Resources.Load<GameObject>("UI/CreditsLegalText");
			// Start runs once and only after the object is active. The credits are therefore read
			// after this wiring, not at AddComponent.
			go.AddComponent<CreditsInitOnStart>().credits = credits;
			go.SetActive(true);
			Button(popup.gameObject, "CloseButton", popup.Pop);
		}

		private static GameObject BuildCreditsStudio()
		{
			GameObject go = new GameObject("CreditsStudio", typeof(RectTransform));
			CreditsStudio studio = go.AddComponent<CreditsStudio>();
			studio.studioTitle = Child<DragonFireText>(go, "StudioTitle");
			studio.teamsParent = Child<VerticalLayoutGroup>(go, "Teams").transform;
			return go;
		}

		private static GameObject BuildCreditsTeam()
		{
			GameObject go = new GameObject("CreditsTeam", typeof(RectTransform));
			CreditsTeam team = go.AddComponent<CreditsTeam>();
			team.teamTitle = Child<DragonFireText>(go, "TeamTitle");
			team.teamParent = Child<VerticalLayoutGroup>(go, "Members").transform;
			return go;
		}

		private static GameObject BuildCreditsMember(string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.AddComponent<DragonFireText>();
			go.AddComponent<CreditsMember>();
			return go;
		}

		/// <summary>
		/// The avatar maker: the two heroes on their stands, the first-time and customization
		/// panels with their tabs (skin, face, hair), the skin colors, the grid of pieces for each
		/// face and hair slot, the piece colors, the gear toggles, the price of unpaid pieces and
		/// the buttons that turn, randomize, reset and leave.
		/// </summary>
		private static void BuildAvatarMakerScene()
		{
			EventSystemObject();
			GameObject canvas = Canvas("AvatarMakerScene");
			AvatarMakerMenuState state = canvas.AddComponent<AvatarMakerMenuState>();
			state.id = "AvatarMakerState";
			canvas.AddComponent<SoundPlayer>();
			state.avatarScreenShotCamera = new GameObject("AvatarCamera").AddComponent<Camera>();
			// false picks the male hero and true the female, matching the two stands.
			state.maleStand = AvatarStand(canvas, "MaleStand", () => state.SelectHero(false));
			state.femaleStand = AvatarStand(canvas, "FemaleStand", () => state.SelectHero(true));
			state.maleHero = AvatarHero<AvatarCustomizationHero>(state.maleStand.gameObject, "MaleHero");
			state.femaleHero = AvatarHero<AvatarCustomizationHero>(state.femaleStand.gameObject, "FemaleHero");
			state.heroCustomizationTargetPosition = Place(canvas, "HeroCustomizationPosition");
			state.panelIntroPosition = Place(canvas, "PanelIntroPosition");
			state.titleBannerIntroPosition = Place(canvas, "TitleBannerIntroPosition");
			state.panelCustomizationPosition = Place(canvas, "PanelCustomizationPosition");
			state.titleBannerCustomizationPosition = Place(canvas, "TitleBannerCustomizationPosition");
			state.titleBanner = Place(canvas, "TitleBanner");
			state.tooltipClickArea = (RectTransform)Button(canvas, "TooltipClickArea", state.OnTooltipClicked).transform;

			state.customizationPanel = Place(canvas, "CustomizationPanel");
			GameObject panel = state.customizationPanel.gameObject;
			state.firstTimeTabs = Place(panel, "FirstTimeTabs");
			state.laterTimeTabs = Place(panel, "LaterTimeTabs");
			// Both tab sets map Skin, Face and Hair to tabs 0, 1 and 2, so their order must stay
			// the same.
			foreach (RectTransform tabs in new[] { state.firstTimeTabs, state.laterTimeTabs })
			{
				Button(tabs.gameObject, "SkinTab", () => state.SelectTab(0));
				Button(tabs.gameObject, "FaceTab", () => state.SelectTab(1));
				Button(tabs.gameObject, "HairTab", () => state.SelectTab(2));
			}
			state.firstTimePanelContents = Place(panel, "FirstTimePanel");
			state.maleToggle = Child<Toggle>(state.firstTimePanelContents.gameObject, "MaleToggle");
			state.maleToggle.image = state.maleToggle.gameObject.AddComponent<Image>();
			state.maleToggle.onValueChanged.AddListener(on => state.SetGender(Gender.Male));
			state.femaleToggle = Child<Toggle>(state.firstTimePanelContents.gameObject, "FemaleToggle");
			state.femaleToggle.image = state.femaleToggle.gameObject.AddComponent<Image>();
			state.femaleToggle.onValueChanged.AddListener(on => state.SetGender(Gender.Female));
			state.firstTimeCustomizeButton = GameButton(state.firstTimePanelContents.gameObject, "CustomizeButton", state.StartCustomization);
			state.firstTimePlayButton = GameButton(state.firstTimePanelContents.gameObject, "PlayButton", state.JustPlay);
			state.customizationPanelContents = Place(panel, "CustomizationPanelContents");
			GameObject contents = state.customizationPanelContents.gameObject;
			state.skinCustomizationRoot = Place(contents, "SkinCustomization");
			GameObject skin = Child(state.skinCustomizationRoot.gameObject, "SkinColorPalette");
			skin.SetActive(false);
			state.skinColorPalette = skin.AddComponent<SkinColorPalette>();
			state.skinColorPalette.skinColorPalettePrefab = Resources.Load<GameObject>("UI/SkinColorPaletteItem");
			skin.SetActive(true);
			state.itemGridRoot = Place(contents, "ItemGrid");
			Child<VerticalLayoutGroup>(state.itemGridRoot.gameObject, "Scroller");
			state.gridGroupPrefab = Resources.Load<GameObject>("UI/AvatarPieceGridGroup");
			state.itemRowPrefab = Resources.Load<GameObject>("UI/AvatarPieceRow");
			// Tall rows reuse the ordinary row prefab.
			state.itemRowHighPrefab = state.itemRowPrefab;
			state.itemPiecePrefab = Resources.Load<GameObject>("UI/AvatarPiece");
			GameObject palette = Child(contents, "AvatarPiecePalette");
			palette.SetActive(false);
			state.avatarPiecePalette = palette.AddComponent<AvatarPiecePalette>();
			state.avatarPiecePalette.paletteRoot = Place(palette, "Colors");
			Button(palette, "ClosePaletteButton", state.DoClosePalette);

			state.customizationLeftSideButtons = Place(canvas, "CustomizationButtons");
			GameObject buttons = state.customizationLeftSideButtons.gameObject;
			state.bodyGearToggleButton = GameButton(buttons, "BodyGearButton", state.ToggleBodyGear);
			state.headGearToggleButton = GameButton(buttons, "HeadGearButton", state.ToggleHeadGear);
			GameButton(buttons, "RandomizeButton", state.RandomizeAvatar);
			GameButton(buttons, "ResetButton", state.ResetAvatar);
			// -1 turns the hero left and 1 turns it right.
			Button(buttons, "TurnLeftButton", () => state.TurnHero(-1));
			Button(buttons, "TurnRightButton", () => state.TurnHero(1));
			state.laterTimeLeftSide = Place(canvas, "LaterTimeLeftSide");
			GameButton(state.laterTimeLeftSide.gameObject, "ShareButton", state.ShareAvatar);
			state.equippedItemsText = Child<TextMeshProUGUI>(state.laterTimeLeftSide.gameObject, "EquippedItemsText");
			state.totalPriceGroup = Place(state.laterTimeLeftSide.gameObject, "TotalPrice");
			state.totalPrice = Price(state.totalPriceGroup.gameObject);
			state.totalPrice.OnButtonClicked.AddListener(state.BuyUnpaidItemsButtonPressed);
			state.homeButton = Button(canvas, "HomeButton", state.HandleBack).gameObject;
		}

		private static RectTransform Place(GameObject parent, string name)
		{
			return (RectTransform)Child(parent, name).transform;
		}

		private static RectTransform AvatarStand(GameObject canvas, string name, UnityEngine.Events.UnityAction onClick)
		{
			RectTransform stand = Place(canvas, name);
			Button(stand.gameObject, "StandButton", onClick);
			return stand;
		}

		/// <summary>
		/// A hero as a player's avatar shows it (the avatar maker's, a team member's): its
		/// skeleton, whose hero material takes the skin color, the gear handler that dresses it
		/// and its animation.
		/// </summary>
		private static T AvatarHero<T>(GameObject stand, string name) where T : Component
		{
			GameObject hero = Child(stand, name);
			// The hero stays inactive while built, so the view's Awake runs at SetActive(true)
			// with the skeleton, material and gear handler in place. The true arguments below find
			// components while the hero is inactive.
			hero.SetActive(false);
			BuildHeroAnimation(hero);
			hero.GetComponentInChildren<SkeletonAnimation>(true).skeletonDataAsset.animations = new[] { new AnimationForm { name = "Idle_Outfit" } };
			hero.GetComponentInChildren<MeshRenderer>(true).sharedMaterials = new[] { new Material(Shader.Find("Hero")) { name = "HeroMaterial" } };
			hero.AddComponent<HeroGearHandler>();
			T view = hero.AddComponent<T>();
			hero.SetActive(true);
			return view;
		}

		private static ProductPriceComponent Price(GameObject parent)
		{
			ProductPriceComponent price = Child<ProductPriceComponent>(parent, "Price");
			price.coinButton = PriceButton(price.gameObject, "CoinPriceButton");
			price.hardCurrencyButton = PriceButton(price.gameObject, "CashPriceButton");
			price.iapButton = PriceButton(price.gameObject, "InAppPriceButton");
			return price;
		}

		/// <summary>
		/// A slot's group in the grid: its header, its palette button and the rows of its pieces.
		/// </summary>
		private static GameObject BuildAvatarPieceGridGroup()
		{
			GameObject go = new GameObject("AvatarPieceGridGroup", typeof(RectTransform));
			AvatarPieceGridGroup group = go.AddComponent<AvatarPieceGridGroup>();
			group.headerText = Child<TextMeshProUGUI>(go, "Header");
			group.paletteButton = Child<DragonFireButton>(go, "PaletteButton");
			group.paletteButton.referenceTemplate = Resources.Load<GameObject>("UI/ButtonTemplate").GetComponent<DragonFireButtonTemplate>();
			// The listener is hooked up by method name. The compiler does not check the string, so
			// renaming ClickPaletteButton is not caught at compile time.
			group.paletteButton.onClick.AddPersistentListener(group, "ClickPaletteButton");
			group.gridRoot = (RectTransform)Child<VerticalLayoutGroup>(go, "Rows").transform;
			return go;
		}

		private static GameObject BuildAvatarPieceRow()
		{
			GameObject go = new GameObject("AvatarPieceRow", typeof(RectTransform));
			go.AddComponent<HorizontalLayoutGroup>();
			go.AddComponent<LayoutElement>();
			return go;
		}

		/// <summary>
		/// A piece of the grid: its icon, the edit mark shown while it is colored, its lock with
		/// the tooltip saying why, and its price.
		/// </summary>
		private static GameObject BuildAvatarPiece()
		{
			GameObject go = new GameObject("AvatarPiece", typeof(RectTransform));
			go.AddComponent<Image>();
			Button button = go.AddComponent<Button>();
			AvatarPiece piece = go.AddComponent<AvatarPiece>();
			// Hooked up by name, like the other persistent listeners. ClickPiece must keep this
			// name.
			button.onClick.AddPersistentListener(piece, "ClickPiece");
			piece.pieceIcon = Child<Image>(go, "PieceIcon");
			piece.editIcon = Child<Image>(go, "EditIcon");
			piece.lockedRoot = Place(go, "Locked");
			piece.lockedTooltip = Place(piece.lockedRoot.gameObject, "LockedTooltip");
			piece.lockedText = Child<TextMeshProUGUI>(piece.lockedTooltip.gameObject, "LockedText");
			piece.priceButton = Price(go);
			// BuyPiece must keep this name, for the same reason.
			piece.priceButton.OnButtonClicked.AddPersistentListener(piece, "BuyPiece");
			piece.wiggleController = go.AddComponent<WiggleAnimationController>();
			piece.wiggleController.animator = go.AddComponent<Animator>();
			return go;
		}

		/// <summary>
		/// A skin color of the palette: its swatch and its selection mark.
		/// </summary>
		private static GameObject BuildSkinColorPaletteItem()
		{
			GameObject go = new GameObject("SkinColorPaletteItem", typeof(RectTransform));
			SkinColorPaletteItem item = go.AddComponent<SkinColorPaletteItem>();
			item.colorImage = go.AddComponent<Image>();
			// OnClick must keep this name, since the listener is bound by string.
			go.AddComponent<Button>().onClick.AddPersistentListener(item, "OnClick");
			item.selected = Child<Image>(go, "Selected");
			return go;
		}

		/// <summary>
		/// A color of a piece's palette: its swatch, glow, frame and lock.
		/// </summary>
		private static GameObject BuildColorPaletteColor()
		{
			GameObject go = new GameObject("ColorPalette", typeof(RectTransform));
			OutfitPaletteColor color = go.AddComponent<OutfitPaletteColor>();
			color.colorImage = go.AddComponent<Image>();
			// OnPress must keep this name, since the listener is bound by string.
			go.AddComponent<Button>().onClick.AddPersistentListener(color, "OnPress");
			color.glowImage = Child<Image>(go, "Glow");
			color.frame = Child<Image>(go, "Frame");
			color.lockIcon = Child<Image>(go, "Lock").gameObject;
			return go;
		}

		private static Object BuildSkinColors()
		{
			PaletteDataAsset colors = ScriptableObject.CreateInstance<PaletteDataAsset>();
			// Three skin tones, lightest first, and every channel falls from one tone to the next.
			// In 0–255 steps the first tone is about (255, 223, 191).
			colors.colors = new[] { new Color(1f, 0.875f, 0.75f), new Color(0.75f, 0.5f, 0.25f), new Color(0.5f, 0.25f, 0.125f) };
			return colors;
		}

		/// <summary>
		/// A piece's or gear's look on the hero, without art.
		/// </summary>
		private static Object GearAsset(GearType type)
		{
			GearDataAsset gear = ScriptableObject.CreateInstance<GearDataAsset>();
			gear.gearType = type;
			// The slot array is empty, never null, so readers find no slots rather than a missing
			// list.
			gear.gearSlots = new GearDataAsset.GearSlotItem[0];
			return gear;
		}

		/// <summary>
		/// The credits are read when the popup first runs.
		/// </summary>
		public class CreditsInitOnStart : MonoBehaviour
		{
			public CreditsPopup credits;

			private void Start()
			{
				// Init runs once, from Start, which comes after the component's Awake.
				credits.Init();
			}
		}
	}
}
