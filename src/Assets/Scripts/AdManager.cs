/*
 * Requests Google Mobile Ads banners and interstitials through static methods and keeps one static
 * instance of each. Banner event handlers append text to a static log string, and OnGUI draws that
 * string over the whole screen on every GUI pass.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;


public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Accumulated on-screen log text; the code here only ever appends to it and never clears it.
    /// </summary>
    private static string test;

    private static BannerView bannerView;
    private static InterstitialAd interstitial;
    void OnGUI()
    {
        GUI.color = Color.black;
        // The label rect spans the full screen from the top-left corner, so the whole log is drawn
        // in black there.
        GUI.Label(new Rect(0, 0, Screen.width, Screen.height), test);
    }
    static public void RequestInterstitial()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        // 광고 표시는 한 번에 한 개로 제한된다
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        interstitial = new InterstitialAd(adUnitId);
        // The interstitial shows itself as soon as loading finishes, so one call both loads and
        // displays it.
        interstitial.OnAdLoaded += (sender, args) => ((InterstitialAd)sender).Show();

        interstitial.LoadAd(createAdRequest());
    }
    static public void RequestBanner()
    {
        test += "RequestBanner";
        string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

        // 광고 표시는 한 번에 한 개로 제한된다
        if (bannerView != null)
        {
            // An existing banner is shown again instead of being rebuilt, so its handlers are not
            // subscribed a second time.
            bannerView.Show();
            return;
        }

        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);

        // 광고 이벤트 리치 등록
        bannerView.OnAdLoaded += HandleAdLoaded;
        bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
        bannerView.OnAdOpening += HandleAdOpened;
        bannerView.OnAdClosed += HandleAdClosed;
        bannerView.OnAdLeavingApplication += HandleAdLeftApplication;

        // 광고 읽기
        bannerView.LoadAd(createAdRequest());
        bannerView.Show();
    }
    static AdRequest createAdRequest()
    {
        return new AdRequest.Builder().Build();
    }
    /// <summary>
    /// Destroying the banner and nulling the field makes the next RequestBanner build and load a
    /// new one instead of reshowing this one.
    /// </summary>
    static public void clearAdRequest()
    {
        if (bannerView == null)
            return;

        bannerView.Destroy();
        bannerView = null;
    }

    /// <summary>
    /// Each handler only adds a line to the on-screen log.
    /// </summary>
    public static void HandleAdLoaded(object sender, EventArgs args)
    {
        test += "HandleAdLoaded event received.\n";
    }

    public static void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        test += "HandleFailedToReceiveAd event received with message: " + args.Message + "\n";
    }

    public static void HandleAdOpened(object sender, EventArgs args)
    {
        test += "HandleAdOpened event received\n";
    }

    static void HandleAdClosing(object sender, EventArgs args)
    {
        test += "HandleAdClosing event received\n";
    }

    public static void HandleAdClosed(object sender, EventArgs args)
    {
        test += "HandleAdClosed event received\n";
    }

    public static void HandleAdLeftApplication(object sender, EventArgs args)
    {
        test += "HandleAdLeftApplication event received\n";
    }
}
