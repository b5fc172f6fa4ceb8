using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Achievements over the platform's games services: progress is counted and saved on the device
/// and sent to the platform whenever the player is signed in.
/// </summary>
public class GPGManager : PlayerGameStatsManager
{
	private const string SaveKey = "GPGAchievements";

	/// <summary>
	/// Percent completed per achievement id, kept from DeSerializeData until the definitions load.
	/// </summary>
	private readonly Dictionary<string, double> savedProgress = new Dictionary<string, double>();

	public override void SignIn(Action<bool> callback = null)
	{
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate(success =>
		{
			if (success)
			{
				SendPendingProgress();
			}
			if (callback != null)
			{
				callback(success);
			}
		});
	}

	public override void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();
	}

	public override void Init()
	{
		base.Init();
		foreach (KeyValuePair<string, double> progress in savedProgress)
		{
			Achievement achievement = GetAchievement(progress.Key);
			if (achievement != null)
			{
				achievement.PercentCompleted = progress.Value;
				achievement.Completed = progress.Value >= 100.0;
			}
		}
	}

	/// <summary>
	/// Each step adds Steps / Maxsteps of the achievement, up to 100 percent.
	/// </summary>
	public override void ReportProgress(string achId, double steps = 1)
	{
		if (!AutoBuilderVersion.EnableAchievements)
		{
			return;
		}
		Achievement achievement = GetAchievement(achId);
		if (achievement == null)
		{
			Debug.Log("Achievement Not Found achievementId = " + achId);
			return;
		}

		double percentPerStep = achievement.Steps / (double)achievement.Maxsteps * 100.0;
		float percent = Mathf.Clamp((float)(achievement.PercentCompleted + steps * percentPerStep), 0f, 100f);
		OnAchievementProgressReported(achievement, percent, steps);
		savedProgress[achievement.Id] = achievement.PercentCompleted;

		double pending;
		PlayerAchievementsPendingProgressDict.TryGetValue(achievement.Id, out pending);
		PlayerAchievementsPendingProgressDict[achievement.Id] = pending + steps;
		SendPendingProgress();

		base.ReportProgress(achId, steps);
	}

	public override void ShowAchievements()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
			return;
		}
		SignIn(success =>
		{
			if (success)
			{
				Social.ShowAchievementsUI();
			}
		});
	}

	public override void ResetAllAchievements()
	{
		savedProgress.Clear();
		PlayerAchievementsPendingProgressDict.Clear();
		foreach (Achievement achievement in PlayerAchievementsDefinitionsDict.Values)
		{
			achievement.PercentCompleted = 0;
			achievement.Completed = false;
		}
		PlayerPrefs.DeleteKey(SaveKey);
	}

	/// <summary>
	/// One line per achievement: id, percent completed and steps not yet sent, tab separated.
	/// </summary>
	public override void SerializeData()
	{
		IEnumerable<string> lines = savedProgress.Select(progress =>
		{
			double pending;
			PlayerAchievementsPendingProgressDict.TryGetValue(progress.Key, out pending);
			return progress.Key + "\t" + progress.Value.ToString("R", CultureInfo.InvariantCulture) + "\t" +
				pending.ToString("R", CultureInfo.InvariantCulture);
		});
		PlayerPrefs.SetString(SaveKey, Base64Encode(string.Join("\n", lines)));
		PlayerPrefs.Save();
	}

	public override void DeSerializeData()
	{
		string saved = PlayerPrefs.GetString(SaveKey, string.Empty);
		if (string.IsNullOrEmpty(saved))
		{
			return;
		}
		foreach (string line in Base64Decode(saved).Split('\n'))
		{
			string[] fields = line.Split('\t');
			if (fields.Length != 3)
			{
				continue;
			}
			savedProgress[fields[0]] = double.Parse(fields[1], CultureInfo.InvariantCulture);
			double pending = double.Parse(fields[2], CultureInfo.InvariantCulture);
			if (pending > 0)
			{
				PlayerAchievementsPendingProgressDict[fields[0]] = pending;
			}
		}
	}

	/// <summary>
	/// The platform takes the percentage reached; an achievement stays pending until it answers
	/// that it has it.
	/// </summary>
	private void SendPendingProgress()
	{
		if (!Social.localUser.authenticated)
		{
			return;
		}
		foreach (string achievementId in PlayerAchievementsPendingProgressDict.Keys.ToList())
		{
			Achievement achievement = GetAchievement(achievementId);
			if (achievement == null)
			{
				continue;
			}
			string storeId = string.IsNullOrEmpty(achievement.StoreId) ? achievement.Id : achievement.StoreId;
			Social.ReportProgress(storeId, achievement.PercentCompleted, delivered =>
			{
				if (delivered)
				{
					PlayerAchievementsPendingProgressDict.Remove(achievementId);
				}
			});
		}
	}
}
