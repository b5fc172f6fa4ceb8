using System;
using System.Collections.Generic;
using System.Text;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The player's achievements, shared by the platform versions (GPGManager, GSPCManager). The
/// definitions come from Resources/Achievements, e.g.
/// {"Achievements": [{"Id": "collector", "StoreId": "platform id", "ServerId": "collector", "Name": "Collector", "Steps": 1, "Maxsteps": 10}]}:
/// each reported step adds Steps / Maxsteps of the achievement.
/// </summary>
public abstract class PlayerGameStatsManager
{
	[Serializable]
	public class Achievement
	{
		public string Id;
		public string StoreId;
		public string ServerId;
		public string Name;
		public int Steps = 1;
		public int Maxsteps = 1;
		public bool Hidden;
		[NonSerialized]
		public bool Completed;
		[NonSerialized]
		public double PercentCompleted;
	}

	[Serializable]
	private class AchievementList
	{
		public List<Achievement> Achievements = new List<Achievement>();
	}

	/// <summary>
	/// Store (platform) achievement id to achievement id.
	/// </summary>
	public Dictionary<string, string> PlayerAchievements { get; } = new Dictionary<string, string>();

	protected readonly Dictionary<string, Achievement> PlayerAchievementsDefinitionsDict = new Dictionary<string, Achievement>();
	protected readonly Dictionary<string, IAchievement> PlayerAchievementsData = new Dictionary<string, IAchievement>();
	protected readonly Dictionary<string, IAchievementDescription> PlayerAchievementDescriptionData = new Dictionary<string, IAchievementDescription>();
	/// <summary>
	/// Steps reported per achievement id that the platform has not taken yet.
	/// </summary>
	protected readonly Dictionary<string, double> PlayerAchievementsPendingProgressDict = new Dictionary<string, double>();

	public abstract void SignIn(Action<bool> callback = null);
	public abstract void SignOut();
	public abstract void ShowAchievements();
	public abstract void ResetAllAchievements();
	public abstract void SerializeData();
	public abstract void DeSerializeData();

	/// <summary>
	/// Platforms without leaderboards or platform records leave these as they are.
	/// </summary>
	public virtual void ReportScore(string leaderboardId, long score)
	{
	}

	public virtual void ShowLeaderboards()
	{
	}

	public virtual void LoadAchievements()
	{
	}

	public virtual void ShowDefaultAchievementCompletionBanner(bool value)
	{
	}

	/// <summary>
	/// Reads the achievement definitions; their progress starts at zero.
	/// </summary>
	public virtual void Init()
	{
		PlayerAchievementsDefinitionsDict.Clear();
		PlayerAchievements.Clear();
		TextAsset definitions = Resources.Load<TextAsset>("Achievements");
		if (definitions == null)
		{
			Debug.LogWarning("PlayerGameStatsManager:: no achievement definitions");
			return;
		}
		foreach (Achievement achievement in JsonUtility.FromJson<AchievementList>(definitions.text).Achievements)
		{
			PlayerAchievementsDefinitionsDict[achievement.Id] = achievement;
			PlayerAchievements[string.IsNullOrEmpty(achievement.StoreId) ? achievement.Id : achievement.StoreId] = achievement.Id;
		}
	}

	/// <summary>
	/// The platform versions count the steps first and then call this.
	/// </summary>
	public virtual void ReportProgress(string achId, double steps = 1)
	{
		Debug.Log("PlayerGameStatsManager:: ReportProgress " + achId + " steps = " + steps);
	}

	public virtual Achievement GetAchievementFromStoreAchievementId(string storeAchievementId)
	{
		string achievementId;
		return PlayerAchievements.TryGetValue(storeAchievementId, out achievementId) ? GetAchievement(achievementId) : null;
	}

	/// <summary>
	/// Null for an unknown id. A platform id, the application's id followed by the achievement's
	/// ("app.id.zapper1"), finds the achievement by its last part.
	/// </summary>
	public Achievement GetAchievement(string achievementId)
	{
		Achievement achievement;
		if (!PlayerAchievementsDefinitionsDict.TryGetValue(achievementId, out achievement))
		{
			PlayerAchievementsDefinitionsDict.TryGetValue(achievementId.Substring(achievementId.LastIndexOf('.') + 1), out achievement);
		}
		return achievement;
	}

	protected IAchievement GetAchievementData(string achievementId)
	{
		IAchievement achievement;
		PlayerAchievementsData.TryGetValue(achievementId, out achievement);
		return achievement;
	}

	/// <summary>
	/// Stores the new percentage; an achievement reaching 100 is completed for good and
	/// broadcast once as "OnAchievementCompleted".
	/// </summary>
	protected void OnAchievementProgressReported(Achievement achievement, float percentCompleted, double steps)
	{
		bool wasCompleted = achievement.Completed;
		achievement.PercentCompleted = percentCompleted;
		achievement.Completed = wasCompleted || percentCompleted >= 100f;
		Debug.Log("PlayerGameStatsManager:: " + achievement.Id + " +" + steps + " steps, " + percentCompleted + "%");
		if (achievement.Completed && !wasCompleted)
		{
			Messenger<Achievement>.Broadcast("OnAchievementCompleted", achievement);
		}
	}

	public string Base64Encode(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	public string Base64Decode(string base64)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
	}
}
