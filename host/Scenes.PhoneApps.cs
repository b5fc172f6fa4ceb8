using PrivoTro.DragonFire;
using UnityEngine;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterPhoneApps()
		{
			EngineHost.RegisterAsset("UI/PhoneUIAchievementEntry", BuildAchievementEntry);
			EngineHost.RegisterAsset("UI/PhoneUILeaderboardEntry", BuildLeaderboardEntry);
		}

		/// <summary>
		/// The phone's apps that open a view of their own beside the main one: the statistics,
		/// the achievements and Facebook, with the friends' ranking.
		/// </summary>
		private static void PhoneApps(GameObject main, GameObject content)
		{
			PhoneApp<PhoneUIAppButton>(main, "StatsApp", PhoneUIMenuState.View.Stats);
			PhoneApp<PhoneUIAppButton>(main, "AchievementsApp", PhoneUIMenuState.View.Achievements);
			PhoneApp<PhoneUIAppButton>(main, "FacebookApp", PhoneUIMenuState.View.Facebook);

			PhoneUIStatsView stats = PhoneView<PhoneUIStatsView>(content, "StatsView");
			stats.statsList = TeamList(stats.gameObject, "Stats", "UI/PlayerStatsLine");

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
			go.SetActive(false);
			go.AddComponent<Canvas>();
			return go.AddComponent<T>();
		}

		private static GameObject BuildAchievementEntry()
		{
			GameObject go = new GameObject("AchievementEntry", typeof(RectTransform));
			PhoneUIAchievementEntry entry = go.AddComponent<PhoneUIAchievementEntry>();
			entry.nameText = Child<DragonFireText>(go, "Name");
			entry.progressText = Child<DragonFireText>(go, "Progress");
			entry.claimButton = Child(go, "ClaimButton");
			EntryButton(entry.claimButton, entry, "ClaimButton");
			entry.claimedObject = Child(go, "Claimed");
			return go;
		}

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
