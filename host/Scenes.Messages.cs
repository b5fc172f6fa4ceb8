using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterMessages()
		{
			EngineHost.RegisterAsset("UI/IngameMessageView", BuildIngameMessageView);
			EngineHost.RegisterAsset("UI/IncomingMessageView", BuildIncomingMessageView);
			EngineHost.RegisterAsset("UI/ModalIngameMessagePopup", BuildModalIngameMessagePopup);
			EngineHost.RegisterAsset("UI/TutorialHighlight", BuildTutorialHighlight);
			EngineHost.RegisterAsset("PhoneUIMessageAvatars", BuildPhoneUIMessageAvatars);
		}

		/// <summary>
		/// The overlays the loading scene holds and keeps for the whole run: the tutorial with its
		/// pointer and highlights, the queues of tooltips and of tutorial banners, the in-game
		/// message group and its modal popup. The game's managers hold the two queues.
		/// </summary>
		private static void BuildOverlayManagers()
		{
			GameManagers managers = new GameObject("GameManagers").AddComponent<GameManagers>();
			BuildTutorialManager();
			managers.tooltipManager = BuildTooltipManager("TooltipManager", BuildTooltipMessageView);
			managers.InGameMessageManager = BuildTooltipManager("TutorialMessageManager", BuildTutorialMessageView);
			BuildMessageGroupManager();
		}

		private static void BuildTutorialManager()
		{
			GameObject go = new GameObject("TutorialManager");
			go.SetActive(false);
			TutorialManager manager = go.AddComponent<TutorialManager>();
			GameObject root = new GameObject("RootFSM");
			root.transform.SetParent(go.transform, false);
			manager.rootFSM = root.AddComponent<TutorialFSM>();

			GameObject overlay = Canvas("TutorialOverlay");
			overlay.transform.SetParent(go.transform, false);
			TutorialPointerManager pointer = overlay.AddComponent<TutorialPointerManager>();
			pointer.pointer = (RectTransform)Picture(overlay, "TutorialPointer").transform;
			pointer.pointer.gameObject.SetActive(false);
			GameObject highlights = Child(overlay, "TutorialHighlights");
			TutorialOverlayHighlightManager highlight = highlights.AddComponent<TutorialOverlayHighlightManager>();
			highlight.highlightTemplate = Resources.Load<GameObject>("UI/TutorialHighlight").GetComponent<TutorialHighlight>();
			highlight.background = Button(highlights, "HighlightBackground", highlight.BackgroundClicked).gameObject;
			highlight.background.SetActive(false);
			go.SetActive(true);
		}

		/// <summary>
		/// A queue of tooltips shown one at a time: the view slides from above the screen to its
		/// place on the canvas, a child of the manager that the manager hides while another menu
		/// is on top.
		/// </summary>
		private static TooltipManager BuildTooltipManager(string name, System.Func<GameObject, TooltipManager.TooltipDataView> view)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			TooltipManager manager = go.AddComponent<TooltipManager>();
			GameObject canvas = Canvas(name + "Canvas");
			canvas.transform.SetParent(go.transform, false);
			manager.canvas = canvas.GetComponent<Canvas>();
			manager.displayTarget = Child(canvas, "DisplayTarget").transform;
			manager.hideTarget = Child(canvas, "HideTarget").transform;
			manager.hideTarget.localPosition = new Vector3(0f, 1200f, 0f);
			GameObject root = Child(canvas, "TooltipRoot");
			root.transform.localPosition = manager.hideTarget.localPosition;
			manager.tooltipRoot = root.transform;
			manager.dataView = view(root);
			go.SetActive(true);
			return manager;
		}

		private static TooltipManager.TooltipDataView BuildTooltipMessageView(GameObject root)
		{
			TooltipMessageView view = root.AddComponent<TooltipMessageView>();
			view.messageText = Child<DragonFireText>(root, "TooltipText");
			return view;
		}

		/// <summary>
		/// The tutorial's banner: its close button and the background that catches a tap beside
		/// it both tell the tutorial step that the banner was closed.
		/// </summary>
		private static TooltipManager.TooltipDataView BuildTutorialMessageView(GameObject root)
		{
			TutorialMessageView view = root.AddComponent<TutorialMessageView>();
			view.messageText = Child<DragonFireText>(root, "TutorialMessageText");
			MessageBridge bridge = root.AddComponent<MessageBridge>();
			view.closeButton = Button(root, "TutorialMessageCloseButton", () => bridge.Broadcast("OnTooltipClose")).gameObject;
			view.dismissBackground = Button(root, "TutorialMessageBackground", () => bridge.Broadcast("OnTooltipClose")).GetComponent<Image>();
			view.closeButton.SetActive(false);
			view.dismissBackground.gameObject.SetActive(false);
			return view;
		}

		/// <summary>
		/// The in-game messages slide in from above the screen one under another; the tutorial
		/// finds their queue through the reference "ingameMessage". Forced messages open the modal
		/// popup instead.
		/// </summary>
		private static void BuildMessageGroupManager()
		{
			GameObject go = new GameObject("MessageGroupManager");
			go.SetActive(false);
			MessageGroupManager group = go.AddComponent<MessageGroupManager>();
			GameObject canvas = Canvas("MessageGroupCanvas");
			canvas.transform.SetParent(go.transform, false);
			group.canvas = canvas.GetComponent<Canvas>();
			GameObject root = Child(canvas, "MessageRoot");
			root.AddComponent<TutorialReferenceStorage>().id = "ingameMessage";
			group.messageRoot = root.transform;
			group.displayTarget = Child(root, "DisplayTarget").transform;
			group.hideTarget = Child(root, "HideTarget").transform;
			group.hideTarget.localPosition = new Vector3(0f, 1200f, 0f);
			group.messageViewTemplate = Resources.Load<GameObject>("UI/IngameMessageView").GetComponent<IngameMessageView>();

			ModalIngameMessageManager modal = go.AddComponent<ModalIngameMessageManager>();
			GameObject modalCanvas = Canvas("ModalMessageCanvas");
			modalCanvas.transform.SetParent(go.transform, false);
			modal.parentCanvas = modalCanvas.GetComponent<Canvas>();
			modal.messagePopupPrefabTemplate = Resources.Load<GameObject>("UI/ModalIngameMessagePopup").GetComponent<ModalIngameMessagePopup>();
			go.SetActive(true);
		}

		/// <summary>
		/// One message: the sender's avatar and name, the text, the voicemail player and the mark
		/// of a message coming next. A tap on it or a swipe up dismisses it.
		/// </summary>
		private static GameObject BuildIngameMessageView()
		{
			GameObject go = new GameObject("IngameMessageView", typeof(RectTransform));
			((RectTransform)go.transform).sizeDelta = new Vector2(1000f, 240f);
			IngameMessageView view = go.AddComponent<IngameMessageView>();
			view.icon = Child<Image>(go, "Avatar");
			view.title = Child<DragonFireText>(go, "Sender");
			view.textBody = Child<DragonFireText>(go, "MessageText");
			view.upcomingIndicator = Child<Image>(go, "UpcomingIndicator");
			view.audioPlayer = Child(go, "Voicemail");
			view.audioPlayerDurationText = Child<DragonFireText>(view.audioPlayer, "VoicemailTime");
			view.audioPlayerProgressSlider = Child<Slider>(view.audioPlayer, "VoicemailProgress");
			Child<Button>(view.audioPlayer, "ReplayButton").onClick.AddPersistentListener(view, "ReplaySound");
			go.AddComponent<SwipeAwayMessage>().clickableArea = (RectTransform)go.transform;
			return go;
		}

		private static GameObject BuildIncomingMessageView()
		{
			GameObject go = new GameObject("IncomingMessage", typeof(RectTransform));
			Child<Image>(go, "Dots");
			Child(go, "IncomingMessageButton").AddComponent<Image>().gameObject.AddComponent<Button>();
			return go;
		}

		/// <summary>
		/// The modal message window: the thread's messages listed, a button to skip to the next
		/// and the close buttons once the thread has ended.
		/// </summary>
		private static GameObject BuildModalIngameMessagePopup()
		{
			GameObject go = new GameObject("ModalIngameMessagePopup", typeof(RectTransform));
			ModalIngameMessagePopup popup = go.AddComponent<ModalIngameMessagePopup>();
			popup.popupRoot = (RectTransform)Child(go, "PopupRoot").transform;
			popup.listViewRoot = (RectTransform)Child(popup.popupRoot.gameObject, "MessageList").transform;
			popup.visualCloseButton = Child(popup.popupRoot.gameObject, "ModalMessageCloseButton").AddComponent<Image>().gameObject.AddComponent<Button>();
			popup.closeButtons = new[] { popup.visualCloseButton };
			popup.skipMessageButton = Child(popup.popupRoot.gameObject, "ModalMessageSkipButton").AddComponent<Image>().gameObject.AddComponent<Button>();
			popup.viewTemplateLeft = Resources.Load<GameObject>("UI/IngameMessageView").GetComponent<IngameMessageView>();
			popup.viewTemplateRight = popup.viewTemplateLeft;
			popup.incomingViewTemplateLeft = Resources.Load<GameObject>("UI/IncomingMessageView");
			popup.incomingViewTempalteRight = popup.incomingViewTemplateLeft;
			return go;
		}

		private static GameObject BuildTutorialHighlight()
		{
			GameObject go = new GameObject("TutorialHighlight", typeof(RectTransform));
			TutorialHighlight highlight = go.AddComponent<TutorialHighlight>();
			highlight.note = Child(go, "Note");
			highlight.textView = Child<DragonFireText>(highlight.note, "NoteText");
			highlight.arrow = Picture(go, "HighlightArrow").gameObject;
			highlight.circle = Picture(go, "HighlightCircle").gameObject;
			return go;
		}

		/// <summary>
		/// The senders' avatars of the messages and the cut scenes' speakers.
		/// </summary>
		private static Object BuildPhoneUIMessageAvatars()
		{
			PhoneUIMessageAvatars avatars = ScriptableObject.CreateInstance<PhoneUIMessageAvatars>();
			System.Collections.Generic.List<PhoneUIMessageAvatars.AvatarEntry> entries = new System.Collections.Generic.List<PhoneUIMessageAvatars.AvatarEntry>();
			foreach (string actor in new[] { "Mayor" })
			{
				entries.Add(new PhoneUIMessageAvatars.AvatarEntry { actorId = actor, actorIcon = Resources.Load<Sprite>("Avatar_" + actor) });
			}
			typeof(PhoneUIMessageAvatars).GetField("avatars", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(avatars, entries);
			return avatars;
		}
	}
}
