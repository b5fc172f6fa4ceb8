using PrivoTro.DragonFire;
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
		}

		/// <summary>
		/// The phone over a menu: its frame and top bar, the home and back buttons, and its main
		/// view with the apps this build opens (settings, the avatar maker).
		/// </summary>
		private static void BuildPhoneUIScene()
		{
			PhoneUIMenuState phone = Popup<PhoneUIMenuState>("PhoneUIScene");
			phone.gameObject.AddComponent<Animator>();
			phone.gameObject.AddComponent<PhoneOutWhenHidden>().phone = phone;
			phone.phoneLayout = Child(phone.gameObject, "PhoneLayout");
			phone.topBar = Child<Canvas>(phone.phoneLayout, "TopBar");
			phone.topBarText = Child<DragonFireText>(phone.topBar.gameObject, "TopBarText");
			Button(phone.topBar.gameObject, "PhoneBackButton", phone.Back);
			Button(phone.phoneLayout, "PhoneHomeButton", phone.OnHomePressed);
			phone.content = (RectTransform)Child(phone.phoneLayout, "Content").transform;
			PhoneUIMainView main = Child<PhoneUIMainView>(phone.content.gameObject, "MainView");
			PhoneApp<PhoneUIAppOpenScene>(main.gameObject, "SettingsApp", PhoneUIMenuState.View.Settings).sceneName = "SettingsScene";
			PhoneApp<PhoneUIAppAvatarMaker>(main.gameObject, "AvatarMakerApp", PhoneUIMenuState.View.Avatar);
		}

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
		/// The end of the phone's hide animation, whose event hands the phone back to the menu.
		/// </summary>
		public class PhoneOutWhenHidden : MonoBehaviour
		{
			public PhoneUIMenuState phone;
			private bool shown;

			private void Update()
			{
				bool show = GetComponent<Animator>().GetBool("Show");
				if (shown && !show)
				{
					phone.OnPhoneOut();
				}
				shown = show;
			}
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
			settings.MusicOnButton = Button(go, "MusicOnButton", () => settings.SoundSlider.value = 0f).gameObject;
			settings.MusicOffButton = Button(go, "MusicOffButton", () => settings.SoundSlider.value = 1f).gameObject;
			settings.SoundFXOnButton = Button(go, "SoundFXOnButton", () => settings.FXSlider.value = 0f).gameObject;
			settings.SoundFXOffButton = Button(go, "SoundFXOffButton", () => settings.FXSlider.value = 1f).gameObject;

			settings.MiddlePanelBackgroundRT = (RectTransform)Child(go, "MiddlePanel").transform;
			settings.NotificationGroupRT = (RectTransform)Child(settings.MiddlePanelBackgroundRT.gameObject, "Notifications").transform;
			settings.NotificationTitleRT = (RectTransform)Child<DragonFireText>(settings.NotificationGroupRT.gameObject, "NotificationTitle").transform;
			settings.NotificationPanel = Child<VerticalLayoutGroup>(settings.NotificationGroupRT.gameObject, "NotificationPanel").transform;
			settings.NotificationItem = Resources.Load<GameObject>("UI/NotificationItem");

			settings.languageDropdown = Child<Dropdown>(go, "LanguageDropdown");
			settings.languageDropdown.onValueChanged.AddListener(settings.OnLanguageChanged);
			settings.SelectedLanguageLabel = Child<DragonFireText>(settings.languageDropdown.gameObject, "SelectedLanguage");
			InputField promo = Child<InputField>(go, "PromoCodeInput");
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
	}
}
