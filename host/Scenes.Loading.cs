using System.Collections.Generic;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static GameObject BuildMenuTransition()
		{
			GameObject go = new GameObject("MenuTransition", typeof(RectTransform));
			MenuTransition transition = go.AddComponent<MenuTransition>();
			transition.canvasGroup = go.AddComponent<CanvasGroup>();
			transition.backgroundImage = Child<Image>(go, "Background");
			transition.infoText = Child<DragonFireText>(Child(go, "InfoPanel"), "InfoText");
			transition.loading = Child(go, "Loading");
			// The fader drives the same canvas group the transition holds, so fading the one fades
			// the other.
			go.AddComponent<MenuFader>().faderCanvasGroup = transition.canvasGroup;
			return go;
		}

		private static void BuildMenuManager()
		{
			GameObject go = new GameObject("MenuManager");
			MenuManager menu = go.AddComponent<MenuManager>();
			menu.menuTransitionPrefab = Resources.Load<GameObject>("UI/MenuTransition");
			GameObject transitionCanvas = Canvas("TransitionCanvas");
			transitionCanvas.transform.SetParent(go.transform, false);
			menu.transitionCanvas = transitionCanvas.GetComponent<Canvas>();
			GameObject menuCamera = new GameObject("MenuCamera");
			menuCamera.transform.SetParent(go.transform, false);
			menu.menuCamera = menuCamera.AddComponent<Camera>();
			// The menu camera is created inactive, and the cameras list starts empty.
			menuCamera.SetActive(false);
			menu.cameras = new List<Camera>();
			GameObject blurCanvas = Canvas("BlurCanvas");
			blurCanvas.transform.SetParent(go.transform, false);
			// The blur controller is given the canvas it sits on.
			menu.bluredBackgroundController = blurCanvas.AddComponent<BlurBackgroundController>();
			menu.bluredBackgroundController.canvas = blurCanvas.GetComponent<Canvas>();
			menu.bluredBackgroundController.image = Child<RawImage>(blurCanvas, "BlurImage");
			GameObject loader = new GameObject("PopupLoader");
			loader.transform.SetParent(go.transform, false);
			menu.assetBundleLoader = loader.AddComponent<AssetBundleLoader>();
			GameObject debugView = new GameObject("DebugViewManager");
			debugView.transform.SetParent(go.transform, false);
			debugView.AddComponent<DebugViewManager>();
		}

		private static void BuildLoadingScene()
		{
			BuildOverlayManagers();
			BuildMenuManager();
			EventSystemObject();

			GameObject canvas = Canvas("LoadingCanvas");
			LoadingSceneState state = canvas.AddComponent<LoadingSceneState>();
			state.id = "LoadingScene";
			GameObject stateCamera = new GameObject("AnimationCamera");
			stateCamera.transform.SetParent(canvas.transform, false);
			state.animationCamera = stateCamera.AddComponent<Camera>();

			GameObject logo = Picture(canvas, "AnimatedLogo").gameObject;
			logo.AddComponent<AnimatedLogo>();
			RuntimeAnimatorController logoClip = new RuntimeAnimatorController();
			// The LogoAnimationEnd event is at 2 s, the very end of the 2 s clip.
			logoClip.AddState("LogoAnimation", 2f);
			logoClip.AddEvent("LogoAnimation", 2f, "LogoAnimationEnd");
			logo.AddComponent<Animator>().runtimeAnimatorController = logoClip;

			GameObject progress = Child(canvas, "LoadingProgress");
			Disclaimer disclaimer = canvas.AddComponent<Disclaimer>();
			// The disclaimer runs 4.0 in total, with a fade time of 0.5 and tap-to-continue at
			// 1.0.
			disclaimer.fadeTime = 0.5;
			disclaimer.totalTime = 4.0;
			disclaimer.tapToContinueTime = 1.0;
			disclaimer.animatedLogo = logo;
			disclaimer.loadingProgress = progress;
			// The tap area is a button whose Image starts disabled. A disabled Image takes no
			// raycasts, so the tap does nothing until the image is enabled again.
			disclaimer.backgroundImage = Button(canvas, "TapToContinue", disclaimer.Dismiss).GetComponent<Image>();
			disclaimer.backgroundImage.enabled = false;
			disclaimer.disclamerText = Localized(canvas, "DisclaimerText", "DF_DISCLAIMER");
			disclaimer.tapToContinueText = Localized(canvas, "TapToContinueText", "DF_TAP_TO_CONTINUE");
			disclaimer.cursorAnimation = Child<Image>(canvas, "Cursor");

			AssetListener listener = Child<AssetListener>(canvas, "AssetListener");
			listener.progressIndicatorText = Child<DragonFireText>(progress, "ProgressIndicatorText");
			listener.loadingIndicatorText = Child<DragonFireText>(progress, "LoadingIndicatorText");
			listener.progressSlider = Child<Slider>(progress, "ProgressSlider");
			listener.firstPartyLogin = BuildFirstPartyLogin(canvas);

			BuildLoadingSceneUI(canvas);

			GameObject steps = new GameObject("StartUpManager");
			StartUpManager manager = steps.AddComponent<StartUpManager>();
			// The manager keeps the steps in this array order, and all of them sit on one object.
			manager.startUpSteps = new StartUpHelper[]
			{
				steps.AddComponent<StartUpAppSideLoaded>(),
				steps.AddComponent<StartUpSupportedDevice>(),
				steps.AddComponent<StartUpDeviceExperience>(),
				steps.AddComponent<StartUpStorageCheck>(),
				steps.AddComponent<StartUpMaintenance>(),
				steps.AddComponent<StartUpBundleVersion>(),
				steps.AddComponent<StartUpLoadManifest>(),
				steps.AddComponent<StartUpDownload>(),
				steps.AddComponent<StartUpConfigs>(),
				steps.AddComponent<StartUpOnlineLogin>(),
			};
			new GameObject("Online").AddComponent<Online>();
			new GameObject("SoundSettingsController").AddComponent<SoundSettingsController>();
			new GameObject("TutorialInputLock").AddComponent<TutorialInputLock>();
			new GameObject("PushNotificationManager").AddComponent<PushNotificationManager>();
			// The manifest loader's retry interval is set to 5.
			new GameObject("ManifestLoader").AddComponent<ManifestLoader>().retryInterval = 5f;
			new GameObject("BundleLabelLoader").AddComponent<BundleLabelLoader>();
			new GameObject("ConfigLoader").AddComponent<ConfigLoader>();
		}

		private static DragonFireText Localized(GameObject parent, string name, string key)
		{
			DragonFireText text = Child<DragonFireText>(parent, name);
			text.gameObject.AddComponent<LocalizeLanguages>().key.value = key;
			return text;
		}

		private static FirstPartyLoginUI BuildFirstPartyLogin(GameObject canvas)
		{
			FirstPartyLoginUI login = Child<FirstPartyLoginUI>(canvas, "FirstPartyLogin");
			GameObject notice = Child(login.gameObject, "FirstPartyGameNotification");
			login.firstPartyGameNotificationUI = (RectTransform)notice.transform;
			login.imageGameCenter = Child<Image>(notice, "GameCenterImage");
			login.imageGooglePlay = Child<Image>(notice, "GooglePlayImage");
			login.texts = new[]
			{
				new FirstPartyLoginUI.TextContainer { text = Child<DragonFireText>(notice, "LoginText"), keyForGCLogin = "DF_POPUP_LOGIN_GOOGLE_PLAY", keyForGCError = "DF_ONLINE_GOOGLE_PLAY_NOT_AVAILABLE" },
			};
			return login;
		}

		private static void BuildLoadingSceneUI(GameObject canvas)
		{
			LoadingSceneUI ui = Child<LoadingSceneUI>(canvas, "LoadingSceneUI");
			ui.loginDialog = Child(ui.gameObject, "NetworkConfigDialog");
			ui.perforceUserName = Child<InputField>(ui.loginDialog, "PerforceUserName");
			Button(ui.loginDialog, "UseNetworkAssets", ui.UseNetworkAssets);
			// The dialog is hidden only after its button is wired.
			ui.loginDialog.SetActive(false);
			ui.tutorialToggle = Child<Toggle>(ui.gameObject, "TutorialToggle");
			// The start button's click does nothing here. It starts hidden, and startTrigger names
			// the trigger for its animator.
			ui.startButton = Button(ui.gameObject, "StartButton", () => { });
			ui.startButton.gameObject.SetActive(false);
			ui.startAnimator = ui.startButton.gameObject.AddComponent<Animator>();
			ui.startTrigger = "Show";
			VallaraLoginHandler handler = Child<VallaraLoginHandler>(canvas, "VallaraLoginHandler");
			ui.onlineButton = Button(ui.gameObject, "OnlineButton", handler.OnOnlineButtonPressed);

			OnlinePopup popup = Child<OnlinePopup>(canvas, "OnlinePopup");
			handler.onlinePopup = popup;
			popup.serverList = Child<Dropdown>(popup.gameObject, "ServerList");
			popup.serverList.captionText = Child<Text>(popup.serverList.gameObject, "Label");
			popup.serverName = Child<Text>(popup.gameObject, "ServerName");
			popup.onlineGroup = Child(popup.gameObject, "OnlineGroup");
			popup.loginGroup = Child(popup.gameObject, "LoginGroup");
			popup.closeButton = Button(popup.gameObject, "CloseButton", popup.OnCloseButtonPressed).gameObject;
			popup.gameCenterButton = Button(popup.loginGroup, "GameCenterButton", popup.OnGameCenterLoginPressed).gameObject;
			popup.googlePlayGamesButton = Button(popup.loginGroup, "GooglePlayGamesButton", popup.OnGooglePlayGamesLoginPressed).gameObject;
			// Manage profile and email login call the same OnLoginButtonPressed.
			popup.manageProfileButton = Button(popup.onlineGroup, "ManageProfileButton", popup.OnLoginButtonPressed).gameObject;
			Button(popup.loginGroup, "MobileLoginButton", popup.OnMobileLoginPressed);
			Button(popup.loginGroup, "EmailLoginButton", popup.OnLoginButtonPressed);
			Button(popup.onlineGroup, "LogoutButton", popup.OnLogoutPressed);

			LoginInfoPopup info = Child<LoginInfoPopup>(canvas, "LoginInfoPopup");
			popup.loginPopup = info;
			info.loginHandler = handler;
			info.titleText = Child<Text>(info.gameObject, "Title");
			info.emailText = Child<InputField>(info.gameObject, "Email");
			info.passwordText = Child<InputField>(info.gameObject, "Password");
			Button(info.gameObject, "LoginButton", info.OnLoginPressed);
			Button(info.gameObject, "LoginCloseButton", info.OnClosePressed);
			// Both popups are hidden only after all their references and buttons are set.
			info.gameObject.SetActive(false);
			popup.gameObject.SetActive(false);
		}
	}
}
