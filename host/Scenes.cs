using System.Collections.Generic;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DragonFireHost
{
	/// <summary>
	/// The scene and prefab builders: each creates the objects its scene or prefab holds, with
	/// the fields its inspector sets, in the plainest form. Art is a blank placeholder.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Every scene and asset is registered by the exact name it is later loaded by; a builder
		/// runs only when its name is asked for.
		/// </summary>
		public static void Register()
		{
			EngineHost.RegisterScene("SplashScene", BuildSplashScene);
			EngineHost.RegisterScene("LoadingScene", BuildLoadingScene);
			EngineHost.RegisterScene("LegalPopup", BuildLegalPopup);
			EngineHost.RegisterScene("ErrorScenePopup", BuildErrorScenePopup);
			EngineHost.RegisterScene("LoadAssetsScene", BuildLoadAssetsScene);
			EngineHost.RegisterScene("MapScene", BuildMapScene);
			EngineHost.RegisterAsset("UI/ButtonTemplate", BuildButtonTemplate);
			EngineHost.RegisterAsset("UI/MenuTransition", BuildMenuTransition);
			RegisterBattle();
			RegisterBattleEffects();
			RegisterPvp();
			RegisterScroll();
			RegisterPause();
			RegisterLoot();
			RegisterSimulation();
			RegisterBoardGame();
			RegisterStore();
			RegisterPhone();
			RegisterPhoneApps();
			RegisterTechTree();
			RegisterTeams();
			RegisterDeck();
			RegisterAsyncPvp();
			RegisterShopAndDeckPopups();
			RegisterOutfit();
			RegisterSeason();
			RegisterSession();
			RegisterMessages();
			RegisterTutorial();
			RegisterCheat();
			RegisterMapPopups();
			RegisterBoss();
			RegisterSound();
			// These paths only need to resolve to some object when loaded, so each gets an empty
			// GameObject.
			foreach (string sdk in new[] { "Android/HockeyAppAndroid/HockeyAppUnityAndroid", "Android/HockeyAppAndroid/FeedBackAndroid", "Android/GeoFencingCallbackAndroid/GeoFencingCallbackAndroid" })
			{
				EngineHost.RegisterAsset(sdk, () => new GameObject());
			}
		}

		/// <summary>
		/// Every canvas gets a CanvasScaler and a GraphicRaycaster; without the raycaster no UI
		/// element under it can receive a click.
		/// </summary>
		private static GameObject Canvas(string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.AddComponent<Canvas>();
			go.AddComponent<CanvasScaler>();
			go.AddComponent<GraphicRaycaster>();
			((RectTransform)go.transform).sizeDelta = new Vector2(1080f, 1920f);
			return go;
		}

		private static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			// False keeps the child's local position and size instead of preserving its world
			// placement under the new parent.
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		private static T Child<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		private static Image Picture(GameObject parent, string name)
		{
			Image image = Child<Image>(parent, name);
			// The sprite is looked up in Resources by the object's name. When none exists the
			// sprite stays null, and ScreenPrinter then does not list the image.
			image.sprite = Resources.Load<Sprite>(name);
			return image;
		}

		private static Button Button(GameObject parent, string name, UnityAction onClick)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<Image>();
			Button button = go.AddComponent<Button>();
			button.onClick.AddListener(onClick);
			return button;
		}

		private static DragonFireButton GameButton(GameObject parent, string name, UnityAction onClick)
		{
			DragonFireButton button = Child<DragonFireButton>(parent, name);
			// The template is loaded on every call. If the load returns null, this line throws.
			button.referenceTemplate = Resources.Load<GameObject>("UI/ButtonTemplate").GetComponent<DragonFireButtonTemplate>();
			button.onClick.AddListener(onClick);
			return button;
		}

		private static GameObject BuildButtonTemplate()
		{
			GameObject go = new GameObject("ButtonTemplate", typeof(RectTransform));
			DragonFireButtonTemplate template = go.AddComponent<DragonFireButtonTemplate>();
			template.image = go.AddComponent<Image>();
			template.button = go.AddComponent<Button>();
			template.text = Child<DragonFireText>(go, "Label");
			template.text2 = Child<DragonFireText>(go, "Label2");
			return go;
		}

		/// <summary>
		/// UI input needs an EventSystem in the scene; without one, buttons never see a press.
		/// </summary>
		private static void EventSystemObject()
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
		}

		private static void BuildSplashScene()
		{
			GameObject canvas = Canvas("SplashCanvas");
			SplashSceneManager splash = canvas.AddComponent<SplashSceneManager>();
			splash.logos = new[]
			{
				new SplashSceneManager.LogoTransition { obj = Picture(canvas, "PublisherLogo").gameObject, fadeTime = 0.5, totalTime = 2.0 },
				new SplashSceneManager.LogoTransition { obj = Picture(canvas, "StudioLogo").gameObject, fadeTime = 0.5, totalTime = 2.0 },
			};
			// All logos start inactive, including any added to the array above.
			foreach (SplashSceneManager.LogoTransition logo in splash.logos)
			{
				logo.obj.SetActive(false);
			}
		}
	}
}
