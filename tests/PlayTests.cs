/*
 * Plays stages of the booted game through the same clicks and board touches a player makes. It
 * then checks board panels, header counters, stars, dialogs, scene changes, logged analytics and
 * ad lines, and the save read back from disk. FlowTest holds the shared helpers: panel counts by
 * clone name, a cell's colour by raycast, following the guide hand, and a check that nothing
 * logged an exception. Stage solutions come from the hint moves stored in each stage file, and
 * Wait advances simulated time so flips, clear animations and dialogs finish before the checks.
 */
using System.Globalization;
using System.Linq;
using Belravio;
using UnityEngine;
using Xunit;

/// <summary> What the play, menu and shop tests share: the save on disk, the board, the guide hand, the resume ad. </summary>
public abstract class FlowTest : GameTest
{
    /// <summary> The panels of one model (PanelSquare / PanelTriangle) on the board. </summary>
    protected static int Panels(string model)
    {
        Transform board = Find("GameBoard").transform;
        // Counts only direct children of GameBoard whose name is the model plus the "(Clone)"
        // suffix Unity gives instantiated copies.
        return Enumerable.Range(0, board.childCount).Count(i => board.GetChild(i).name == model + "(Clone)");
    }

    protected static int Colour(int row, int col)
    {
        // Casts a ray along +z from the cell's world point and reads colorIdx from the first hit's
        // PanelController.
        return Physics.RaycastAll(Cell(row, col), Vector3.forward)[0].transform.GetComponent<PanelController>().colorIdx;
    }

    /// <summary> Taps the guide's hand on the colour button, then the one on the panel. </summary>
    protected static void FollowHand()
    {
        Click("Canvas/ColorButtonBase/FocusHand(Clone)");
        Wait(0.5f);
        StandIn.Touch(Find("GameBoard/FocusHand2D(Clone)").transform.position);
        Wait(1.5f);
    }

    /// <summary> The app goes to the background and back: true when the resume interstitial showed. </summary>
    protected bool ResumeAdShows()
    {
        // Compares counts before and after rather than checking for presence, since earlier
        // showings stay in the log.
        int before = Count("Interstitial interstitialResume shown");
        ResumeApp();
        return Count("Interstitial interstitialResume shown") > before;
    }

    protected void NoFault()
    {
        Assert.DoesNotContain(Logged, l => l.Contains("Exception"));
    }

    /// <summary> Waits for the clear animation, then presses Next. </summary>
    protected static void Next()
    {
        Wait(3f);
        Click("Canvas/NextButton");
        Wait(1.5f);
    }
}

public class PlayTests : FlowTest
{
    [Fact] // 7
    public void GameLaysOutTheStageLogsItAndShowsTheBanner()
    {
        Logged.Clear();
        OpenStage(1, 0);
        Assert.Equal("Game", StandIn.ActiveScene);
        Assert.True(Has("event play_stage (day=0, stage=Easy0)"));
        Assert.True(Has("banner banner shown at Bottom"));
        // The board has 24 × 18 = 432 cells; counting two triangles as one cell, squares plus half
        // the triangles must come to 432.
        Assert.Equal(24 * 18, Panels("PanelSquare") + Panels("PanelTriangle") / 2);
        Assert.True(Panels("PanelTriangle") > 0);
        // Buttons 0 to 3 are active and button 4 is not, so this stage uses four colours.
        Assert.True(Active("Canvas/ColorButtonBase/ColorButton3"));
        Assert.False(Active("Canvas/ColorButtonBase/ColorButton4"));
        Assert.Equal("3", Text("Canvas/Header/TotalCount"));
        // The hint label shows the starting count of 10.
        Assert.Equal("10", Text("Canvas/UIButtons/BtnHint/HintLabel"));
        NoFault();
    }

    [Fact]
    public void StageColoursAreReadWithADecimalPointWhateverTheLocale()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // "0.945" reads as 945 there
        OpenStage(0, 2);
        Assert.Equal(new Color(0.945f, 0.769f, 0.059f),
            Find("Canvas/ColorButtonBase/ColorButton0/inCircle").GetComponent<UnityEngine.UI.Image>().color);
    }

    [Fact]
    public void NoBannerOnTheTutorialStagesNorWhenAdsAreRemoved()
    {
        Logged.Clear();
        // Stage 0/1 is a tutorial stage, so the banner is hidden; setting adRemoved hides it on
        // stage 0/2 as well.
        OpenStage(0, 1);
        Assert.True(Has("banner banner hidden"));
        Assert.False(Has("banner banner shown"));
        CommonData.saveData.adRemoved = true;
        Logged.Clear();
        OpenStage(0, 2);
        Assert.True(Has("banner banner hidden"));
        Assert.False(Has("banner banner shown"));
    }

    [Fact] // 8
    public void FlipsMergeTrianglesClearTheStageAndSaveIt()
    {
        OpenStage(0, 2);
        // Stage 0/2 starts with 72 triangles, 36 cells' worth.
        Assert.Equal(72, Panels("PanelTriangle"));
        // Colour 0 touched at the bottom-left cell reaches (16,17) but leaves (14,0) at colour 1.
        Move(0, 23, 0);
        Assert.Equal(0, Colour(23, 0));
        Assert.Equal(0, Colour(16, 17));
        Assert.Equal(1, Colour(14, 0));
        Assert.Equal("1", Text("Canvas/Header/StepCount"));
        // The second move finishes the stage; after the 3-second wait every triangle pair has
        // merged, leaving 432 squares.
        Move(0, 14, 0);
        Wait(3f);
        Assert.Equal(0, Panels("PanelTriangle"));
        Assert.Equal(24 * 18, Panels("PanelSquare"));
        Assert.True(Has("event clear_stage (day=0, stage=Simple2, time="));
        // Stage index 2 is shown as "Stage 3".
        Assert.Equal("Stage 3", Text("Canvas/TxtClearStage"));
        Assert.True(Active("Canvas/StarGot0") && Active("Canvas/StarGot2") && Active("Canvas/NextButton"));
        CommonData.SaveData saved = Saved();
        Assert.True(saved.stageCleared[0, 2]);
        Assert.Equal(3, saved.stageStars[0, 2]);
        // Clearing stage 2 unlocks stages 3 and 4 but not 5, and the pack stays incomplete.
        Assert.False(saved.stageLocked[0, 3] || saved.stageLocked[0, 4]);
        Assert.True(saved.stageLocked[0, 5]);
        Assert.False(saved.packCompleted[0]);
        NoFault();
    }

    // Stage 1/2 is rings of colours 0,1,2,3 round a centre of 0: the centre alone flips between 0 and 3 for ever.
    static void WasteMoves(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Even passes pick colour 3 and odd ones colour 0, starting from a centre of 0, so
            // every move changes the centre and counts as a step.
            Move(i % 2 == 0 ? 3 : 0, 10, 8);
        }
    }

    [Fact]
    public void StarsAreLostPastTheParAndATapOnThePickedColourIsNoStep()
    {
        OpenStage(1, 2);
        // Colour 0 touched on a centre that is already 0 changes nothing, so the counter stays at
        // 0.
        Move(0, 10, 8);
        Assert.Equal("0", Text("Canvas/Header/StepCount"));
        // Four wasted steps cost StarMark0; the fifth costs StarMark1.
        WasteMoves(4);
        Assert.False(Active("Canvas/Header/StarMark0"));
        Assert.True(Active("Canvas/Header/StarMark1"));
        WasteMoves(1);
        Assert.False(Active("Canvas/Header/StarMark1"));
        Solve(1, 2);
        Wait(3f);
        // Five wasted steps plus the hint moves end at 8, leaving one star and the "Fair" label.
        Assert.Equal("8", Text("Canvas/Header/StepCount"));
        Assert.Equal(1, Saved().stageStars[1, 2]);
        Assert.Equal("Fair", Text("Canvas/AnimCongraturations/Text_SuccessTextFlash"));
        Assert.True(Active("Canvas/StarLost0") && Active("Canvas/StarLost1") && Active("Canvas/StarGot2"));
    }

    [Fact]
    public void TheFortiethClearCompletesThePackAndNextGoesOnToTheNextPack()
    {
        // Stages 0 to 38 are marked cleared, so clearing stage 39 is the pack's fortieth clear.
        for (int i = 0; i < 39; i++)
        {
            CommonData.saveData.stageCleared[0, i] = true;
        }
        OpenStage(0, 39);
        Solve(0, 39);
        Assert.True(Saved().packCompleted[0]);
        Next();
        Assert.True(Has("Interstitial interstitialNext shown"));
        // Next from the last stage of pack 0 shows an interstitial and goes to stage 0 of pack 1.
        Assert.Equal((1, 0), (CommonData.saveData.currentPack, CommonData.saveData.currentStage));
        Assert.True(Has("event play_stage (day=0, stage=Easy0)"));
        NoFault();
    }

    [Fact] // 9
    public void UndoSplitsMergedPanelsAgainAndRestartPutsTheBoardBack()
    {
        OpenStage(0, 2);
        Move(0, 14, 0);
        // The (14,0) flip merges half the triangles, 72 down to 36; Undo splits them back.
        Assert.Equal(36, Panels("PanelTriangle"));
        Click("Canvas/UIButtons/BtnUndo");
        Wait(1f);
        Assert.Equal(72, Panels("PanelTriangle"));
        Assert.Equal(1, Colour(14, 0));
        Assert.Equal("0", Text("Canvas/Header/StepCount"));
        Move(1, 0, 0);
        Move(0, 0, 0);
        Click("Canvas/UIButtons/BtnRestart");
        Wait(1f);
        Assert.Equal(72, Panels("PanelTriangle"));
        // Restart brings back the starting colours: 0 in the top row, 1 at row 14 and 2 in the
        // bottom row.
        Assert.Equal((0, 1, 2), (Colour(0, 0), Colour(14, 0), Colour(23, 0)));
        Assert.Equal("0", Text("Canvas/Header/StepCount"));
        NoFault();
    }

    [Fact]
    public void UndoGivesBackTheStarsLostPastThePar()
    {
        OpenStage(1, 2);
        // Six wasted steps cost both header stars. Undoing back to 5, 4 and 3 steps brings
        // StarMark1 back at 4 and StarMark0 at 3.
        WasteMoves(6);
        Click("Canvas/UIButtons/BtnUndo");
        Wait(1f);
        Assert.False(Active("Canvas/Header/StarMark1"));
        Click("Canvas/UIButtons/BtnUndo");
        Wait(1f);
        Assert.True(Active("Canvas/Header/StarMark1"));
        Assert.False(Active("Canvas/Header/StarMark0"));
        Click("Canvas/UIButtons/BtnUndo");
        Wait(1f);
        Assert.True(Active("Canvas/Header/StarMark0"));
        Assert.Equal("3", Text("Canvas/Header/StepCount"));
    }

    [Fact] // 10
    public void HintUsesOneAndItsHandGuidesTheMove()
    {
        OpenStage(1, 0);
        // One move puts the counter at 1; the checks after the hint's wait show that using a hint
        // takes it back to 0.
        Move(3, 0, 0);
        Assert.Equal("1", Text("Canvas/Header/StepCount"));
        Click("Canvas/UIButtons/BtnHint");
        // Each hint press takes one from the count of 10: 9 here, 8 after the second press.
        Assert.Equal("9", Text("Canvas/UIButtons/BtnHint/HintLabel"));
        Assert.True(Has("event use_hint (day=0, stage=Easy0)"));
        Wait(1.5f);
        Assert.Equal("0", Text("Canvas/Header/StepCount"));
        FollowHand();
        Assert.Equal(1, Colour(23, 0));
        Assert.Equal("1", Text("Canvas/Header/StepCount"));
        Assert.False(Active("Canvas/ColorButtonBase/FocusHand(Clone)") || Active("GameBoard/FocusHand2D(Clone)"));
        Click("Canvas/UIButtons/BtnHint");
        Wait(0.5f);
        FollowHand();
        Assert.Equal(2, Colour(23, 0));
        Assert.Equal("2", Text("Canvas/Header/StepCount"));
        Assert.Equal(8, CommonData.saveData.numHint);
        NoFault();
    }

    [Fact]
    public void WithoutHintsTheShopOpensAndTheHintLabelStopsAt99Plus()
    {
        CommonData.saveData.numHint = 0;
        OpenStage(1, 0);
        // With no hints left, the button opens the shop, spends nothing and logs no use_hint.
        Click("Canvas/UIButtons/BtnHint");
        Assert.True(Active("Canvas/ShopDialog(Clone)"));
        Assert.False(Has("use_hint"));
        Assert.Equal(0, CommonData.saveData.numHint);
        CommonData.saveData.numHint = 100;
        OpenStage(1, 0);
        // A count over 99 shows as "99+"; using one hint leaves 99, which is shown as it is.
        Assert.Equal("99+", Text("Canvas/UIButtons/BtnHint/HintLabel"));
        Click("Canvas/UIButtons/BtnHint");
        Assert.Equal("99", Text("Canvas/UIButtons/BtnHint/HintLabel"));
    }

    [Fact]
    public void TutorialStagesGuideByThemselvesForFree()
    {
        OpenStage(0, 1);
        Assert.Equal(LocalizationManager.Instance.GetText("tutorial_dialog_text1"), Text("Canvas/TutorialMessage/Text"));
        Assert.True(Active("Canvas/TutorialMessage"));
        FollowHand();
        // The two guided moves clear stage 0/1 without spending a hint, so numHint stays at 10.
        FollowHand();
        Wait(3f);
        Assert.True(Saved().stageCleared[0, 1]);
        Assert.Equal(10, Saved().numHint);
        Assert.False(Has("use_hint"));
    }

    [Fact] // 11
    public void NextShowsAnInterstitialThenTheNextStageAndBackGoesToTheStages()
    {
        OpenStage(1, 0);
        Solve(1, 0);
        Next();
        Assert.True(Has("event ad_show_interstitial_stage_clear (day=0, stage=Easy0)"));
        Assert.True(Has("Interstitial interstitialNext closed"));
        // CommonData.timeInterstitial is expected to hold a time within the last minute once the
        // interstitial has shown.
        Assert.True((System.DateTime.Now - CommonData.timeInterstitial).TotalMinutes < 1);
        Assert.Equal((1, 1), (CommonData.saveData.currentPack, CommonData.saveData.currentStage));
        Assert.True(Has("event play_stage (day=0, stage=Easy1)"));
        Click("Canvas/Header/BtnBack");
        Wait(0.1f);
        Assert.Equal("Stage", StandIn.ActiveScene);
        NoFault();
    }

    [Fact]
    public void NoInterstitialOnTheFirstFourStagesWithinTwoMinutesOrWithoutAds()
    {
        OpenStage(0, 2);
        Solve(0, 2);
        Next();
        Assert.Equal(3, CommonData.saveData.currentStage);
        // Stage 0/2 is among the first four, so no ad shows. A fresh timeInterstitial then blocks
        // the ad within two minutes. Finally MinValue lifts the time rule, and adRemoved alone
        // blocks it.
        CommonData.timeInterstitial = System.DateTime.Now;
        OpenStage(1, 0);
        Solve(1, 0);
        Next();
        Assert.Equal(1, CommonData.saveData.currentStage);
        CommonData.timeInterstitial = System.DateTime.MinValue;
        CommonData.saveData.adRemoved = true;
        OpenStage(1, 1);
        Solve(1, 1);
        Next();
        Assert.Equal(2, CommonData.saveData.currentStage);
        Assert.False(Has("Interstitial interstitialNext shown"));
    }

    [Fact]
    public void HintStagesGiveAFreeHintOnNext()
    {
        OpenStage(0, 3);
        Solve(0, 3);
        Next();
        Assert.True(Active("Canvas/HintDialog(Clone)"));
        // Next on stage 0/3 gives one free hint, 10 to 11, which is on disk before the dialog is
        // closed.
        Assert.Equal(11, Saved().numHint);
        Click("Canvas/HintDialog(Clone)/DialogOKButton");
        Wait(1.5f);
        Assert.Equal((0, 4), (CommonData.saveData.currentPack, CommonData.saveData.currentStage));
        Assert.False(Has("Interstitial interstitialNext shown"));
    }

    [Fact]
    public void NextOnTheLastStageOfTheLastPackGoesToThePackScreen()
    {
        OpenStage(4, 1);
        Solve(4, 1);
        CommonData.saveData.currentStage = 39; // stage 39 of the last pack is not shipped: this cleared board stands in
        Next();
        Assert.Equal("Pack", StandIn.ActiveScene);
    }

    [Fact] // 12
    public void ReviewAfterStageTenSavesItOpensTheStoreAndGoesOn()
    {
        // Stage index 9 is the tenth stage; the ReviewDialog appears after Next on it.
        OpenStage(0, 9);
        Solve(0, 9);
        Next();
        Assert.True(Active("Canvas/ReviewDialog(Clone)"));
        Click("Canvas/ReviewDialog(Clone)/DialogOKButton");
        Wait(1f);
        Assert.True(Saved().reviewed);
        // OK saves reviewed, opens the Android store URL and goes on to stage 10 in the Game
        // scene.
        Assert.True(Has("OpenURL " + ConstantValue.REVIEW_URL_ANDROID));
        Assert.Equal(10, CommonData.saveData.currentStage);
        Assert.Equal("Game", StandIn.ActiveScene);
    }

    [Fact]
    public void ClosingTheReviewTakesTheInterstitialRuleAndNoReviewOnceReviewed()
    {
        OpenStage(0, 9);
        Solve(0, 9);
        Next();
        // Closing the dialog falls back to the interstitial rule and logs its event for Simple9,
        // pack 0 being named Simple.
        Click("Canvas/ReviewDialog(Clone)/DialogCloseButton");
        Wait(1f);
        Assert.True(Has("event ad_show_interstitial_stage_clear (day=0, stage=Simple9)"));
        Assert.Equal(10, CommonData.saveData.currentStage);
        Assert.False(Saved().reviewed);
        CommonData.saveData.reviewed = true;
        OpenStage(0, 9);
        Solve(0, 9);
        Next();
        // With reviewed already true, Next goes straight on and no dialog is created.
        Assert.Null(Find("Canvas/ReviewDialog(Clone)"));
        Assert.Equal(10, CommonData.saveData.currentStage);
    }
}
