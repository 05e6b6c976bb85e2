using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game and the engine stand-in keep static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start program does, in a save folder of its own, and records what the
/// game logs (the service stand-ins print what reaches them).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Logged = new List<string>();
    readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveFolder);
        // Nothing listens there: the recommend list's download fails at once unless a test serves it.
        Environment.SetEnvironmentVariable("WEB_REQUEST_HOST", "127.0.0.1:9");
        StandIn.Reset();
        CommonData.day = 0;
        GameSceneControllerWrapper.canTouchPanelLarge = true;
        GameSceneControllerWrapper.navigating = false;
        GameSceneController.showHintdialog = false;
        GameSceneController.showReviewdialog = false;
        Application.logMessageReceived += Record;
        Host.Boot();
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= Record;
        StandIn.Reset();
        Directory.Delete(saveFolder, true);
    }

    void Record(string text, string stackTrace, LogType type)
    {
        Logged.Add(text);
    }

    protected bool Has(string text)
    {
        return Logged.Any(l => l.Contains(text));
    }

    protected int Count(string text)
    {
        return Logged.Count(l => l.Contains(text));
    }

    protected static void Wait(float seconds)
    {
        StandIn.Run(seconds);
    }

    /// <summary> The app goes to the background and comes back. </summary>
    protected static void ResumeApp()
    {
        StandIn.SetPaused(true);
        StandIn.SetPaused(false);
        Wait(0.5f);
    }

    /// <summary> The save as stored on disk. </summary>
    protected static CommonData.SaveData Saved()
    {
        return Belravio.DataSerializer.GetData<CommonData.SaveData>(ConstantValue.PACKAGE_NAME);
    }

    /// <summary> Presses a button as a player would, then lets one frame pass. </summary>
    protected static void Click(string path)
    {
        Assert.True(StandIn.Click(path), "no active button at " + path);
        StandIn.Step();
    }

    protected static GameObject Find(string path)
    {
        return StandIn.Find(path);
    }

    protected static bool Active(string path)
    {
        GameObject go = StandIn.Find(path);
        return go != null && go.activeInHierarchy;
    }

    protected static string Text(string path)
    {
        GameObject go = StandIn.Find(path);
        return go.GetComponent<UnityEngine.UI.Text>()?.text ?? go.GetComponent<TMPro.TMP_Text>()?.text;
    }

    /// <summary> Opens a stage from the title as the stage screen does, and waits for its board. </summary>
    protected static void OpenStage(int pack, int stage)
    {
        CommonData.saveData.currentPack = pack;
        CommonData.saveData.currentStage = stage;
        StandIn.LoadScene("Game");
        Wait(1.5f);
    }

    /// <summary> The world point of a board cell, its row counted from the top as in the stage files. </summary>
    protected static Vector3 Cell(int row, int col)
    {
        Vector3 board = Find("GameBoard").transform.position;
        return new Vector3(board.x - 49.5f + col * ConstantValue.PANEL_GAP,
            board.y - 37f + (ConstantValue.GAMEBOARD_ROW - 1 - row) * ConstantValue.PANEL_GAP, 0);
    }

    /// <summary> Picks a colour and touches a cell, then waits for the flip to end. </summary>
    protected static void Move(int colour, int row, int col)
    {
        Click("Canvas/ColorButtonBase/ColorButton" + colour);
        StandIn.Touch(Cell(row, col));
        Wait(1f);
    }

    /// <summary> A stage's hint moves from its file: (row, column, colour) each. </summary>
    protected static List<(int row, int col, int colour)> Hints(int pack, int stage)
    {
        string[] lines = ((TextAsset)Resources.Load("StageData/1.1.0/" + pack + "/" + stage)).text.Split('\n');
        int colours = int.Parse(lines[0].Split(',')[0]);
        int[] cells = lines[colours + ConstantValue.GAMEBOARD_ROW + 1].Split(',').Select(int.Parse).ToArray();
        int[] moves = lines[colours + ConstantValue.GAMEBOARD_ROW + 2].Split(',').Select(int.Parse).ToArray();
        return cells.Select((c, i) => (c / 100, c % 100, moves[i] % 10)).ToList();
    }

    /// <summary> Plays a stage's hint moves by colour choices and touches. </summary>
    protected static void Solve(int pack, int stage)
    {
        foreach (var (row, col, colour) in Hints(pack, stage))
        {
            Move(colour, row, col);
        }
    }
}
