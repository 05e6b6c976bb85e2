/*
 * Drives the pack and stage selection screens by clicking their buttons, after setting cleared,
 * locked, completed and star flags directly in the in-memory save. Each test checks the counts,
 * icons and labels the screen builds from those flags, that locked entries can't be opened, and
 * the scene changes that Play, an entry and Back cause.
 */
using UnityEngine;
using Xunit;

public class MenuTests : FlowTest
{
    const string Packs = "Canvas/PackButtonBoard/PackButton(Clone)#";
    const string Stages = "Canvas/StageButtonBoard/StageButton(Clone)#";

    [Fact] // 5
    public void PackScreenShowsEachPackOpensItsStagesAndGoesBack()
    {
        CommonData.SaveData save = CommonData.saveData;
        // Pack 0 gets 1 clear and pack 1 gets 2; pack 2 gets all 40 and is completed; pack 3 is
        // locked. The total shown is therefore 1 + 2 + 40 = 43.
        save.stageCleared[0, 0] = save.stageCleared[1, 0] = save.stageCleared[1, 5] = true;
        for (int i = 0; i < 40; i++)
        {
            save.stageCleared[2, i] = true;
        }
        save.packCompleted[2] = true;
        save.packLocked[3] = true;
        Click("Canvas/BtnPlay");
        Assert.Equal("Pack", StandIn.ActiveScene);
        Assert.Equal("2", Text(Packs + "1/PackStatus/Cleared"));
        Assert.Equal("40", Text(Packs + "1/PackStatus/Total"));
        Assert.True(Active(Packs + "2/IconCrown"));
        Assert.False(Active(Packs + "1/IconCrown"));
        Assert.True(Active(Packs + "3/IconLock"));
        Assert.False(Active(Packs + "3/PackStatus"));
        Assert.Equal("43", Text("Canvas/TextTotalClear"));
        // A locked pack's button leaves the scene unchanged.
        Click(Packs + "3");
        Assert.Equal("Pack", StandIn.ActiveScene);
        Click(Packs + "1");
        Assert.Equal("Stage", StandIn.ActiveScene);
        Assert.Equal(1, CommonData.saveData.currentPack);
        // Back goes from Stage to Pack, then from Pack to Main.
        Click("Canvas/BtnBack");
        Click("Canvas/BtnBack");
        Assert.Equal("Main", StandIn.ActiveScene);
        NoFault();
    }

    [Fact] // 6
    public void StageScreenShowsEachStageOpensTheGameAndGoesBack()
    {
        CommonData.SaveData save = CommonData.saveData;
        save.currentPack = 1;
        save.stageCleared[1, 0] = true;
        save.stageStars[1, 0] = 2;
        save.stageCleared[1, 11] = true;
        save.stageLocked[1, 11] = false;
        StandIn.LoadScene("Stage");
        Assert.Equal("Easy", Text("Canvas/PackName"));
        Assert.Equal("2", Text("Canvas/TextTotalClear"));
        // Stage numbers are shown counted from 1, so index 0 reads "1" and index 3 reads "4".
        Assert.Equal("1", Text(Stages + "0/Text_Done"));
        Assert.True(Active(Stages + "0/UI_ClearStar2"));
        Assert.False(Active(Stages + "0/UI_ClearStar3"));
        Assert.Equal("2", Text(Stages + "1/Text_Open"));
        Assert.True(Active(Stages + "1/OpenedCircle"));
        Assert.Equal("4", Text(Stages + "3/Text_Locked"));
        // StandIn.Click returns false when there is no active button at the path, so the locked
        // stage can't be opened.
        Assert.False(StandIn.Click(Stages + "3/BaseCircle"));
        // The hint badge shows on the locked stage 3, but not on the cleared stage 11 nor on the
        // open stage 2.
        Assert.True(Active(Stages + "3/HintStageBatch"));
        Assert.False(Active(Stages + "11/HintStageBatch"));
        Assert.False(Active(Stages + "2/HintStageBatch"));
        Click(Stages + "0/BaseCircle");
        Assert.Equal(("Game", 0), (StandIn.ActiveScene, CommonData.saveData.currentStage));
        StandIn.LoadScene("Stage");
        Click(Stages + "2/OpenedCircle");
        Assert.Equal(("Game", 2), (StandIn.ActiveScene, CommonData.saveData.currentStage));
        StandIn.LoadScene("Stage");
        Click("Canvas/BtnBack");
        Assert.Equal("Pack", StandIn.ActiveScene);
        NoFault();
    }
}
