using PrivoTro.DragonFire;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds the phone's list entries and the callout on request. These asset paths are the
		/// same strings PhoneApps passes to Resources.Load and TeamList, so a path renamed here
		/// must be renamed there too.
		/// </summary>
		private static void RegisterPhoneApps()
		{
			EngineHost.RegisterAsset("UI/PhoneUIAchievementEntry", BuildAchievementEntry);
			EngineHost.RegisterAsset("UI/PhoneUILeaderboardEntry", BuildLeaderboardEntry);
			EngineHost.RegisterAsset("UI/PhoneUIMessageThread", BuildMessageThreadEntry);
			EngineHost.RegisterAsset("UI/PhoneUIMessageGroup", BuildMessageGroup);
			// Registered under its full prefab path rather than a UI/ name; the key has to match
			// exactly the path the callout is asked for by.
			EngineHost.RegisterAsset("Assets/ui/callouts/Callout.prefab", BuildCallout);
		}

		/// <summary>
		/// The phone's apps that open a view of their own beside the main one: the statistics, the
		/// messages, the achievements (the count of those ready to be claimed in a callout on its
		/// icon) and Facebook, with the friends' ranking.
		/// </summary>
		private static void PhoneApps(GameObject main, GameObject content)
		{
			PhoneApp<PhoneUIAppButton>(main, "StatsApp", PhoneUIMenuState.View.Stats);
			PhoneApp<PhoneUIAppButton>(main, "MessagesApp", PhoneUIMenuState.View.Messages);
			// PhoneApp hands back the button component, so its object is taken to add the callout
			// to it.
			GameObject achievementsApp = PhoneApp<PhoneUIAppButton>(main, "AchievementsApp", PhoneUIMenuState.View.Achievements).gameObject;
			achievementsApp.AddComponent<PhoneUIAchievementsCallout>();
			CalloutSource callout = achievementsApp.AddComponent<CalloutSource>();
			// The data container is the app's own object, which carries the
			// PhoneUIAchievementsCallout added above.
			callout.calloutDataContainer = achievementsApp;
			// The callout is placed at a child of the icon, not at the icon's own position.
			callout.calloutAnchor = Place(achievementsApp, "CalloutAnchor");
			PhoneApp<PhoneUIAppButton>(main, "FacebookApp", PhoneUIMenuState.View.Facebook);

			PhoneUIStatsView stats = PhoneView<PhoneUIStatsView>(content, "StatsView");
			stats.statsList = TeamList(stats.gameObject, "Stats", "UI/PlayerStatsLine");

			PhoneUIMessagesView messages = PhoneView<PhoneUIMessagesView>(content, "MessagesView");
			messages.threadList = Child<PhoneUIMessageThreadList>(messages.gameObject, "Threads");
			messages.threadList.container = Place(messages.threadList.gameObject, "ThreadRows");
			// The path is one registered in RegisterPhoneApps. If Resources.Load gives null,
			// GetComponent throws here while the phone is being built.
			messages.threadList.messageThreadPrefab = Resources.Load<GameObject>("UI/PhoneUIMessageThread").GetComponent<PhoneUIMessageThread>();
			messages.messageList = Child<PhoneUIMessageGroupList>(messages.gameObject, "Thread");
			messages.messageList.container = Place(messages.messageList.gameObject, "MessageRows");
			// Same rule as the thread prefab above: a null load throws here.
			messages.messageList.messagePrefab = Resources.Load<GameObject>("UI/PhoneUIMessageGroup").GetComponent<PhoneUIMessageGroup>();

			PhoneUIAchievementsView achievements = PhoneView<PhoneUIAchievementsView>(content, "AchievementsView");
			achievements.achievementList = TeamList(achievements.gameObject, "Achievements", "UI/PhoneUIAchievementEntry");

			PhoneUIFacebookView facebook = PhoneView<PhoneUIFacebookView>(content, "FacebookView");
			facebook.shareLink = "https://game.example/dragonfire";
			facebook.shareTitle = "DragonFire";
			facebook.shareDescription = "Come and play with me!";
			facebook.inviteLink = "https://game.example/dragonfire/invite";
			facebook.inviteImage = "https://game.example/dragonfire/invite.png";
			GameButton(facebook.gameObject, "FacebookLoginButton", facebook.LoginButton);
			GameButton(facebook.gameObject, "FacebookShareButton", facebook.ShareButton);
			GameButton(facebook.gameObject, "FacebookInviteButton", facebook.InviteButton);
			GameButton(facebook.gameObject, "FacebookFriendsButton", facebook.FriendsButton);
			facebook.friendList = TeamList(facebook.gameObject, "Friends", "UI/PhoneUILeaderboardEntry");
		}

		/// <summary>
		/// A view of the phone's content, hidden until its app opens it.
		/// </summary>
		private static T PhoneView<T>(GameObject content, string name) where T : PhoneUIView
		{
			GameObject go = Child(content, name);
			// Deactivated before the view component is added, so Unity holds back its Awake until
			// the app opens the view. The fields the caller sets right after are already in place
			// by then.
			go.SetActive(false);
			// Its own Canvas makes each view a nested canvas inside the phone's content.
			go.AddComponent<Canvas>();
			return go.AddComponent<T>();
		}

		/// <summary>
		/// A callout: its picture and the number it shows.
		/// </summary>
		private static GameObject BuildCallout()
		{
			// Created with a RectTransform so it is a UI element from the start.
			GameObject go = new GameObject("Callout", typeof(RectTransform));
			Callout callout = go.AddComponent<Callout>();
			callout.calloutIcon = go.AddComponent<Image>();
			callout.text = Child<TextMeshProUGUI>(go, "CalloutText");
			callout.calloutDefault = Resources.Load<Sprite>("CalloutDefault");
			callout.calloutExclamation = Resources.Load<Sprite>("CalloutExclamation");
			return go;
		}

		/// <summary>
		/// An achievement row: its name, its progress, the claim button and the mark shown once it
		/// is claimed.
		/// </summary>
		private static GameObject BuildAchievementEntry()
		{
			GameObject go = new GameObject("AchievementEntry", typeof(RectTransform));
			PhoneUIAchievementEntry entry = go.AddComponent<PhoneUIAchievementEntry>();
			entry.nameText = Child<DragonFireText>(go, "Name");
			entry.progressText = Child<DragonFireText>(go, "Progress");
			entry.claimButton = Child(go, "ClaimButton");
			// The claim button is a plain child, wired to the entry here.
			EntryButton(entry.claimButton, entry, "ClaimButton");
			entry.claimedObject = Child(go, "Claimed");
			return go;
		}

		/// <summary>
		/// A thread of the messages app: its title, the newest message with its time and sender,
		/// and the mark of a message not read; a touch opens it.
		/// </summary>
		private static GameObject BuildMessageThreadEntry()
		{
			GameObject go = new GameObject("MessageThread", typeof(RectTransform));
			PhoneUIMessageThread thread = go.AddComponent<PhoneUIMessageThread>();
			// The button is the whole row, so a touch anywhere on it selects the thread.
			EntryButton(go, thread, "Select");
			thread.threadName = Child<DragonFireText>(go, "ThreadName");
			thread.dateText = Child<DragonFireText>(go, "Date");
			thread.messageText = Child<DragonFireText>(go, "LastMessage");
			thread.actorIcon = Child<Image>(go, "ActorIcon");
			thread.alertIcon = Child<Image>(go, "AlertIcon");
			return go;
		}

		/// <summary>
		/// A message of an open thread, as the bubble on its sender's side.
		/// </summary>
		private static GameObject BuildMessageGroup()
		{
			GameObject go = new GameObject("MessageGroup", typeof(RectTransform));
			PhoneUIMessageGroup group = go.AddComponent<PhoneUIMessageGroup>();
			// Every group gets both bubbles, one for each side.
			group.leftMessage = MessageBubble(go, "LeftMessage");
			group.rightMessage = MessageBubble(go, "RightMessage");
			return go;
		}

		/// <summary>
		/// A bubble: the sender's avatar and name, the text and the voicemail player.
		/// </summary>
		private static PhoneUIMessageSingle MessageBubble(GameObject parent, string name)
		{
			PhoneUIMessageSingle bubble = Child<PhoneUIMessageSingle>(parent, name);
			GameObject go = bubble.gameObject;
			bubble.actorImage = Child<Image>(go, "ActorImage");
			bubble.actorImage2 = Child<Image>(go, "ActorImageSmall");
			bubble.actorName = Child<DragonFireText>(go, "ActorName");
			bubble.messageText = Child<DragonFireText>(go, "MessageText");
			// The voicemail's duration, slider and play button are children of this placed object.
			bubble.audioPlayer = Place(go, "Voicemail");
			bubble.duration = Child<DragonFireText>(bubble.audioPlayer.gameObject, "Duration");
			bubble.audioPlayerSlider = Child<Slider>(bubble.audioPlayer.gameObject, "Progress");
			GameObject play = Child(bubble.audioPlayer.gameObject, "PlayButton");
			// The play button is wired to the bubble that owns it, not to the group.
			EntryButton(play, bubble, "Play");
			bubble.audioPlayerImage = play.GetComponent<Image>();
			return bubble;
		}

		/// <summary>
		/// A row of the Facebook friends' ranking: rank, name and experience.
		/// </summary>
		private static GameObject BuildLeaderboardEntry()
		{
			GameObject go = new GameObject("LeaderboardEntry", typeof(RectTransform));
			PhoneUILeaderboardEntry entry = go.AddComponent<PhoneUILeaderboardEntry>();
			entry.rankText = Child<DragonFireText>(go, "Rank");
			entry.nameText = Child<DragonFireText>(go, "Name");
			entry.experienceText = Child<DragonFireText>(go, "Experience");
			return go;
		}
	}
}
