/*
 * Boots the game for each test in a fresh temporary folder, captures everything it prints, and
 * gives tests helpers to act and to read results. The constructor points the environment at the
 * folder and redirects the console before Player.Start, so start-up output is captured too;
 * Dispose undoes both. Actions go through Player.Do as text commands. Reads come from the live
 * scene, PlayerPrefs and the captured text, and Solve brute-forces a grid of lit tiles.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the player does, with its saves and the cloud in a fresh folder.</summary>
public abstract class Game : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Out = new();
    protected readonly string Dir = Directory.CreateTempSubdirectory().FullName;

    protected Game()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir);
        Environment.SetEnvironmentVariable("COTC_STANDIN_FILE", Path.Combine(Dir, "cloud.json"));
        Console.SetOut(Out);
        Player.Start();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(Dir, true);
    }

    protected static void Do(params string[] commands)
    {
        foreach (var command in commands) Player.Do(command);
    }

    protected static string Text(string path) => Player.Find(path).GetComponent<Text>().text;
    protected static bool Shown(string path) => GameObject.Find(path) != null;
    protected static string Sprite(string path) => Player.Find(path).GetComponent<Image>().sprite?.name;
    /// <summary>
    /// -1 marks a key that was never saved, so it is not confused with a saved 0.
    /// </summary>
    protected static int Pref(string key) => PlayerPrefs.GetInt(key, -1);
    protected bool Saw(string text) => Out.ToString().Contains(text);
    int said;

    /// <summary>What was printed since the last call.</summary>
    protected string Said()
    {
        var all = Out.ToString();
        // Returns only the text after the previous cut, so each call sees new output. With 10
        // characters printed, the first call returns all 10, and the next call starts at index 10.
        var fresh = all[said..];
        said = all.Length;
        return fresh;
    }

    /// <summary>Loads a scene as the game's own loads do, after saving what it reads.</summary>
    protected static void Load(int scene, params (string key, int value)[] prefs)
    {
        foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
        SceneManager.LoadScene(scene);
        Do("wait 0.1");
    }

    /// <summary>Clicks the tiles under grid that light them all, where pressing i flips j when flips(i, j).</summary>
    protected static void Solve(string grid, Func<int, int, bool> flips)
    {
        var tiles = Player.Find(grid).GetComponentsInChildren<Button>();
        int n = tiles.Length, lit = 0, all = (1 << n) - 1;
        for (int i = 0; i < n; i++) lit |= tiles[i].IsPressed ? 1 << i : 0;
        // Masks are tried in order of how many tiles they press, so the first hit uses the fewest
        // clicks. OrderBy is stable, so ties go by mask value.
        foreach (int presses in Enumerable.Range(0, all + 1).OrderBy(m => System.Numerics.BitOperations.PopCount((uint)m)))
        {
            int state = lit;
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    if ((presses >> i & 1) == 1 && flips(i, j)) state ^= 1 << j;
            if (state != all) continue;
            var name = tiles[0].name;
            for (int i = 0; i < n; i++)
                if ((presses >> i & 1) == 1) Do($"click {grid}/{name}#{i}");
            return;
        }
        throw new Exception("no solution");
    }

    protected static bool Row(int i, int j) => Math.Abs(i - j) <= 1;
}
