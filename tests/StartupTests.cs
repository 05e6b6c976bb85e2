/*
 * Checks the lines boot logs as it starts each manager, the debug console rules, and the timing of
 * the resume interstitial. The ResumeShown prefix is tallied with Count to see how often that ad
 * opened.
 */
using System;
using Belravio;
using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
    const string ResumeShown = "event ad_show_interstitial_return";

    [Fact]
    public void BootStartsManagersWithSettingsAndHooksResumeInterstitial()
    {
        Assert.True(Has("[OneSignal stand-in] started, app id YOUR_ONESIGNAL_ANDROID_APP_ID"));
        Assert.True(Has("[AppsFlyer stand-in] started, dev key YOUR_APPSFLYER_DEV_KEY"));
        Assert.True(Has("[Firebase Analytics stand-in] started"));
        Assert.True(Has("[AdMob stand-in] started, app id YOUR_ADMOB_ANDROID_APP_ID"));
        // The five products match the five ids the shop tests price.
        Assert.True(Has("[Unity IAP stand-in] started with 5 products"));
        Assert.True(AudioConfig.Instance.CreateAudioListener);

        ResumeApp();
        Assert.True(Has(ResumeShown + " (day=0)"));

        // A leave-application notice from the resume listener logs a click event for that ad.
        AdManager.Instance.GetInterstitialAdListener(AdCategory.interstitialResume)
            .InvokeAdLeavingApplication(AdCategory.interstitialResume);
        Assert.True(Has("event ad_click_interstitial_return (day=0)"));
    }

    [Fact]
    public void ResumeInterstitialOpeningWithinTwoMinutesOfTheLastTurnsItOffForTwoMinutes()
    {
        // The last interstitial was three minutes ago, so the first resume shows the ad.
        CommonData.timeInterstitial = DateTime.Now - TimeSpan.FromMinutes(3);
        ResumeApp();
        Assert.Equal(1, Count(ResumeShown));

        // It closed just now, so the next one opens within two minutes and turns the category off.
        Wait(31f);
        ResumeApp();
        Assert.Equal(2, Count(ResumeShown));

        // Sixty-two seconds in, the category is still off, so the count stays at 2.
        Wait(31f);
        ResumeApp();
        Assert.Equal(2, Count(ResumeShown));

        // This brings the clock to 152 s, which is 121 s after the second ad turned the category
        // off, so the ad opens again.
        Wait(90f);
        ResumeApp();
        Assert.Equal(3, Count(ResumeShown));
    }

    [Fact]
    public void BootStartsDebugConsole()
    {
        Assert.True(SRDebug.IsInitialized);
        Assert.True(Has("SRDebug console initialised"));
    }

    [Fact]
    public void DebugConsoleStartsOnlyWhenEnabledAndAutoLoad()
    {
        // Reset undoes the console started at boot, so each OnLoad below starts from scratch.
        StandIn.Reset();
        SRDebugger.Settings.Instance.IsEnabled = false;
        SRDebugger.AutoInitialize.OnLoad();
        Assert.False(SRDebug.IsInitialized);

        SRDebugger.Settings.Instance.IsEnabled = true;
        SRDebugger.Settings.Instance.AutoLoad = false;
        SRDebugger.AutoInitialize.OnLoad();
        Assert.False(SRDebug.IsInitialized);

        SRDebugger.Settings.Instance.AutoLoad = true;
        SRDebugger.AutoInitialize.OnLoad();
        // The console starts only once IsEnabled and AutoLoad are both true.
        Assert.True(SRDebug.IsInitialized);
    }
}
