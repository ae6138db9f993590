using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Banner and video ads. Loaded from Resources/CoreManagers/AdsManager. The ad network is a stand-in:
/// a video "loads" after videoLoadTime (fails offline), an ad shown is logged and "closes" after adDisplayTime.
/// </summary>
public class AdsManager : MonoBehaviour
{
	public enum BannerAdPosition
	{
		Top,
		Bottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	/// <summary>
	/// Raised when a full-screen ad closes; true when it was shown to the end.
	/// </summary>
	public static event Action<bool> OnInterstitialAdEnded;

	public bool bannersEnabled = true;
	public bool videoAdsEnabled = true;
	public float videoLoadTime = 1f;
	public float adDisplayTime = 2f;
	public float retryTime = 30f;

	protected bool videoLoaded = false;
	protected bool showingAd = false;

	public bool IsVideoAdsAvailable
	{
		get { return videoAdsEnabled && videoLoaded && !showingAd; }
	}

	public bool IsBannerVisible { get; private set; }
	public BannerAdPosition BannerPosition { get; private set; }
	public bool IsShowingAd
	{
		get { return showingAd; }
	}
	public int ShownAdsCount { get; private set; }

	private void Start()
	{
		StartCoroutine(LoadVideo());
	}

	public void ShowAvailableBanner(BannerAdPosition position)
	{
		if (!bannersEnabled)
		{
			return;
		}
		BannerPosition = position;
		if (!IsBannerVisible)
		{
			IsBannerVisible = true;
			Debug.Log("Ads: banner shown at " + position);
		}
	}

	public void HideAvailableBanner()
	{
		if (IsBannerVisible)
		{
			IsBannerVisible = false;
			Debug.Log("Ads: banner hidden");
		}
	}

	/// <summary>
	/// Shows the loaded video; without one, an interstitial is shown instead when
	/// interstitialFallback is set, otherwise the ad ends at once as not shown.
	/// </summary>
	public void ShowAvailableVideoAd(bool interstitialFallback, string placement)
	{
		if (showingAd)
		{
			return;
		}
		bool video = IsVideoAdsAvailable;
		if (!video && !interstitialFallback)
		{
			RaiseAdEnded(false);
			return;
		}
		showingAd = true;
		if (video)
		{
			videoLoaded = false;
		}
		ShownAdsCount++;
		Debug.Log("Ads: " + (video ? "video" : "interstitial") + " ad shown" + (string.IsNullOrEmpty(placement) ? string.Empty : " for " + placement));
		StartCoroutine(CloseAd(video));
	}

	private IEnumerator CloseAd(bool video)
	{
		yield return new WaitForSeconds(adDisplayTime);
		showingAd = false;
		Debug.Log("Ads: ad closed");
		if (video)
		{
			StartCoroutine(LoadVideo());
		}
		RaiseAdEnded(true);
	}

	private IEnumerator LoadVideo()
	{
		if (!videoAdsEnabled)
		{
			yield break;
		}
		yield return new WaitForSeconds(videoLoadTime);
		// The ad network cannot be reached offline: the load fails and is tried again later.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			HandleVideoFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
			yield break;
		}
		videoLoaded = true;
	}

	private void HandleVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log("Ads: video failed to load: " + args.Message);
		StartCoroutine(RetryLoadVideo());
	}

	private IEnumerator RetryLoadVideo()
	{
		yield return new WaitForSeconds(retryTime);
		yield return LoadVideo();
	}

	protected static void RaiseAdEnded(bool shown)
	{
		if (OnInterstitialAdEnded != null)
		{
			OnInterstitialAdEnded(shown);
		}
	}
}
