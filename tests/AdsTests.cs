/*
 * Exercises the ad and analytics managers of a booted game by calling them directly and counting
 * the lines their modules log, which the GameTest base records. The banner test checks that
 * DisableAds and EnableAds hide and re-show a category. The interstitial and rewarded tests need
 * one StandIn.Step before their close callbacks run. The resume test drives pause, unpause and
 * simulated time through StandIn.
 */
using System.Collections.Generic;
using Belravio;
using UnityEngine;
using Xunit;

public class AdsTests : GameTest
{
    /// <summary>
    /// Prefix the ad module writes before each line it logs; every ad assertion in this class
    /// matches text that starts with it.
    /// </summary>
    const string Ad = "[AdMob stand-in] ";
    static AdManager Ads => AdManager.Instance;

    [Fact]
    public void BannerFollowsShowHidePositionAndCategorySwitch()
    {
        Ads.HideBannerAd(AdCategory.banner);
        Assert.True(Has(Ad + "banner banner hidden"));

        Ads.SetBannerAdPosition(AdCategory.banner, BannerAdPosition.Top);
        Ads.ShowBannerAd(AdCategory.banner);
        Assert.True(Has(Ad + "banner banner shown at Top"));

        // Disabling a category hides a banner that is showing, so the hidden line now appears
        // twice, and a ShowBannerAd while disabled logs nothing new.
        Ads.DisableAds(new[] { AdCategory.banner });
        Assert.Equal(2, Count(Ad + "banner banner hidden"));
        Ads.ShowBannerAd(AdCategory.banner);
        Assert.Equal(1, Count(Ad + "banner banner shown at Top"));

        // Re-enabling shows the banner again at the Top position set earlier, with no further
        // ShowBannerAd call.
        Ads.EnableAds(new[] { AdCategory.banner });
        Assert.Equal(2, Count(Ad + "banner banner shown at Top"));
    }

    [Fact]
    public void InterstitialCallsBackOnCloseAndDisabledCategoryIsNotShown()
    {
        var closed = new List<(AdCategory, bool)>();
        Ads.ShowInterstitial(AdCategory.interstitialNext, (c, shown) => closed.Add((c, shown)));
        // The close callback is not called at once; it arrives only after one frame passes.
        Assert.Empty(closed);
        StandIn.Step();
        Assert.Equal((AdCategory.interstitialNext, true), Assert.Single(closed));

        Ads.DisableAds(new[] { AdCategory.interstitialNext });
        // A disabled category reports (category, false) straight away, with no frame step and no
        // new shown line.
        Ads.ShowInterstitial(AdCategory.interstitialNext, (c, shown) => closed.Add((c, shown)));
        Assert.Equal((AdCategory.interstitialNext, false), closed[1]);
        Assert.Equal(1, Count(Ad + "Interstitial interstitialNext shown"));

        // It was loaded again after it closed.
        Ads.EnableAds(new[] { AdCategory.interstitialNext });
        Ads.ShowInterstitial(AdCategory.interstitialNext, null);
        Assert.Equal(2, Count(Ad + "Interstitial interstitialNext shown"));
    }

    [Fact]
    public void RewardedVideoRewardsThroughListenerAndCallback()
    {
        int rewards = 0;
        Ads.GetRewardBasedVideoAdListener(AdCategory.reward).OnAdRewarded += c => rewards++;
        (AdCategory, bool, bool)? closed = null;
        Ads.ShowRewardBasedVideoAd(AdCategory.reward, (c, shown, rewarded) => closed = (c, shown, rewarded));
        StandIn.Step();

        Assert.Equal(1, rewards);
        Assert.Equal((AdCategory.reward, true, true), closed);
    }

    [Fact]
    public void ResumeInterstitialShowsOnResumeAtMostOncePerInterval()
    {
        const string Shown = Ad + "Interstitial interstitialResume shown";
        StandIn.SetPaused(true);
        // While the app is paused, no resume interstitial shows however long time runs.
        Wait(1f);
        Assert.Equal(0, Count(Shown));

        StandIn.SetPaused(false);
        Wait(1f);
        Assert.Equal(1, Count(Shown));

        Wait(20f); // MinIntervalTimeSec is 30
        // The first showing came within a second of unpausing, so this resume is about 21 seconds
        // later and is refused; after 10 more seconds it is about 31.5 seconds later and the next
        // resume shows.
        ResumeApp();
        Assert.Equal(1, Count(Shown));

        Wait(10f);
        ResumeApp();
        Assert.Equal(2, Count(Shown));
    }

    [Fact]
    public void AnalyticsHandsEventWithParametersToModule()
    {
        AnalyticsManager.Instance.LogEvent("test_event", new AnalyticsParameter("name", "x"), new AnalyticsParameter("count", 5));
        Assert.True(Has("[Firebase Analytics stand-in] event test_event (name=x, count=5)"));
    }
}
