// The start: plays the engine's part for this game. It builds the scenes (Scenes.cs), loads scene 0,
// runs frames and reads typed commands from standard input, one a line, until quit or end of input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UIButton = UnityEngine.UI.Button;

public static class Player
{
    /// <summary>
    /// Maps each notice object to the text last printed for it. A notice is printed only when its
    /// text differs from that entry, not on every frame.
    /// </summary>
    static readonly Dictionary<GameObject, string> shown = new();

    public static void Main()
    {
        Start();
        Do("show");
        string line;
        // The null check comes first, so Do never receives a null line. The loop stops at end of
        // input or when Do returns false after quit.
        while ((line = Console.ReadLine()) != null && Do(line))
        {
        }
    }

    /// <summary>Builds the game, loads scene 0 and runs the frames of the sign-in, or fewer.</summary>
    public static void Start(int frames = 10)
    {
        // The engine is reset and shown is cleared before the scenes are registered. A second
        // Start then begins empty, and notices from an earlier run cannot hide new ones.
        Engine.Reset();
        shown.Clear();
        Scenes.Register();
        SceneManager.LoadScene(0);
        Run(frames);
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            // The ToList snapshot allows entries to be removed while looping. Destroyed or
            // inactive notices are dropped, so a notice that is shown again with the same text
            // prints again.
            foreach (var (notice, text) in shown.ToList())
                if (!notice || !notice.activeInHierarchy) shown.Remove(notice);
            foreach (var notice in GameObject.FindGameObjectsWithTag("Notice"))
            {
                var text = notice.GetComponentInChildren<Text>()?.text;
                // A notice not seen before compares against null. A new notice therefore prints
                // unless it has no Text, because its null text equals that default.
                if (shown.GetValueOrDefault(notice) != text) Console.WriteLine("Notice: " + text);
                shown[notice] = text;
            }
        }
    }

    /// <summary>Runs one command, then two frames (a scene loaded is started by then); false after quit.</summary>
    public static bool Do(string line)
    {
        // Splitting at most once keeps the rest whole. For example, "type 新名字 Hello World" gives
        // the command "type" and the rest "新名字 Hello World".
        var parts = line.Trim().Split(' ', 2);
        string command = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
        // The key command sets this to 0 because it has already run its own frame.
        int frames = 2;
        try
        {
            switch (command)
            {
                case "click":
                    Find(rest).GetComponent<UIButton>().onClick.Invoke();
                    break;
                case "toggle":
                    var toggle = Find(rest).GetComponent<Toggle>();
                    toggle.isOn = !toggle.isOn;
                    break;
                case "slide":
                    // Splitting at the last space lets the path contain spaces. "slide
                    // Canvas/设置/VS 0.5" sets the slider at Canvas/设置/VS to 0.5. Without any space,
                    // cut is -1, the slice throws, and the catch below prints the error.
                    int cut = rest.LastIndexOf(' ');
                    Find(rest[..cut]).GetComponent<Slider>().value = float.Parse(rest[(cut + 1)..], CultureInfo.InvariantCulture);
                    break;
                case "type":
                    var typed = rest.Split(' ', 2);
                    var field = Find(typed[0]).GetComponent<InputField>();
                    field.ActivateInputField();
                    // Clearing the field first makes typing replace the text instead of appending
                    // to it.
                    field.text = "";
                    foreach (char c in typed.Length > 1 ? typed[1] : "")
                    {
                        // A letter typed is its key held for a frame, as on a keyboard.
                        KeyCode? letter = c is >= 'a' and <= 'z' or >= 'A' and <= 'Z' ? Enum.Parse<KeyCode>(c.ToString(), true) : null;
                        // Each character gets its own frame, so scripts see the text grow one
                        // character at a time. Only ASCII letters also hold a key; digits and
                        // other characters are only appended.
                        if (letter is { } down) Engine.Hold(down);
                        field.text += c;
                        Run(1);
                        if (letter is { } up) Engine.Release(up);
                    }
                    field.DeactivateInputField();
                    break;
                case "key":
                    var key = Enum.Parse<KeyCode>(rest, true);
                    Engine.Hold(key);
                    Run(1);
                    Engine.Release(key);
                    frames = 0;
                    break;
                case "wait":
                    // Seconds become frames by dividing by Time.deltaTime. At 0.02 s a frame,
                    // "wait 1" runs 50 frames. A wait of 0 still runs 1 frame.
                    frames = Math.Max(1, (int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / Time.deltaTime));
                    break;
                case "show":
                    foreach (var root in Engine.Roots()) Show(root, root.name);
                    break;
                case "quit":
                    return false;
                case "":
                    break;
                default:
                    Console.WriteLine("Commands: click PATH, toggle PATH, slide PATH VALUE, type PATH TEXT, key KEY, wait SECONDS, show, quit");
                    break;
            }
        }
        catch (Exception e)
        {
            // A failure in any command is printed, such as a missing object, a missing component
            // or a bad number. The frames below still run.
            Console.WriteLine("Cannot " + line + ": " + e.Message);
        }
        Run(frames);
        return true;
    }

    /// <summary>An active object by its path from a root; NAME#n is the n-th (from 0) of the children so named.</summary>
    public static GameObject Find(string path)
    {
        // Each segment of the path is matched only among the active children of the previous
        // match, starting from the roots. "Canvas/关卡选择/Viewport/关卡#4" picks the fifth active child
        // named 关卡. With hash > 0, a part that starts with '#' is taken as a whole name.
        var found = Engine.Roots().ToList();
        GameObject current = null;
        foreach (var part in path.Split('/'))
        {
            var hash = part.LastIndexOf('#');
            var name = hash > 0 ? part[..hash] : part;
            int index = hash > 0 ? int.Parse(part[(hash + 1)..]) : 0;
            current = found.Where(g => g.name == name).ElementAtOrDefault(index) ?? throw new ArgumentException("no active object " + path);
            found = Children(current).ToList();
        }
        return current;
    }

    /// <summary>
    /// Only active children are listed. Hidden panels are skipped by Find and Show until they are
    /// activated.
    /// </summary>
    static IEnumerable<GameObject> Children(GameObject g) =>
        Enumerable.Range(0, g.transform.childCount).Select(i => g.transform.GetChild(i).gameObject).Where(c => c.activeInHierarchy);

    static void Show(GameObject g, string path)
    {
        var parts = new List<string> { path };
        if (g.GetComponent<Text>() is { } text) parts.Add("\"" + text.text + "\"");
        if (g.GetComponent<Toggle>() is { } toggle) parts.Add(toggle.isOn ? "[x]" : "[ ]");
        if (g.GetComponent<Slider>() is { } slider) parts.Add("= " + slider.value.ToString(CultureInfo.InvariantCulture));
        if (g.GetComponent<Image>()?.sprite is { } sprite) parts.Add("<" + sprite.name + ">");
        if (g.GetComponent<UIButton>()) parts.Add("(button)");
        // Objects with nothing to print are skipped, but their children are still walked.
        if (parts.Count > 1) Console.WriteLine(string.Join(" ", parts));
        var counts = new Dictionary<string, int>();
        var children = Children(g).ToList();
        foreach (var child in children)
        {
            int n = counts.GetValueOrDefault(child.name);
            counts[child.name] = n + 1;
            // The #n suffix is added only when active siblings share a name, with n counted among
            // active children as Find counts them. Ten rows named 行 print as 行#0 to 行#9.
            bool many = children.Count(c => c.name == child.name) > 1;
            Show(child, path + "/" + child.name + (many ? "#" + n : ""));
        }
    }
}
