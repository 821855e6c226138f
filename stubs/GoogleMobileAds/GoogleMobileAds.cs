// Stand-in for Google Mobile Ads (GoogleMobileAds.Api; the SDK and the ad service are not available here): an ad
// request always loads at once (OnAdLoaded), and showing or destroying an ad prints a line.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top }

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize("smart banner");
		readonly string name;
		AdSize(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public class AdRequest
	{
		AdRequest() { }

		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class BannerView
	{
		readonly string adUnitId;
		readonly AdSize size;
		readonly AdPosition position;
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			this.adUnitId = adUnitId;
			size = adSize;
			this.position = position;
		}

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			// Handlers run inside LoadAd, before it returns; the SDK raises OnAdLoaded later, once
			// the request has come back.
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public void Show() { EngineLoop.Print("ads: banner shown (" + adUnitId + ", " + size + ", " + position + (loaded ? ")" : ", nothing loaded yet)")); }
		public void Destroy() { EngineLoop.Print("ads: banner destroyed (" + adUnitId + ")"); }
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}
		public void Show() { EngineLoop.Print("ads: interstitial " + (loaded ? "shown" : "not loaded, not shown") + " (" + adUnitId + ")"); }
		public void Destroy() { EngineLoop.Print("ads: interstitial destroyed (" + adUnitId + ")"); }
	}
}
