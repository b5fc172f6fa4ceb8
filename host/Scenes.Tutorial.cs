using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterTutorial()
		{
			EngineHost.RegisterAsset("CutSceneManager", BuildCutSceneManager);
			EngineHost.RegisterAsset("Mayor", BuildMayor);
		}

		/// <summary>
		/// The first run's steps, in order: the news held back, on the map (once the transition
		/// into it is over) the mayor's welcome message with its voicemail and the intro cut scene,
		/// the hero chosen in the avatar maker, then back on the map the three feature buildings
		/// opened, the tutorial completed and the news let out again. A step with a tutorial event
		/// is a checkpoint that a restart resumes after; the news held back and the waits for the
		/// map run again on every start.
		/// </summary>
		private static void BuildTutorialSteps(GameObject root)
		{
			Step<TAIngameNewsControl, TutorialIngameNewsControlDef>(root, "DisableNews", new TutorialIngameNewsControlDef { enableNews = TutorialIngameNewsControlDef.News.Disable, tutorialStepID = TutorialStatus.Event.Always });
			Step<TAWaitForMessage, TutorialWaitForMessage>(root, "WaitForTheTransition", new TutorialWaitForMessage { messageName = "TransitionFromMenu", tutorialStepID = TutorialStatus.Event.Always });
			Step<TAWaitForMenuState, TutorialWaitForMenuStateDef>(root, "WaitForTheMap", new TutorialWaitForMenuStateDef { menuStateId = "MapState", tutorialStepID = TutorialStatus.Event.Always });
			Step<TAIngameMessage, TutorialIngameMessageDef>(root, "WelcomeMessage", new TutorialIngameMessageDef { threadId = 1, messageId = 1, waitForEndOfThread = true, tutorialStepID = TutorialStatus.Event.Map1 });
			Step<TACutScene, TutorialDialogDef>(root, "IntroCutScene", new TutorialDialogDef { cutSceneName = "cutscene_1", tutorialStepID = TutorialStatus.Event.TutorialMovie });
			Step<TASceneAvatarIntro, TutorialSceneAvatarIntroDef>(root, "AvatarIntro", new TutorialSceneAvatarIntroDef());
			Step<TAWaitForMessage, TutorialWaitForMessage>(root, "AvatarChosen", new TutorialWaitForMessage { messageName = "PlayTutorial", tutorialStepID = TutorialStatus.Event.OutfitView });
			Step<TASceneTransition, TutorialSceneTransitionDef>(root, "BackToTheMap", new TutorialSceneTransitionDef { levelId = "MapScene" });
			Step<TAWaitForMenuState, TutorialWaitForMenuStateDef>(root, "WaitForTheVillage", new TutorialWaitForMenuStateDef { menuStateId = "MapState", tutorialStepID = TutorialStatus.Event.Always });
			Step<TASetBuildingLock, TutorialSetBuildingLockDef>(root, "OpenDeckBuilder", new TutorialSetBuildingLockDef { buildingNameKey = "DeckBuilder", locked = false, tutorialStepID = TutorialStatus.Event.DeckBuilder });
			Step<TASetBuildingLock, TutorialSetBuildingLockDef>(root, "OpenDailyShop", new TutorialSetBuildingLockDef { buildingNameKey = "DailyShop", locked = false, tutorialStepID = TutorialStatus.Event.DailyShop });
			Step<TASetBuildingLock, TutorialSetBuildingLockDef>(root, "OpenBoardGameStore", new TutorialSetBuildingLockDef { buildingNameKey = "BoardGameStore", locked = false, tutorialStepID = TutorialStatus.Event.BoardGameStoreStep1 });
			Step<TASetTutorialComplete, TutorialSetTutorialCompleteDef>(root, "TutorialComplete", new TutorialSetTutorialCompleteDef { @event = TutorialStatus.Event.FullyCompleted });
			Step<TAIngameNewsControl, TutorialIngameNewsControlDef>(root, "EnableNews", new TutorialIngameNewsControlDef { enableNews = TutorialIngameNewsControlDef.News.Enable, showNews = true });
		}

		private static void Step<T, TDef>(GameObject root, string name, TDef def) where T : TABehaviour<TDef> where TDef : TutorialDef
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(root.transform, false);
			go.AddComponent<T>().actionDef = def;
		}

		/// <summary>
		/// The cut scene overlay: a tap on it shows the rest of the text, then the next dialog.
		/// Two speakers talk to each other from the bottom right and the top left, or one speaks to
		/// the player; each panel holds the speaker's skeleton, a bubble with the text and its Next
		/// button.
		/// </summary>
		private static GameObject BuildCutSceneManager()
		{
			GameObject go = Canvas("CutSceneManager");
			CSManager manager = go.AddComponent<CSManager>();
			manager.activeCamera = Child(go, "CutSceneCamera").AddComponent<Camera>();
			manager.CutSceneOverlay = Child<Image>(go, "CutSceneOverlay");
			manager.CutSceneOverlay.gameObject.AddComponent<Button>().onClick.AddPersistentListener(manager, "UpdateCutsceneState");
			manager.CutSceneOverlay.gameObject.SetActive(false);
			manager.DialogOnePrefabCharToChar = CutSceneDialog(go, "DialogOneCharToChar", out manager.DialogOneTextCharToChar, out manager.DialogOneAnimCharToChar, out manager.DialogOneButtonCharToChar);
			manager.DialogTwoPrefabCharToChar = CutSceneDialog(go, "DialogTwoCharToChar", out manager.DialogTwoTextCharToChar, out manager.DialogTwoAnimCharToChar, out manager.DialogTwoButtonCharToChar);
			manager.DialogPrefabCharToCharToPlayer = CutSceneDialog(go, "DialogCharToPlayer", out manager.DialogTextCharToPlayer, out manager.DialogAnimCharToPlayer, out manager.DialogButtonCharToPlayer);
			return go;
		}

		private static GameObject CutSceneDialog(GameObject parent, string name, out DragonFireText text, out CSSkeletonAnimation animation, out Button next)
		{
			GameObject dialog = Child(parent, name);
			animation = Child<CSSkeletonAnimation>(dialog, "Speaker");
			GameObject bubble = Child(dialog, "Bubble");
			text = Child<DragonFireText>(bubble, "DialogText");
			((RectTransform)text.transform).sizeDelta = new Vector2(800f, 300f);
			next = Child(bubble, "Next").AddComponent<Image>().gameObject.AddComponent<Button>();
			next.gameObject.SetActive(false);
			dialog.SetActive(false);
			return dialog;
		}

		/// <summary>
		/// The mayor as the cut scenes show him: his skeleton and its animations.
		/// </summary>
		private static GameObject BuildMayor()
		{
			GameObject go = new GameObject("Mayor");
			BuildHeroAnimation(go);
			return go;
		}
	}
}
