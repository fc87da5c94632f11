// Stand-in for Google Mobile Ads (namespace GoogleMobileAds.Api). Ads are not rebuilt: nothing is fetched
// or shown, each step is logged. A banner counts as shown from LoadAd until Destroy; a rewarded video is
// loaded by LoadAd and Show raises its events, with the reward, as the real one does after a video.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string appId) { Debug.Log("ads: initialize " + appId); }
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition { Bottom }

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		public static int shownCount;
		readonly string adUnitId;
		bool shown;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

		public void LoadAd(AdRequest request)
		{
			Debug.Log("ads: banner shown " + adUnitId);
			if (!shown)
				shownCount++;
			shown = true;
		}

		public void Destroy()
		{
			Debug.Log("ads: banner destroyed " + adUnitId);
			if (shown)
				shownCount--;
			shown = false;
		}
	}

	public class InterstitialAd { }

	public class Reward : EventArgs { }

	public class AdFailedToLoadEventArgs : EventArgs { }

#pragma warning disable 67 // OnAdFailedToLoad: no load fails here
	public class RewardBasedVideoAd
	{
		internal static RewardBasedVideoAd instance;
		bool loaded;

		public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			Debug.Log("ads: rewarded video loaded " + adUnitId);
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			Debug.Log("ads: rewarded video shown");
			loaded = false;
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdStarted?.Invoke(this, EventArgs.Empty);
			OnAdRewarded?.Invoke(this, new Reward());
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
