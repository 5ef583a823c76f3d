// Stand-in for Google Mobile Ads (AdMob): an interstitial that loads at once, and whose Show
// logs and closes the ad straight away.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;

		public event EventHandler<EventArgs> AdClosed;
#pragma warning disable CS0067 // the stand-in always loads, so it never raises this
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
#pragma warning restore CS0067

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			Debug.Log("InterstitialAd.LoadAd " + adUnitId);
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			Debug.Log("InterstitialAd.Show " + adUnitId);
			loaded = false;
			if (AdClosed != null)
				AdClosed(this, EventArgs.Empty);
		}

		public void Destroy() { loaded = false; }
	}
}
