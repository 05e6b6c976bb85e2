/*
 * Sets up the notification, tracking, analytics, ad and purchase managers before the first scene
 * loads, then attaches handlers to the resume interstitial's listener. Two handlers log click and
 * show events to analytics with the current day count. A third opening handler compares the time
 * since the last close against a two-minute gap. The close handler stores that time in
 * CommonData.timeInterstitial. When the gap is too short, the handler disables the resume
 * interstitial and starts enableAdsLater to turn it back on.
 */
using UnityEngine;
using Belravio;
using System;
using System.Collections;

public class AppInitializer
{
    /// <summary>
    /// BeforeSceneLoad makes Unity call this once, before the first scene's objects awake, so the
    /// managers and handlers exist before scene code such as CommonData.Awake uses them.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Initialize()
    {
        //-----------
        Debug.Log("Initializer start");
        CommonData.isAdremove = false;
        CommonData.isRestore = false;
        
        // The listener hookups below go through AdManager.Instance and AnalyticsManager.Instance,
        // so they come after these calls.
        NotificationManager.Initialize<OneSignalModule>();
        TrackingManager.Initialize<AppsFlyerModule>();
        AnalyticsManager.Initialize<FirebaseAnalyticsModule>();
        AdManager.Initialize<AdMobModule>();
        IAPManager.Initialize<UnityIAPModule>();
        //-----------

        // Analyticsに飛ばす項目
        AdManager.Instance.GetInterstitialAdListener(AdCategory.interstitialResume).OnAdLeavingApplication += (category) => 
        {
            Debug.Log("Interstitial-resume clicked");
            AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADCL_INST_RT, new AnalyticsParameter[]{
                new AnalyticsParameter(ConstantValue.FBPARAM_DAY, "" + CommonData.day),
                });
        };
        AdManager.Instance.GetInterstitialAdListener(AdCategory.interstitialResume).OnAdOpening += (category) =>
        {
            Debug.Log("Interstitial-resume show");
            AnalyticsManager.Instance.LogEvent(ConstantValue.FBEVENT_ADSW_INST_RT, new AnalyticsParameter[]{
                new AnalyticsParameter(ConstantValue.FBPARAM_DAY, "" + CommonData.day),
                });
        };

        // インタースティシャル広告の貧乏ゆすり対策
        AdManager.Instance.GetInterstitialAdListener(AdCategory.interstitialResume).OnAdOpening += (category) =>
        {
            Debug.Log("Interstitial-resume open");
            // Example: a close at 10:00 and a new open at 10:01 gives 1 minute, under 2, so the
            // category is disabled; at 10:03 the gap is 3 minutes and it is enabled. Before any
            // close, timeInterstitial is DateTime.MinValue, so the gap is huge and the ad stays
            // enabled.
            TimeSpan time = DateTime.Now - CommonData.timeInterstitial;
            AdCategory[] categories = { AdCategory.interstitialResume };
            // インタースティシャルの広告の表示間隔
            if (time.TotalMinutes < 2)
            {
                AdManager.Instance.DisableAds(categories);
                // 無効の間は開かないので、表示間隔が過ぎたら有効に戻す
                AdManager.Instance.StartCoroutine(enableAdsLater(categories));
            }
            else
            {
                AdManager.Instance.EnableAds(categories);
            }
        };
        AdManager.Instance.GetInterstitialAdListener(AdCategory.interstitialResume).OnAdClosed += (category) =>
        {
            Debug.Log("Interstitial-resume open");
            CommonData.timeInterstitial = DateTime.Now;
        };
    }

    static IEnumerator enableAdsLater(AdCategory[] categories)
    {
        // Waits in real time, so pausing or time scale doesn't stretch the two minutes.
        yield return new WaitForSecondsRealtime(2 * 60);
        // Leaves the category off if the saved adRemoved flag was set during the wait.
        if (!CommonData.saveData.adRemoved)
        {
            AdManager.Instance.EnableAds(categories);
        }
    }
}
