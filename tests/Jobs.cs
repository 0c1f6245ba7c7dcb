/*
 * Each fact plays one job end to end on a freshly started game. It sets PlayerPrefs or files where
 * a state is needed and sends click, type, toggle, slide, key and wait commands. It then checks
 * shown text and sprites, saved prefs, files on disk and printed console lines. Waits after scene
 * changes give the new scene time to come up before it is read.
 */
using System.IO;
using System.Linq;
using CotcSdk;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test a job of ../shared/JOBS.md, driven by the player's commands.</summary>
public class Jobs : Game
{
    [Fact]
    public void MenuSignsInAndShowsTheSave()
    {
        // Printed during Player.Start in the base constructor, so no command is needed first.
        Assert.True(Saw("Notice: 登入成功！"));
        Assert.Equal("Ver 1.0", Text("Canvas/版本"));
        Assert.Equal("Guest", Text("Canvas/名字"));
        Assert.Equal("0", Text("Canvas/金币"));
        Assert.Equal("主题/1/Background", Sprite("Canvas/Background"));
        Assert.Equal("主题/1/Logo", Sprite("Canvas/Logo"));
        Assert.Equal(1, Pref("闯关进度"));
        Assert.Equal("1", PlayerPrefs.GetString("Sets"));
        // Entering a mode and returning reloads the menu. Exactly one Signed in line means the
        // return does not sign in again.
        Do("click Canvas/菜单/闯关模式", "click Canvas/返回", "wait 0.1");
        Assert.Single(Out.ToString().Split('\n'), l => l.StartsWith("Signed in"));
    }

    [Fact]
    public void RenameShowsAndKeepsTheName()
    {
        Do("type Canvas/新名字 小明", "click Canvas/菜单/改名", "wait 0.1");
        Assert.Equal("小明", Text("Canvas/名字"));
        // Starting again over the same folder makes the name come from the save, not from the live
        // label.
        Player.Start();
        Assert.Equal("小明", Text("Canvas/名字"));
    }

    [Fact]
    public void LevelModeClearsTheFirstLevel()
    {
        Do("click Canvas/菜单/闯关模式", "wait 0.1");
        Assert.Equal("第1关", Text("Canvas/关卡选择/Viewport/1/Text"));
        Assert.Equal("未解锁", Text("Canvas/关卡选择/Viewport/2/Text"));
        Do("click Canvas/关卡选择/Viewport/1", "wait 0.1");
        Assert.Equal("闯关模式第1关", Text("Canvas/游戏面板/标题"));
        // Row matches level 1's flips, so Solve lights the board. The next button is then expected
        // to pay 5 coins and open the scene named 2.
        Solve("Canvas/游戏面板/按钮", Row);
        Assert.True(Shown("Canvas/结局面板"));
        Do("click Canvas/结局面板/next (2)", "wait 0.6");
        Assert.Equal(5, Pref("Money"));
        Assert.Equal("2", Application.loadedLevelName);
    }

    [Fact]
    public void EndlessPassPaysPostsAndDealsTheNextBoard()
    {
        // 9 is the progress that opens endless mode, as Rules checks. The pass should also post
        // rank 1 to the board.
        PlayerPrefs.SetInt("闯关进度", 9);
        Do("click Canvas/菜单/无尽模式", "wait 0.1");
        Assert.Equal("无尽模式第1关", Text("Canvas/标题"));
        Solve("Canvas/游戏/按钮", Row);
        Do("click Canvas/过关面板/下一关", "wait 0.6");
        Assert.Equal(5, Pref("Money"));
        Assert.Equal(1, Pref("无限排行榜排名"));
        Assert.Equal("无尽模式第2关", Text("Canvas/标题"));
    }

    [Fact]
    public void ChallengePassPaysAndGrowsTheGrid()
    {
        PlayerPrefs.SetInt("闯关进度", 15);
        Do("click Canvas/菜单/方阵模式", "wait 0.1");
        Assert.Equal("方阵模式第1关", Text("Canvas/标题"));
        Solve("Canvas/游戏/按钮", Row);
        Do("click Canvas/过关面板/下一关", "wait 0.6");
        // Challenge passes pay 10 coins and 2 crystals, and the next board grows to 4 tiles with
        // 400-wide cells.
        Assert.Equal((10, 2), (Pref("Money"), Pref("IQCrystal")));
        Assert.Equal(1, Pref("方阵排行榜排名"));
        Assert.Equal(4, Player.Find("Canvas/游戏/按钮").transform.childCount);
        Assert.Equal(400, Player.Find("Canvas/游戏/按钮").GetComponent<GridLayoutGroup>().cellSize.x);
    }

    [Fact]
    public void EditorSavesTheLevel()
    {
        // 30 opens the editor. Three adds and one remove should leave two tiles, and clicking the
        // second lights one, read as 1/2. The save is expected to write exactly 2 0 1 under the
        // typed name.
        PlayerPrefs.SetInt("闯关进度", 30);
        Do("click Canvas/菜单/创造模式", "wait 0.1", "click Canvas/加按钮", "click Canvas/加按钮", "click Canvas/加按钮",
            "click Canvas/减按钮", "click Canvas/编辑器/Content/Button(Clone)#1", "click Canvas/加秒", "type Canvas/关卡名 abc", "click Canvas/保存");
        Assert.Equal("1/2", Text("Canvas/数量"));
        Assert.Equal("2 0 1", File.ReadAllText(Path.Combine(Application.persistentDataPath, "LocalLevel/abc.txt")));
        Assert.True(Saw("Notice: 存储成功"));
    }

    [Fact]
    public void LocalLevelIsListedPlayedAndDeleted()
    {
        Do("click Canvas/菜单/本地关卡", "wait 0.1");
        // Said first drains earlier output, so this checks only the first visit, made before any
        // LocalLevel folder exists.
        Assert.DoesNotContain("DirectoryNotFound", Said());
        Do("click Canvas/返回", "wait 0.1");
        var folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "LocalLevel")).FullName;
        // With three dark tiles, clicking tile 1 flips tiles 0 to 2 under neighbour flips, so one
        // click wins.
        File.WriteAllText(Path.Combine(folder, "abc.txt"), "3 0 0 0");
        Do("click Canvas/菜单/本地关卡", "wait 0.1");
        Assert.Equal("abc", Text("Canvas/本地关卡/列表/关卡(Clone)/名字"));
        Do("click Canvas/本地关卡/列表/关卡(Clone)", "wait 0.1");
        Assert.Equal(("abc", "0/3"), (Text("Canvas/名字"), Text("Canvas/进度")));
        Do("click Canvas/本地关卡/按钮/Button(Clone)#1");
        Assert.True(Shown("Canvas/成功面板"));
        // Deleting from the list must remove both the file and its row.
        Do("click Canvas/成功面板/返回", "wait 0.1", "click Canvas/菜单/本地关卡", "wait 0.1", "click Canvas/本地关卡/列表/关卡(Clone)/删除", "wait 0.1");
        Assert.False(File.Exists(Path.Combine(folder, "abc.txt")));
        Assert.False(Shown("Canvas/本地关卡/列表/关卡(Clone)"));
    }

    [Fact]
    public void ShopSellsASkinForCoins()
    {
        PlayerPrefs.SetInt("Money", 100);
        Do("click Canvas/菜单/商店");
        // Skin 1 is owned from the start and is not offered. Toggling 3 then 2 must leave only 2
        // chosen, and its 100-coin price empties the purse.
        Assert.False(Shown("Canvas/商店/皮肤1"));
        Assert.Equal("星空", Text("Canvas/商店/皮肤2/名字"));
        Do("toggle Canvas/商店/皮肤3/选择", "toggle Canvas/商店/皮肤2/选择", "click Canvas/商店/购买");
        Assert.False(Player.Find("Canvas/商店/皮肤3/选择").GetComponent<Toggle>().isOn);
        Assert.Equal("确定购买【星空】吗？\n该皮肤为100金币", Text("Canvas/商店/确认/信息"));
        Do("click Canvas/商店/确认/确定", "wait 0.1");
        Assert.True(Saw("Notice: 购买成功！"));
        Assert.Equal((0, "1 2"), (Pref("Money"), PlayerPrefs.GetString("Sets")));
        // The restart shows the bought set is saved, not only held in memory.
        Player.Start();
        Assert.Equal("1 2", PlayerPrefs.GetString("Sets"));
    }

    [Fact]
    public void ThemeOfAnOwnedSkinIsApplied()
    {
        // Sets 1 3 owns skin 3 but not 2, so theme 2 stays hidden until skin 2 is bought. Choosing
        // theme 3 must change both the menu art and the level tiles.
        PlayerPrefs.SetString("Sets", "1 3");
        PlayerPrefs.SetInt("Money", 100);
        Do("click Canvas/菜单/主题");
        Assert.False(Shown("Canvas/商店/主题2"));
        Do("click Canvas/菜单/商店", "toggle Canvas/商店/皮肤2/选择", "click Canvas/商店/购买", "click Canvas/商店/确认/确定", "wait 0.1", "click Canvas/菜单/主题");
        Assert.True(Shown("Canvas/商店/主题2"));
        Do("click Canvas/商店/主题3", "wait 0.1");
        Assert.Equal("主题/3/Background", Sprite("Canvas/Background"));
        Assert.Equal("主题/3/Logo", Sprite("Canvas/Logo"));
        Do("click Canvas/菜单/闯关模式", "wait 0.1", "click Canvas/关卡选择/Viewport/1", "wait 0.1");
        Assert.Equal("皮肤/3/1", Sprite("Canvas/游戏面板/按钮/Button#0"));
    }

    [Fact]
    public void LeaderboardShowsRowsAndOwnRank()
    {
        // The score is posted straight to the cloud and given a wait before the board opens. It
        // should then show in the full list and in the own-rank row.
        Object.FindObjectOfType<CloudServer>().PostScore("无限排行榜", 7);
        PlayerPrefs.SetInt("无尽最高进度", 7);
        Do("wait 0.1", "click Canvas/菜单/无尽排行", "wait 0.1");
        Assert.Equal(("第1名", "Guest", "第7关"), (Text("Canvas/排行榜/无限/行#0/名次"), Text("Canvas/排行榜/无限/行#0/名字"), Text("Canvas/排行榜/无限/行#0/分数")));
        Assert.Equal(("第1名", "第7关"), (Text("Canvas/排行榜/我的/行#0/名次"), Text("Canvas/排行榜/我的/行#0/分数")));
    }

    [Fact]
    public void MusicAndSoundSettingsHold()
    {
        // Music off, sound off and volume 0.3 are set on the menu. Two clicks spend level 1's two
        // steps and fail it without a sound line. Back on the menu, the volume, the single Music
        // object and the toggle must survive the reload.
        Do("toggle Canvas/设置/MT", "toggle Canvas/设置/ST", "slide Canvas/设置/VS 0.3");
        Assert.Contains("Music paused", Said());
        Do("click Canvas/菜单/闯关模式", "wait 0.1", "click Canvas/关卡选择/Viewport/1", "wait 0.1",
            "click Canvas/游戏面板/按钮/Button#0", "click Canvas/游戏面板/按钮/Button#0");
        Assert.DoesNotContain("Sound:", Said());
        Do("click Canvas/失败面板/返回", "wait 0.1");
        Assert.Equal(0, Application.loadedLevel);
        Assert.Equal(0.3f, Object.FindObjectOfType<AudioSource>().volume);
        Assert.Single(Object.FindObjectsOfType<Music>());
        Assert.True(Player.Find("Canvas/设置/MT").GetComponent<Toggle>().isOn);
        Do("toggle Canvas/设置/MT");
        Assert.Contains("Music playing", Said());
    }

    [Fact]
    public void RewardedAdRevivesTheRound()
    {
        // Endless level 12 runs out between 15 and 15.5 seconds, as Rules checks, so a 16-second
        // wait lands on the failure panel.
        Load(1, ("无尽进度", 12));
        Do("wait 16");
        Assert.True(Shown("Canvas/失败面板"));
        Do("click Canvas/失败面板/看广告复活", "wait 0.1");
        Assert.False(Shown("Canvas/失败面板"));
        Assert.StartsWith("剩余14", Text("Canvas/时间"));
    }

    [Fact]
    public void ForumOpensThroughTheSdk()
    {
        Do("click Canvas/菜单/论坛");
        Assert.Contains("Open forum: TAPTAP_APP_ID (portrait)\nOnForumAppear\nOnForumDisappear", Said());
    }

    [Fact]
    public void LinksOpenAndTheNoticeShows()
    {
        // Each link prints an opening line, and the achievements button only shows a notice.
        Do("click Canvas/菜单/加群", "click Canvas/菜单/官网", "click Canvas/菜单/成就");
        var said = Said();
        Assert.Contains("Open URL: https://qm.qq.com/cgi-bin/qm/qr?k=GROUP_INVITE_KEY", said);
        Assert.Contains("Open URL: https://example.com/", said);
        Assert.Contains("Notice: 该功能正在开发中，敬请期待！", said);
    }

    [Fact]
    public void HoldingDWipesTheSaves()
    {
        // The name is typed but never renamed. Holding D then clears the prefs, so progress reads
        // as missing and the name label is empty.
        Do("type Canvas/新名字 dd");
        Assert.Equal(1, Pref("闯关进度"));
        Do("key D");
        Assert.Equal((-1, ""), (Pref("闯关进度"), Text("Canvas/名字")));
    }

    [Fact]
    public void HoldingSTakesANumberedScreenshot()
    {
        const string folder = "/Users/devuser/U3D/Combo/Assets/ScreenShots";
        string made = null;
        // Finds the highest folder on this path that does not exist yet, so the finally block
        // removes only what the test made. The screenshot is expected to be numbered by the count
        // of files already there.
        for (var d = folder; d != null && !Directory.Exists(d); d = Path.GetDirectoryName(d)) made = d;
        Directory.CreateDirectory(folder);
        try
        {
            int files = Directory.GetFiles(folder).Length;
            Do("key S");
            Assert.Contains("Screenshot " + files, Said());
        }
        finally
        {
            if (made != null) Directory.Delete(made, true);
        }
    }

    [Fact]
    public void ComponentsWithoutSceneRun()
    {
        // Components are made by hand outside any scene, then run for 1 step of Player.Run and
        // then 29 more.
        new GameObject("Cube (1)").transform.position = new Vector3(30, 600);
        var capture = new GameObject("Capture").AddComponent<Capture_Example>();
        capture.Output = capture.gameObject.AddComponent<Image>();
        capture.Output2 = new GameObject("Crop").AddComponent<Image>();
        var effect = new GameObject("Effect").AddComponent<Effect>();
        effect.timer = 0.1f;
        var rotate = new GameObject("Rotate").AddComponent<Rotate>();
        rotate.speed = 2;
        var target = new GameObject("Target");
        target.transform.position = new Vector3(10, 0);
        var face = new GameObject("Face").AddComponent<AlwaysFace>();
        (face.Target, face.Speed) = (target, 5);
        capture.Press();
        Player.Run(1);
        // 0.7071 is sin 45°, the quaternion y of a 90-degree turn about the up axis, which heads
        // toward the target at x 10.
        Assert.Equal(0.7071f, face.transform.rotation.y, 3);
        // Moving the target to +z turns the face back toward 0 degrees a little at a time, so its
        // y is expected to end between 0.01 and 0.1.
        target.transform.position = new Vector3(0, 0, 10);
        Player.Run(29);
        Assert.Equal((1080f, 1920f), (capture.Output.sprite.rect.width, capture.Output.sprite.rect.height));
        var crop = capture.Output2.sprite.rect;
        Assert.Equal((0f, 550f, 100f), (crop.x, crop.y, crop.width));
        // The Effect object should have destroyed itself once its 0.1 timer passed. Unity's ==
        // treats a destroyed object as null.
        Assert.True(effect == null);
        Assert.Equal(Quaternion.Euler(0, 60, 0).y, rotate.transform.rotation.y, 4);
        Assert.InRange(face.transform.rotation.y, 0.01f, 0.1f);
    }
}
