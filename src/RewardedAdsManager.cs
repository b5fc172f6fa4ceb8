using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Plays rewarded video ads through the ads SDK and reports whether one was watched to the
	/// end: the reward event marks it watched, and the answer is given when it closes or fails to
	/// play. A video is requested on waking and again after each try. One ad plays at a time.
	/// </summary>
	public class RewardedAdsManager : OnDemandSingletonMonoBehaviour<RewardedAdsManager>
	{
		private const string AdUnitId = "rewarded-video";

		private Action<bool> onAdClosed;
		private bool rewarded;

		public bool isAdAvailable
		{
			get { return onAdClosed == null && MoPub.HasRewardedVideo(AdUnitId); }
		}

		protected override bool DestroyOnLoad
		{
			get { return false; }
		}

		protected override void OnAwake()
		{
			MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardReceived;
			MoPubManager.OnRewardedVideoClosedEvent += OnClosed;
			MoPubManager.OnRewardedVideoFailedToPlayEvent += OnFailedToPlay;
			MoPub.RequestRewardedVideo(AdUnitId);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardReceived;
			MoPubManager.OnRewardedVideoClosedEvent -= OnClosed;
			MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnFailedToPlay;
		}

		public void ShowMoPubRewardedAd(Action<bool> onAdClosed)
		{
			if (!isAdAvailable)
			{
				MoPub.RequestRewardedVideo(AdUnitId);
				onAdClosed(false);
				return;
			}
			this.onAdClosed = onAdClosed;
			rewarded = false;
			MoPub.ShowRewardedVideo(AdUnitId);
		}

		private void OnRewardReceived(string adUnitId, string label, float amount)
		{
			rewarded = true;
		}

		private void OnClosed(string adUnitId)
		{
			Finish(rewarded);
		}

		private void OnFailedToPlay(string adUnitId, string error)
		{
			Debug.Log("Rewarded video failed to play: " + error);
			Finish(false);
		}

		private void Finish(bool watched)
		{
			Action<bool> callback = onAdClosed;
			onAdClosed = null;
			MoPub.RequestRewardedVideo(AdUnitId);
			if (callback != null)
			{
				callback(watched);
			}
		}
	}
}
