// Stand-in for the MoPub ads SDK's rewarded videos: no ad network is reachable, so a requested video never loads, none is ever available, and showing one fails to play.
using System;

public static class MoPub
{
	public static void RequestRewardedVideo(string adUnitId)
	{
	}

	public static bool HasRewardedVideo(string adUnitId)
	{
		return false;
	}

	public static void ShowRewardedVideo(string adUnitId)
	{
		MoPubManager.FailedToPlay(adUnitId, "No rewarded video is loaded");
	}
}

public static class MoPubManager
{
	public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
	public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
	public static event Action<string> OnRewardedVideoClosedEvent;

	internal static void FailedToPlay(string adUnitId, string error)
	{
		if (OnRewardedVideoFailedToPlayEvent != null)
		{
			OnRewardedVideoFailedToPlayEvent(adUnitId, error);
		}
	}
}
