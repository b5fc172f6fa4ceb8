using System.Collections.Generic;
using PrivoTro.DragonFire;
using PrivoTro.DragonFire.SinglePlayerEpisodes;
using PrivoTro.TelnoRio;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		/// <summary>
		/// The loader that MenuManager hands the next scene to, with its progress screen.
		/// </summary>
		private static void BuildLoadAssetsScene()
		{
			// The loader and its progress screen are separate scene roots. The field set below is
			// the only link between them.
			GameObject loader = new GameObject("AssetBundleLoader");
			loader.AddComponent<AssetBundleLoader>();

			GameObject canvas = Canvas("LoadAssetsCanvas");
			AssetLoadingProgress progress = canvas.AddComponent<AssetLoadingProgress>();
			progress.loader = loader.GetComponent<AssetBundleLoader>();
			// worldPositionStays is false, so the transition keeps its own local layout under the
			// canvas instead of its world placement.
			progress.transition = Object.Instantiate(Resources.Load<GameObject>("UI/MenuTransition"), canvas.transform, false).GetComponent<MenuTransition>();
			progress.triviaText = Child<DragonFireText>(canvas, "TriviaText");
			progress.progressText = Child<DragonFireText>(canvas, "ProgressText");
			progress.progressSlider = Child<Image>(canvas, "ProgressSlider");
			progress.diagnosticsText = Child<Text>(canvas, "DiagnosticsText");
		}

		/// <summary>
		/// The village: the map menu state with its top bar and buttons, the camera, the hero, the
		/// feature buildings and the first episode's route of levels.
		/// </summary>
		private static void BuildMapScene()
		{
			EventSystemObject();
			GameObject cameraObject = new GameObject("MapCamera");
			MapCameraController cameraController = cameraObject.AddComponent<MapCameraController>();
			cameraController.cam = cameraObject.AddComponent<Camera>();

			GameObject mapObject = new GameObject("MapManager");
			MapManager map = mapObject.AddComponent<MapManager>();
			map.cameraController = cameraController;
			map.inBetweenNodes = new GameObject("InBetweenNodes");
			map.inBetweenNodes.transform.SetParent(mapObject.transform, false);

			GameObject route = new GameObject("Episodes");
			route.transform.SetParent(mapObject.transform, false);
			EpisodeHandler episodes = route.AddComponent<EpisodeHandler>();
			episodes.map = map;
			map.episodeHandler = episodes;
			GameObject episode = new GameObject("Episode1");
			episode.transform.SetParent(route.transform, false);
			List<CameraViewPoint> levelViews = new List<CameraViewPoint>();
			RevealLevelNode previous = null;
			// Twelve levels in play order. Each level after the first gets a
			// RequireLevelCompletedNode on the level before it. That node sits in the episode
			// between the two, so the children run Level 1, Require 1, Level 2, Require 2, and so
			// on.
			foreach (string levelId in new[] { "Level_Episode1_Gen_1", "Level_Episode1_Gen_2", "Level_Episode1_Mys_3", "Level_Episode1_Sci_4", "Level_Episode1_Adv_5", "Level_Episode1_Fan_6", "Level_Episode1_Gen_7", "Level_Episode1_Mys_8", "Level_Episode1_Sci_9", "Level_Episode1_Adv_10", "Level_Episode1_Fan_11", "Level_Episode1_Gen_12" })
			{
				// The first level has no predecessor, so it gets no requirement.
				if (previous != null)
				{
					// The node is named after the level it waits on, such as
					// RequireLevel_Episode1_Gen_1 before the second level.
					GameObject require = new GameObject("Require" + previous.levelId);
					require.transform.SetParent(episode.transform, false);
					require.AddComponent<RequireLevelCompletedNode>().level = previous;
				}
				// The index is the count before this level is added. The fifth level gets index 4,
				// sits at x = 40 and gets view point 5.
				previous = BuildLevelNode(episode, levelId, levelViews.Count);
				// Count is read before Add runs, so view point numbers start at 1 and match the
				// level's place in the list.
				levelViews.Add(ViewPoint<CameraViewPoint>(previous.gameObject, levelViews.Count + 1));
			}
			cameraController.levelNodeViewPoints = levelViews.ToArray();
			// One episode with one episode view, numbered 1.
			cameraController.episodeViews = new CameraViewPoint[] { ViewPoint<EpisodeViewPoint>(episode, 1) };

			GameObject hero = new GameObject("MapHero");
			hero.transform.SetParent(mapObject.transform, false);
			map.hero = hero.AddComponent<MapHero>();
			BuildHeroAnimation(hero);

			GameObject canvas = Canvas("MapCanvas");
			MapState state = canvas.AddComponent<MapState>();
			state.id = "MapState";
			MapButtonHandler buttons = canvas.AddComponent<MapButtonHandler>();
			map.buttonHandler = buttons;
			TopMenu top = BuildTopMenu(canvas);
			canvas.AddComponent<TopMenuConfig>().topMenu = top;
			BuildDebugButtons(canvas, buttons);
			buttons.btnOfferPopup = Child<OfferButton>(canvas, "OfferButton");
			buttons.btnOfferPopup.offerTimeText = Child<DragonFireText>(buttons.btnOfferPopup.gameObject, "OfferTimeText");
			buttons.btnOfferPopup.gameObject.AddComponent<Button>().onClick.AddListener(buttons.btnOfferPopup.DisplayOfferPopup);
			GameObject continueButton = GameButton(canvas, "ContinueButton", buttons.OnContinueButtonClick).gameObject;
			GameObject backButton = GameButton(canvas, "EpisodeBackButton", buttons.OnGoBackFromEpisodeViewClick).gameObject;
			GameObject buildingTooltips = BuildVillage(canvas);
			GameObject asyncPvpButton = GameButton(canvas, "AsyncPVPButton", buttons.AsyncPVP).gameObject;
			GameObject freePackButton = BuildFreePackButton(canvas);
			// Each view lists the elements it keeps visible. The top menu is the one element
			// common to all three lists.
			buttons.visibleElementsMenuView = new[] { top.gameObject, buttons.btnOfferPopup.gameObject, continueButton, buildingTooltips, asyncPvpButton, freePackButton };
			buttons.visibleElementsEpisodeView = new[] { top.gameObject, backButton };
			buttons.visibleElementsLevelNodeView = new[] { top.gameObject };
			// TopMenu.State values combine as flags. The menu view shows Phone but no Back. The
			// episode and level node views share one set: Back, level and soft currency.
			buttons.visibleTopMenuMenuView = TopMenu.State.Level | TopMenu.State.SoftCurrency | TopMenu.State.HardCurrency | TopMenu.State.Phone;
			buttons.visibleTopMenuEpisodeView = TopMenu.State.Back | TopMenu.State.Level | TopMenu.State.SoftCurrency;
			buttons.visibleTopMenuLevelNodeView = TopMenu.State.Back | TopMenu.State.Level | TopMenu.State.SoftCurrency;
			// The notification manager is a scene root of its own, outside the map and the canvas.
			new GameObject("LocalNotificationManager").AddComponent<LocalNotificationManager>();
		}

		/// <summary>
		/// A numbered camera view point of type T, made as a child of parent and named ViewPoint
		/// plus its number.
		/// </summary>
		private static T ViewPoint<T>(GameObject parent, int number) where T : CameraViewPoint
		{
			GameObject go = new GameObject("ViewPoint" + number);
			go.transform.SetParent(parent.transform, false);
			T point = go.AddComponent<T>();
			point.number = number;
			return point;
		}

		private static RevealLevelNode BuildLevelNode(GameObject episode, string levelId, int index)
		{
			GameObject node = new GameObject(levelId);
			node.transform.SetParent(episode.transform, false);
			// Levels sit 10 units apart along x, from 0 for the first to 110 for the twelfth.
			node.transform.localPosition = new Vector3(10f * index, 0f, 0f);
			RevealLevelNode reveal = node.AddComponent<RevealLevelNode>();
			reveal.levelId = levelId;
			GameObject slotObject = new GameObject("LevelSlot");
			slotObject.transform.SetParent(node.transform, false);
			LevelSlot slot = slotObject.AddComponent<LevelSlot>();
			// Made at the root, then moved under the slot with worldPositionStays false, so it
			// lands at the slot's local origin.
			slot.levelNumber = new GameObject("LevelNumber").AddComponent<TextMeshPro>();
			slot.levelNumber.transform.SetParent(slotObject.transform, false);
			slot.animController = slotObject.AddComponent<Animator>();
			slot.mesh = slotObject.AddComponent<MeshRenderer>();
			new GameObject("LevelButton").AddComponent<ClickableNode>().transform.SetParent(slotObject.transform, false);
			return reveal;
		}

		private static void BuildHeroAnimation(GameObject hero)
		{
			CharacterAnimationHandler handler = hero.AddComponent<CharacterAnimationHandler>();
			GameObject skeleton = new GameObject("Skeleton");
			skeleton.transform.SetParent(hero.transform, false);
			handler.skeletonAnimation = skeleton.AddComponent<SkeletonAnimation>();
			// Each call makes a fresh data asset. A caller can therefore replace this hero's
			// animation list without touching another hero's.
			handler.skeletonAnimation.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			List<AnimationForm> animations = new List<AnimationForm>();
			// Eight names, each move joined with each direction: Idle_Up, Idle_Down, Idle_Side,
			// Idle_Side_Left, then the same four for Walk.
			foreach (string move in new[] { "Idle", "Walk" })
			{
				foreach (string direction in new[] { "_Up", "_Down", "_Side", "_Side_Left" })
				{
					animations.Add(new AnimationForm { name = move + direction });
				}
			}
			handler.skeletonAnimation.skeletonDataAsset.animations = animations.ToArray();
		}

		private static TopMenu BuildTopMenu(GameObject canvas)
		{
			TopMenu top = Child<TopMenu>(canvas, "TopMenu");
			// These casts throw InvalidCastException unless the objects carry a RectTransform.
			top.backButton = (RectTransform)Button(top.gameObject, "BackButton", top.Back).transform;
			top.phoneButton = (RectTransform)Button(top.gameObject, "PhoneButton", top.PhoneUI).transform;
			top.closeButton = (RectTransform)Button(top.gameObject, "CloseButton", top.Close).transform;
			top.levelbar = (RectTransform)Child(top.gameObject, "LevelBar").transform;
			top.experienceDisplay = top.levelbar.gameObject.AddComponent<PlayerExperienceDisplay>();
			top.experienceDisplay.targetDisplayText = Child<DragonFireText>(top.levelbar.gameObject, "LevelText");
			top.experienceDisplay.experienceText = Child<DragonFireText>(top.levelbar.gameObject, "ExperienceText");
			top.experienceDisplay.targetFill = Child<Image>(top.levelbar.gameObject, "ExperienceFill");
			top.SoftCurrency = Currency(top.gameObject, "SoftCurrency", ItemId.SoftCurrency, top.GetMoreCoins);
			top.HardCurrency = Currency(top.gameObject, "HardCurrency", ItemId.HardCurrency, top.GetMoreCash);
			top.PvpCurrency = Currency(top.gameObject, "PvpCurrency", ItemId.PVPCurrency, () => { });
			return top;
		}

		/// <summary>
		/// A tappable amount of one inventory item. The button takes onClick, and a display on the
		/// same object writes the item's amount into its Amount child.
		/// </summary>
		private static RectTransform Currency(GameObject parent, string name, ItemId item, UnityEngine.Events.UnityAction onClick)
		{
			Button button = Button(parent, name, onClick);
			InventoryAmountDisplay display = button.gameObject.AddComponent<InventoryAmountDisplay>();
			display.inventoryItemToDisplay = item;
			display.targetDisplayText = Child<DragonFireText>(button.gameObject, "Amount");
			return (RectTransform)button.transform;
		}
	}
}
