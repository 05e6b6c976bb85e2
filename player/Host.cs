/*
 * The start: does the Unity player's part for the game. It runs the BeforeSceneLoad methods, loads
 * the first scene `Main`, runs the AfterSceneLoad methods, then reads commands from standard input,
 * one a line, and quits at the end of input:
 *   click PATH        press the button of the active object at PATH ("Canvas/BtnPlay"; "Name#2" is
 *                     the third child of that name)
 *   touch X Y         touch the world point (X, Y) for one frame
 *   wait SECONDS      let the game run for that long (frames of 1/60 s)
 *   pause / resume    the app goes to the background / comes back
 *   show [PATH]       list the active objects (under PATH) with their texts
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
    public static void Main(string[] args)
    {
        Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                Execute(line);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
    }

    /// <summary> Registers the scenes and starts the game as the player does. </summary>
    public static void Boot()
    {
        Scenes.Register();
        RunInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
        StandIn.LoadScene("Main");
        RunInitializeMethods(RuntimeInitializeLoadType.AfterSceneLoad);
    }

    static void RunInitializeMethods(RuntimeInitializeLoadType when)
    {
        var methods = typeof(CommonData).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == when);
        foreach (MethodInfo m in methods)
        {
            m.Invoke(null, null);
        }
    }

    static void Execute(string line)
    {
        string[] words = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                if (!StandIn.Click(rest))
                {
                    Console.WriteLine("? no active button at " + rest);
                }
                StandIn.Step();
                break;
            case "touch":
                string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                StandIn.Touch(new Vector3(Number(xy[0]), Number(xy[1]), 0));
                break;
            case "wait":
                StandIn.Run(Number(rest));
                break;
            case "pause":
            case "resume":
                StandIn.SetPaused(words[0] == "pause");
                StandIn.Step();
                break;
            case "show":
                Show(rest);
                break;
            default:
                Console.WriteLine("? commands: click PATH, touch X Y, wait SECONDS, pause, resume, show [PATH]");
                break;
        }
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static void Show(string path)
    {
        Console.WriteLine("scene " + StandIn.ActiveScene);
        if (path.Length == 0)
        {
            foreach (GameObject root in StandIn.Roots)
            {
                Show(root, root.name);
            }
            return;
        }
        GameObject go = StandIn.Find(path);
        if (go == null)
        {
            Console.WriteLine("? nothing at " + path);
            return;
        }
        Show(go, path);
    }

    static void Show(GameObject go, string path)
    {
        if (!go.activeSelf)
        {
            return;
        }
        string text = go.GetComponent<UnityEngine.UI.Text>()?.text ?? go.GetComponent<TMPro.TMP_Text>()?.text;
        string where = go.GetComponent<BoxCollider>() != null ? " @" + go.transform.position : "";
        Console.WriteLine(path + (text != null ? " \"" + text + "\"" : "") + where);
        var seen = new System.Collections.Generic.Dictionary<string, int>();
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            seen.TryGetValue(child.name, out int n);
            seen[child.name] = n + 1;
            Show(child, path + "/" + child.name + (n > 0 ? "#" + n : ""));
        }
    }
}
