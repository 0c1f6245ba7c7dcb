/*
 * Checks the game's rules one at a time on a fresh game, often jumping straight to a scene with
 * Load and the prefs it needs. Flips clicks one tile and reports which tiles changed. ClearLevel
 * plays a list level through to the next button. The facts compare prefs, shown text and printed
 * notices against the expected rewards, unlocks, timers and prices.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: flips, unlocks, rewards, failures, prices and the sign-in.</summary>
public class Rules : Game
{
    /// <summary>The tiles that change when tile i of grid is clicked.</summary>
    static int[] Flips(string grid, int i)
    {
        // Reads each tile's pressed state in child order. Comparing before and after one click
        // gives the changed indices in ascending order, such as 0, 1, 2 for tile 1 of level 1.
        bool[] Lit() => Player.Find(grid).GetComponentsInChildren<Button>().Select(b => b.IsPressed).ToArray();
        var before = Lit();
        Do($"click {grid}/{Player.Find(grid).transform.GetChild(0).name}#{i}");
        var after = Lit();
        return Enumerable.Range(0, before.Length).Where(j => before[j] != after[j]).ToArray();
    }

    [Fact]
    public void TilesFlipListNeighboursOrTheZoomedChallengeLinks()
    {
        Do("click Canvas/菜单/闯关模式", "wait 0.1", "click Canvas/关卡选择/Viewport/1", "wait 0.1");
        Assert.Equal(new[] { 0, 1, 2 }, Flips("Canvas/游戏面板/按钮", 1));
        // Tile 2 changes only 1 and 2, so no tile lies beyond it.
        Assert.Equal(new[] { 1, 2 }, Flips("Canvas/游戏面板/按钮", 2));
        Load(2, ("方阵进度", 3));
        Do("slide Canvas/缩放 1.5");
        Assert.Equal("1.5倍缩放", Text("Canvas/缩放倍数"));
        // On challenge level 3, tile 3 changes 0 and 6, three places away on each side. After the
        // switch it changes 2 and 4, the next indices.
        Assert.Equal(new[] { 0, 3, 6 }, Flips("Canvas/游戏/按钮", 3));
        Do("click Canvas/切换");
        Assert.Contains("Notice: 切换到竖排按钮相连", Said());
        Assert.Equal(new[] { 2, 3, 4 }, Flips("Canvas/游戏/按钮", 3));
    }

    [Fact]
    public void ModesUnlockAtTheirLevels()
    {
        // Each row gives the mode, the progress that unlocks it, its scene, and the level named in
        // the refusal; endless names level 8 though it opens at 9. One below the unlock level must
        // stay on scene 0.
        foreach (var (mode, level, scene, hint) in new[] { ("无尽模式", 9, 1, 8), ("方阵模式", 15, 2, 15), ("创造模式", 30, 4, 30) })
        {
            PlayerPrefs.SetInt("闯关进度", level - 1);
            Do($"click Canvas/菜单/{mode}", "wait 0.1");
            Assert.Equal(0, Application.loadedLevel);
            Assert.Contains($"Notice: 未解锁该关卡，请先通过闯关模式第{hint}关", Said());
            PlayerPrefs.SetInt("闯关进度", level);
            Do($"click Canvas/菜单/{mode}", "wait 0.1");
            Assert.Equal(scene, Application.loadedLevel);
            // Returns to the menu so the next row starts there.
            Load(0);
        }
        PlayerPrefs.SetInt("闯关进度", 3);
        // Progress 3 refuses level 4 but opens level 3, whose scene is named 3.
        Do("click Canvas/菜单/闯关模式", "wait 0.1", "click Canvas/关卡选择/Viewport/4");
        Assert.Contains("Notice: 未解锁该关卡，请先通过第3关", Said());
        Do("click Canvas/关卡选择/Viewport/3", "wait 0.1");
        Assert.Equal("3", Application.loadedLevelName);
    }

    /// <summary>
    /// Loads scene 3 directly, picks the level, solves it with neighbour flips and presses next, so
    /// the reward rules run.
    /// </summary>
    void ClearLevel(int level)
    {
        Load(3);
        Do($"click Canvas/关卡选择/Viewport/{level}", "wait 0.1");
        Solve("Canvas/游戏面板/按钮", Row);
        Do("click Canvas/结局面板/next (2)", "wait 0.1");
    }

    [Fact]
    public void LevelsPayTheFirstClearOnly()
    {
        ClearLevel(1);
        // The first clear moves progress from 1 to 2 and pays 5 coins.
        Assert.Equal((2, 5), (Pref("闯关进度"), Pref("Money")));
        Player.Start();
        Assert.Equal(2, Pref("闯关进度"));
        Do("click Canvas/菜单/闯关模式", "wait 0.1");
        Assert.Equal(("第2关", "未解锁"), (Text("Canvas/关卡选择/Viewport/2/Text"), Text("Canvas/关卡选择/Viewport/3/Text")));
        PlayerPrefs.SetInt("闯关进度", 4);
        // Level 4 also pays a crystal: coins 5 + 5 = 10, crystals 1, progress 5. Replaying level 1
        // afterwards pays nothing and leaves progress at 5.
        ClearLevel(4);
        Assert.Contains("Notice: 获得5金币以及1智商晶", Said());
        Assert.Equal((5, 10, 1), (Pref("闯关进度"), Pref("Money"), Pref("IQCrystal")));
        ClearLevel(1);
        Assert.Contains("Notice: 已过该关卡，不获得奖励", Said());
        Assert.Equal((5, 10), (Pref("闯关进度"), Pref("Money")));
    }

    [Fact]
    public void EndlessAndChallengePayRecordsAndConsoleTheRest()
    {
        Load(1, ("无尽进度", 10));
        Solve("Canvas/游戏/按钮", Row);
        Do("click Canvas/过关面板/下一关", "wait 0.1");
        // Passing endless level 10 pays 50 coins and 50 crystals and moves progress to 11. Passes
        // below the saved record 5 pay 10 coins in endless and 20 in challenge. Coins reach 50 +
        // 10 + 20 = 80 while crystals stay 50.
        Assert.Contains("Notice: 获得50金币以及50智商晶", Said());
        Assert.Equal((50, 50, 1, 11), (Pref("Money"), Pref("IQCrystal"), Pref("无尽最高进度"), Pref("无尽进度")));
        Load(1, ("无尽进度", 1), ("无尽最高进度", 5));
        Solve("Canvas/游戏/按钮", Row);
        Do("click Canvas/过关面板/下一关", "wait 0.1");
        Assert.Contains("Notice: 未超越最高记录5，奖励10金币给予鼓励！", Said());
        Load(2, ("方阵进度", 1), ("方阵最高进度", 5));
        Solve("Canvas/游戏/按钮", Row);
        Do("click Canvas/过关面板/下一关", "wait 0.1");
        Assert.Contains("Notice: 未超越最高记录5，奖励20金币给予鼓励！", Said());
        Assert.Equal((80, 50, 2), (Pref("Money"), Pref("IQCrystal"), Pref("方阵进度")));
    }

    [Fact]
    public void StepsAndClocksRunOut()
    {
        // Level 1 allows two steps, so two clicks on tile 0 fail it with the failure sound, and
        // retrying restores 2 steps.
        Do("click Canvas/菜单/闯关模式", "wait 0.1", "click Canvas/关卡选择/Viewport/1", "wait 0.1",
            "click Canvas/游戏面板/按钮/Button#0", "click Canvas/游戏面板/按钮/Button#0");
        Assert.True(Shown("Canvas/失败面板"));
        Assert.Contains("Sound: 资源/音频资源/失败音效", Said());
        Do("click Canvas/失败面板/重来", "wait 0.1");
        Assert.Equal("2步", Text("Canvas/游戏面板/步数"));
        Assert.False(Shown("Canvas/失败面板"));
        Load(1, ("无尽进度", 12));
        // The endless clock runs out between 15 and 15.5 seconds. The reset button drops both
        // progress and rank to 1.
        Do("wait 15");
        Assert.False(Shown("Canvas/失败面板"));
        Do("wait 0.5", "click Canvas/失败面板/重置", "wait 0.1");
        Assert.Equal((1, 1), (Pref("无尽进度"), Pref("无限排行榜排名")));
        Assert.Equal("无尽模式第1关", Text("Canvas/标题"));
        // A local level named slow is written and chosen by name. Its clock should end between 1.8
        // and 2.0 seconds.
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "LocalLevel")).FullName, "slow.txt"), "2 0 0 0");
        PlayerPrefs.SetString("LevelName", "slow");
        Load(6);
        Do("wait 1.8");
        Assert.False(Shown("Canvas/失败面板"));
        Do("wait 0.2");
        Assert.True(Shown("Canvas/失败面板"));
    }

    [Fact]
    public void ReviveCostsTwentyCrystals()
    {
        // A revive costs 20 crystals. With 19 it is refused and the panel stays; with 20 all are
        // taken and the panel closes.
        Load(1, ("无尽进度", 12), ("IQCrystal", 19));
        Do("wait 16", "click Canvas/失败面板/复活", "wait 0.1");
        Assert.Contains("Notice: 余额不足！", Said());
        Assert.True(Shown("Canvas/失败面板"));
        PlayerPrefs.SetInt("IQCrystal", 20);
        Do("click Canvas/失败面板/复活", "wait 0.1");
        Assert.Contains("Notice: 复活成功！", Said());
        Assert.Equal(0, Pref("IQCrystal"));
        Assert.False(Shown("Canvas/失败面板"));
    }

    [Fact]
    public void ShopSellsForCrystalsAndRefusesOwnedOrUnaffordableSkins()
    {
        PlayerPrefs.SetInt("Money", 100);
        // Buying skin 2 again is refused and keeps the confirm dialog open. Skin 3 is refused with
        // no coins left but sells for 20 crystals, leaving 0 of each.
        Do("click Canvas/菜单/商店", "toggle Canvas/商店/皮肤2/选择", "click Canvas/商店/购买", "click Canvas/商店/确认/确定", "wait 0.1",
            "click Canvas/商店/购买", "click Canvas/商店/确认/确定");
        Assert.Contains("Notice: 已拥有该皮肤！", Said());
        Assert.True(Shown("Canvas/商店/确认"));
        Do("toggle Canvas/商店/皮肤3/选择", "click Canvas/商店/购买", "click Canvas/商店/确认/确定", "wait 0.1");
        Assert.Contains("Notice: 余额不足！！！", Said());
        Assert.Equal("1 2", PlayerPrefs.GetString("Sets"));
        PlayerPrefs.SetInt("IQCrystal", 20);
        Do("click Canvas/商店/购买", "click Canvas/商店/确认/确定", "wait 0.1");
        Assert.Contains("Notice: 购买成功！", Said());
        Assert.Equal((0, 0, "1 2 3"), (Pref("Money"), Pref("IQCrystal"), PlayerPrefs.GetString("Sets")));
    }

    [Fact]
    public void EditorNeedsANameAndKeepsOneSecond()
    {
        PlayerPrefs.SetInt("闯关进度", 30);
        // Removing a second from the start leaves 1, the floor. Saving without a name is refused
        // before any folder is made. From 1, two adds and one remove give 2.
        Do("click Canvas/菜单/创造模式", "wait 0.1", "click Canvas/减秒", "click Canvas/保存");
        Assert.Equal("剩余1秒", Text("Canvas/时间"));
        Assert.Contains("Notice: 请为关卡命名", Said());
        Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "LocalLevel")));
        Do("click Canvas/加秒", "click Canvas/加秒", "click Canvas/减秒");
        Assert.Equal("剩余2秒", Text("Canvas/时间"));
    }

    [Fact]
    public void SignInSavesDefaultsInTheCloudAndShowsARefusal()
    {
        // Wiping and then restarting writes the defaults. Altering the stored secret in the cloud
        // file makes sign-in fail with 401. After restoring it, breaking the file for one run
        // should print a balance error, while progress stays 1 across a restart.
        Do("key D");
        Player.Start();
        Assert.Equal((0, 0, 0, 0, 1), (Pref("IQCrystal"), Pref("Money"), Pref("无尽最高进度"), Pref("方阵最高进度"), Pref("闯关进度")));
        Assert.Equal("1", PlayerPrefs.GetString("Sets"));
        var cloud = Path.Combine(Dir, "cloud.json");
        File.WriteAllText(cloud, File.ReadAllText(cloud).Replace("\"Secret\":\"Password\"", "\"Secret\":\"Other\""));
        Player.Start();
        Assert.Contains("Notice: 登入失败，401", Said());
        File.WriteAllText(cloud, File.ReadAllText(cloud).Replace("\"Secret\":\"Other\"", "\"Secret\":\"Password\""));
        var saved = File.ReadAllText(cloud);
        Player.Start(3);
        File.WriteAllText(cloud, "{");
        Player.Run(1);
        File.WriteAllText(cloud, saved);
        Player.Run(6);
        Assert.Contains("Could not get balance: NetworkError", Said());
        Assert.Equal(1, Pref("闯关进度"));
        Player.Start();
        Assert.Equal(1, Pref("闯关进度"));
    }
}
