/*
 * Drives the shop dialog by clicking through its hierarchy paths, then checks the log, the saved
 * data, the price labels and the hint dialog that results. PayingStore is the store that
 * IAPManager.Initialize<PayingStore>() installs. Its Purchase raises PurchaseCompleted for the
 * same id before returning, so a buy click credits the purchase within that click. Tests that skip
 * it expect empty price labels and a "not paid" log line instead. Hint counts follow from a
 * starting total of 10: one video gives 11, and fifteen bought gives 25.
 */
using System;
using System.Collections.Generic;
using Belravio;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary> A store that has prices and pays every purchase at once. </summary>
public class PayingStore : IIAPModule
{
    /// <summary>
    /// GetMetadata indexes this table directly, so an id other than these five throws
    /// KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<string, string> Prices = new Dictionary<string, string>
    {
        { "com.gamestart.erase.hint3", "$0.99" }, { "com.gamestart.erase.hint15", "$2.99" },
        { "com.gamestart.erase.hint30", "$4.99" }, { "com.gamestart.erase.hint63", "$8.99" },
        { "com.gamestart.erase.adsblock", "$3.99" },
    };

    public event Action<string, PurchaseEventArgs> PurchaseCompleted;
#pragma warning disable 0067
    public event Action<string, string> PurchaseFailed;
#pragma warning restore 0067

    /// <summary>
    /// The product list is ignored, so labels show only the strings in Prices.
    /// </summary>
    public void Initialize(IList<AppConfig.IAPProductConfig> products)
    {
    }

    public IAPMetadata GetMetadata(string productId)
    {
        return new IAPMetadata { LocalizedPriceString = Prices[productId] };
    }

    public void Purchase(string productId)
    {
        // The event is raised inside the call, which lets each test assert on saved hints right
        // after its click.
        PurchaseCompleted?.Invoke(productId, new PurchaseEventArgs(productId));
    }
}

public class ShopTests : FlowTest
{
    /// <summary>
    /// These are the paths of the instantiated dialog clones; each test appends the child names.
    /// </summary>
    const string Shop = "Canvas/ShopDialog(Clone)/";
    const string Dialog = "Canvas/HintDialog(Clone)/";

    static string Localized(string key)
    {
        return LocalizationManager.Instance.GetText(key);
    }

    [Fact] // 13
    public void ShopOpensOverTheBoardSellsGivesAVideoHintAndCloses()
    {
        Click("Canvas/BtnShop");
        Assert.False(Active("GameBoard"));
        Assert.False(Active(Shop + "btnRestore"));
        Assert.Equal("", Text(Shop + "Hint3Container/BuyHints/Price"));
        // While the shop is open, no resume ad shows; after the shop closes it shows again.
        Assert.False(ResumeAdShows());
        Click(Shop + "Hint3Container/BuyHints");
        Assert.True(Has("purchase of com.gamestart.erase.hint3 not paid"));
        Assert.Null(Find("Canvas/HintDialog(Clone)"));
        Click(Shop + "Hint1Container/PlayAds");
        // Half a second lets the reward video finish, so both its begin and watched events are
        // logged.
        Wait(0.5f);
        Assert.True(Has("event ad_begin_reward_movie_hint (day=0, stage=Simple0)"));
        Assert.True(Has("event ad_watched_reward_movie_hint (day=0, stage=Simple0)"));
        // The 10 starting hints plus 1 from the video gives 11.
        Assert.Equal(11, Saved().numHint);
        Assert.Equal(Localized("hintget_dialog_title"), Text(Dialog + "DialogTitle"));
        Click(Shop + "Button");
        Assert.Null(Find("Canvas/ShopDialog(Clone)"));
        Assert.True(Active("GameBoard"));
        Assert.True(ResumeAdShows());
        NoFault();
    }

    [Fact]
    public void ShopSellsNoAdRemovalOnceAdsAreRemoved()
    {
        // With ads already removed before the shop opens, the ad-removal button cannot be clicked,
        // but the hint buttons still can.
        CommonData.saveData.adRemoved = true;
        Click("Canvas/BtnShop");
        Assert.False(StandIn.Click(Shop + "AdBlock/BuyAdBlock"));
        Assert.True(StandIn.Click(Shop + "Hint3Container/BuyHints"));
    }

    [Fact] // 14
    public void PaidPurchasesAddHintsOrRemoveTheAds()
    {
        // The store is installed before the shop opens, so the price labels read its strings.
        IAPManager.Initialize<PayingStore>();
        Click("Canvas/BtnShop");
        Assert.Equal("$2.99", Text(Shop + "Hint15Container/BuyHints/Price"));
        Assert.Equal("$3.99", Text(Shop + "AdBlock/BuyAdBlock/Price"));
        Click(Shop + "Hint15Container/BuyHints");
        // The 10 starting hints plus the 15 bought gives 25.
        Assert.Equal(25, Saved().numHint);
        Assert.Equal(Localized("hintbuy_dialog_title"), Text(Dialog + "DialogTitle"));
        Click(Dialog + "DialogOKButton");
        Wait(1f);
        // The log is cleared after the dialog closes, so the banner check below sees only lines
        // from the ad-removal purchase.
        Logged.Clear();
        Click(Shop + "AdBlock/BuyAdBlock");
        Assert.Equal(Localized("adblkbuy_dialog_title"), Text(Dialog + "DialogTitle"));
        Assert.True(Saved().adRemoved);
        Assert.True(Has("banner banner hidden"));
        // Buying ad removal also stops the resume interstitial.
        Assert.False(ResumeAdShows());
        NoFault();
    }

    [Fact] // 15
    public void DialogOkInTheGameTakesTheInterstitialRuleThenTheNextStage()
    {
        IAPManager.Initialize<PayingStore>();
        // Starting with zero hints makes the label read exactly the 3 bought.
        CommonData.saveData.numHint = 0;
        OpenStage(1, 0);
        Click("Canvas/UIButtons/BtnHint");
        Click(Shop + "Hint3Container/BuyHints");
        Assert.True(Active("Canvas/Shade"));
        Click(Dialog + "DialogOKButton");
        // This wait covers the stage-clear interstitial and the move from stage (1, 0) to (1, 1).
        Wait(1.5f);
        Assert.True(Has("event ad_show_interstitial_stage_clear (day=0, stage=Easy0)"));
        Assert.Equal((1, 1), (CommonData.saveData.currentPack, CommonData.saveData.currentStage));
        Assert.Equal("3", Text("Canvas/UIButtons/BtnHint/HintLabel"));
        Assert.Equal(3, Saved().numHint);
        NoFault();
    }

    [Fact]
    public void HintDialogClosesOnTheTitleWithoutAGameScene()
    {
        Click("Canvas/BtnShop");
        Click(Shop + "Hint1Container/PlayAds");
        Wait(0.5f);
        Click(Dialog + "DialogOKButton");
        Wait(1f);
        Assert.Null(Find("Canvas/HintDialog(Clone)"));
        Assert.False(Active("Canvas/ShopShade"));
        // On the title screen, OK closes the dialog and its shade, and the active scene stays
        // Main.
        Assert.Equal("Main", StandIn.ActiveScene);
        NoFault();
    }
}
