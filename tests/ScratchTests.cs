using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchTests : GameTest
{
    readonly ITestOutputHelper output;
    public ScratchTests(ITestOutputHelper o) { output = o; }

    void Dump() { foreach (var l in Logged) output.WriteLine(l.Length > 300 ? l.Substring(0, 300) : l); }

    [Fact]
    public void Tutorial()
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();
        Click("Canvas/BtnPlay");
        Wait(1.5f);
        output.WriteLine("scene " + StandIn.ActiveScene + " tut " + Active("Canvas/TutorialMessage") + " " + Text("Canvas/TutorialMessage/Text"));
        output.WriteLine("hand " + Active("Canvas/ColorButtonBase/FocusHand(Clone)"));
        Click("Canvas/ColorButtonBase/FocusHand(Clone)");
        Wait(0.5f);
        var h = Find("GameBoard/FocusHand2D(Clone)");
        output.WriteLine("hand2d " + Active("GameBoard/FocusHand2D(Clone)") + " " + h.transform.position);
        StandIn.Touch(h.transform.position);
        Wait(4f);
        output.WriteLine("clear " + Active("Canvas/TxtClearStage") + " " + Text("Canvas/TxtClearStage") + " next " + Active("Canvas/NextButton") + " " + Find("Canvas/NextButton").transform.localPosition);
        Click("Canvas/NextButton");
        Wait(1.5f);
        output.WriteLine("stage " + CommonData.saveData.currentStage + " " + sw.ElapsedMilliseconds);
        Dump();
    }
}
