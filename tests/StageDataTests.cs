/*
 * Checks that playing out each shipped stage clears it with three stars. ShippedStages lists every
 * .txt file under Resources/StageData/1.1.0 and reads the pack from the folder name and the stage
 * from the file name. A non-numeric name therefore throws during test discovery.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageDataTests : FlowTest
{
    public static IEnumerable<object[]> ShippedStages()
    {
        string root = Path.Combine(AppContext.BaseDirectory, "Resources", "StageData", "1.1.0");
        return Directory.GetFiles(root, "*.txt", SearchOption.AllDirectories)
            .Select(f => new object[] { int.Parse(Path.GetFileName(Path.GetDirectoryName(f))), int.Parse(Path.GetFileNameWithoutExtension(f)) });
    }

    [Theory]
    [MemberData(nameof(ShippedStages))]
    public void HintMovesClearTheStage(int pack, int stage)
    {
        OpenStage(pack, stage);
        // Pack 0, stages 0 and 1 are the tutorials.
        if (pack == 0 && stage <= 1)
        {
            // The tutorials guide every hint move by themselves: the hand's colour, then its panel.
            Hints(pack, stage).ForEach(h => FollowHand());
        }
        else
        {
            // All other stages are played straight from their hint moves.
            Solve(pack, stage);
        }
        // Three seconds let the clear sequence save its result and show the next button.
        Wait(3f);
        Assert.True(CommonData.saveData.stageCleared[pack, stage]);
        Assert.Equal(3, CommonData.saveData.stageStars[pack, stage]);
        Assert.True(Active("Canvas/NextButton"));
        NoFault();
    }
}
