using System;
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Plays rewarded video ads and reports whether one was watched to the end. No ad network is
	/// reachable from this build, so an ad is always there and counts as watched when it closes,
	/// on the frame after it was shown. One ad plays at a time.
	/// </summary>
	public class RewardedAdsManager : OnDemandSingletonMonoBehaviour<RewardedAdsManager>
	{
		private bool showingAd;

		public bool isAdAvailable
		{
			get { return !showingAd; }
		}

		protected override bool DestroyOnLoad
		{
			get { return false; }
		}

		public void ShowMoPubRewardedAd(Action<bool> onAdClosed)
		{
			if (!isAdAvailable)
			{
				onAdClosed(false);
				return;
			}
			StartCoroutine(PlayAd(onAdClosed));
		}

		private IEnumerator PlayAd(Action<bool> onAdClosed)
		{
			showingAd = true;
			yield return null;
			showingAd = false;
			onAdClosed(true);
		}
	}
}
