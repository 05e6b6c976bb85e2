/*
 * Checks the title scene: its bottom banner, the boards it cycles on GameBoard every 5 s, where
 * its buttons lead, and what changes once ads are removed. BoardPanels rebuilds from each
 * TopAnimation text asset the child count GameBoard should hold, so each board can be compared
 * after every 5 s step.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests : FlowTest
{
    /// <summary> The panels of title board i: one a square, two a triangle cell, and the two side boards. </summary>
    static int BoardPanels(int i)
    {
        string[] lines = ((TextAsset)Resources.Load("TopAnimation/" + i)).text.Split('\n');
        // The first field of the first line gives how many colour lines to skip before the 24 cell
        // lines.
        int colours = int.Parse(lines[0].Split(',')[0]);
        int cells = lines.Skip(colours + 1).Take(24).SelectMany(l => l.Split(',')).Sum(c => c[0] == '5' ? 1 : 2);
        // The two side boards add 2 × 24 × 18 = 864 panels.
        return cells + 2 * 24 * 18;
    }

    static int OnBoard()
    {
        return Find("GameBoard").transform.childCount;
    }

    [Fact] // 4
    public void TitleShowsTheBannerLoopsItsBoardsAndWiresItsButtons()
    {
        Assert.True(Has("banner banner shown at Bottom"));
        Assert.Equal(BoardPanels(0), OnBoard());
        Wait(5f);
        Assert.Equal(BoardPanels(1), OnBoard());
        Wait(5f);
        Assert.Equal(BoardPanels(2), OnBoard());
        Wait(5f);
        // Three steps of 5 s wrap back to board 0.
        Assert.Equal(BoardPanels(0), OnBoard());

        Click("Canvas/BtnContact");
        Assert.True(Has("OpenURL " + ConstantValue.EMAIL_ANDROID));
        Click("Canvas/Recommend/Tab");
        Assert.False(Active("Canvas/Recommend/Badge"));
        Assert.True(Saved().recommendShown);
        Click("Canvas/BtnShop");
        Assert.True(Active("Canvas/ShopDialog(Clone)"));
        Click("Canvas/ShopDialog(Clone)/Button");
        Click("Canvas/BtnPlay");
        Assert.Equal(("Game", 0, 0), (StandIn.ActiveScene, CommonData.saveData.currentPack, CommonData.saveData.currentStage));
        NoFault();
    }

    [Fact]
    public void TitleBoardsAreReadWithADecimalPointWhateverTheLocale()
    {
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR"); // "0.906" does not read there
        Wait(5f);
        Assert.Equal(BoardPanels(1), OnBoard());
        NoFault();
    }

    [Fact]
    public void PlayOpensThePacksOnceTheFirstStageIsCleared()
    {
        // Once stage (0, 0) is cleared, Play leads to the Pack scene instead of Game.
        CommonData.saveData.stageCleared[0, 0] = true;
        Click("Canvas/BtnPlay");
        Assert.Equal("Pack", StandIn.ActiveScene);
    }

    [Fact]
    public void WithAdsRemovedTheTitleHidesTheBannerAndTheResumeAd()
    {
        Assert.True(ResumeAdShows());
        CommonData.saveData.adRemoved = true;
        // The flag is saved and Main is reloaded, so the title reads ads as removed when it
        // starts.
        CommonData.Save();
        // The log is cleared before the reload, so "banner shown" cannot match a line from the
        // first load.
        Logged.Clear();
        StandIn.LoadScene("Main");
        Wait(31f);
        Assert.True(Has("banner banner hidden"));
        Assert.False(Has("banner banner shown"));
        Assert.False(ResumeAdShows());
    }
}
