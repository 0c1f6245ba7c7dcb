// The game's scenes and prefabs, built in code as the scene files would hold them, with the scripts'
// own components wired the way the scripts read them.
using System.Collections.Generic;
using System.Linq;
using CotcSdk;
using UnityEngine;
using UnityEngine.UI;
using UIButton = UnityEngine.UI.Button;

public static class Scenes
{
    /// <summary>
    /// This count sets both the number of level scenes registered below and the number of buttons
    /// in the level select.
    /// </summary>
    public const int Levels = 30;
    static readonly string[] SkinNames = { "经典", "星空", "糖果" };
    /// <summary>
    /// Kept between calls: Round and Level use tile, and LocalLevels uses entry.
    /// </summary>
    static GameObject tile, entry;

    /// <summary>Scenes in build order and the prefabs the scripts load.</summary>
    public static void Register()
    {
        // The Button added here is the game's own script, not UIButton. Its OnPress is hooked to
        // the UI click as a persistent listener, so instantiated tiles in Level carry that wiring.
        tile = Go("Button");
        tile.AddComponent<Image>();
        var game = tile.AddComponent<Button>();
        game.IsPressed = false;
        tile.GetComponent<UIButton>().onClick.AddPersistent(game, "OnPress");
        Engine.Prefab("Button", tile);

        var notice = Go("Notice");
        // The Notice tag is what Player.Run searches for to print notice text.
        notice.tag = "Notice";
        Label("Text", notice);
        Engine.Prefab("Notice", notice);

        var go = Go("Go");
        Label("Text", go, "Go!");
        Engine.Prefab("Go", go);

        entry = Go("关卡");
        entry.AddComponent<Image>();
        entry.AddComponent<UIButton>();
        Label("名字", entry);
        Btn("删除", entry);
        Engine.Prefab(null, entry);

        // The order of these calls is the build index. Menu is 0, Endless 1, Challenge 2, Painful
        // 3, Create 4, Unique 5 and UniqueLevel 6. Levels 1 to 30 follow at 7 to 36, so Player's
        // LoadScene(0) opens the menu.
        Engine.Scene("Scenes/Menu", Menu);
        Engine.Scene("Scenes/Endless", () => Round(false));
        Engine.Scene("Scenes/Challenge", () => Round(true));
        Engine.Scene("Scenes/Painful", LevelSelect);
        Engine.Scene("Scenes/Create", Editor);
        Engine.Scene("Scenes/Unique", LocalLevels);
        Engine.Scene("Scenes/UniqueLevel", LocalLevel);
        for (int n = 1; n <= Levels; n++)
        {
            // The copy gives each lambda its own value. If the loop variable were captured, every
            // level scene could see the value after the loop ends.
            int level = n;
            Engine.Scene("Scenes/Painful/" + n, () => Level(level));
        }
    }

    static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        // With no parent, the object becomes a root, which Find and Show start from.
        g.transform.SetParent(parent?.transform);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, GameObject parent) where T : Component => Go(name, parent).AddComponent<T>();

    static Text Label(string name, GameObject parent, string text = "")
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>A UI button with its label; a target gets the click as the scene file saves it.</summary>
    static UIButton Btn(string name, GameObject parent, Object target = null, string method = null, params object[] args)
    {
        var button = Add<UIButton>(name, parent);
        button.gameObject.AddComponent<Image>();
        Label("Text", button.gameObject, name);
        // Without a target, the button gets no listener and a click does nothing. 确定 and 删除 are
        // built this way.
        if (target) button.onClick.AddPersistent(target, method, args);
        return button;
    }

    static T Screen<T>(GameObject canvas, string name) where T : Component
    {
        var script = Add<T>(name, canvas);
        script.gameObject.AddComponent<Image>();
        return script;
    }

    /// <summary>What every scene holds: the canvas for notices and the cloud session.</summary>
    static GameObject Canvas()
    {
        // Each scene builds its own CloudServer and CotcGameObject, so a fresh pair exists after
        // every scene load.
        var canvas = Go("Canvas");
        Go("CloudServer").AddComponent<CloudServer>();
        Go("CotcGameObject").AddComponent<CotcGameObject>();
        return canvas;
    }

    static void Menu()
    {
        var canvas = Canvas();
        // GamerInstance and Music are created only in the menu scene.
        Go("GamerInstance").AddComponent<GamerInstance>();
        var sound = Go("Music");
        var music = sound.AddComponent<Music>();
        music.MusicSource = sound.AddComponent<AudioSource>();
        music.PlayMusic = music.PlaySFX = true;

        var ui = Add<UIManager>("UI", canvas);
        ui.Background = Add<Image>("Background", canvas);
        ui.Logo = Add<Image>("Logo", canvas);
        var start = Add<StartScene>("Start", canvas);
        start.VersionText = Label("版本", canvas);
        start.Name = Label("名字", canvas);
        start.MoneyText = Label("金币", canvas);
        start.IQCrystalText = Label("智商晶", canvas);
        start.NewName = Add<InputField>("新名字", canvas);
        start.NewName.textComponent = Label("Text", start.NewName.gameObject);
        // The start script's background list holds the same object as the UI manager's Background
        // image.
        start.Background = new[] { ui.Background.gameObject };

        var settings = Go("设置", canvas);
        Add<Toggle>("MT", settings);
        Add<Toggle>("ST", settings);
        music.VolumeSlider = Add<Slider>("VS", settings);
        // The volume slider starts at 1.
        music.VolumeSlider.value = 1;

        var shop = Add<Shop>("商店", canvas);
        // Every per-skin array is sized from SkinNames, and index i describes the same skin in all
        // of them. Prices and IsMoneys have three entries each, matching the three names.
        int skins = SkinNames.Length;
        shop.SkinNames = SkinNames;
        shop.Prices = new[] { 0, 100, 20 };
        shop.IsMoneys = new[] { true, true, false };
        shop.Sets = new List<string>();
        shop.AllSkinCounts = skins;
        shop.UI = ui;
        shop.Blanks = new GameObject[skins];
        shop.Previews = new Image[skins];
        shop.Names = new Text[skins];
        shop.Toggles = new Toggle[skins];
        shop.ChangeBlanks = new GameObject[skins];
        shop.ChangePreviews = new Image[skins];
        shop.ChangeNames = new Text[skins];
        shop.ChangeButtons = new UIButton[skins];
        for (int i = 0; i < skins; i++)
        {
            var slot = shop.Blanks[i] = Go("皮肤" + (i + 1), shop.gameObject);
            shop.Previews[i] = slot.AddComponent<Image>();
            shop.Names[i] = Label("名字", slot);
            shop.Toggles[i] = Add<Toggle>("选择", slot);
            // The toggle passes i + 1, so OnSelect receives the skin number counted from 1.
            shop.Toggles[i].onValueChanged.AddPersistent(shop, "OnSelect", i + 1);
            shop.ChangeButtons[i] = Btn("主题" + (i + 1), shop.gameObject);
            shop.ChangeBlanks[i] = shop.ChangeButtons[i].gameObject;
            shop.ChangePreviews[i] = shop.ChangeButtons[i].image;
            shop.ChangeNames[i] = shop.ChangeButtons[i].GetComponentInChildren<Text>();
            // The button's label starts as 主题n, the name Btn gives it, and is then overwritten
            // here.
            shop.ChangeNames[i].text = "New Text";
        }
        Btn("购买", shop.gameObject, shop, "Buy");
        // The confirm panel starts inactive, so Find and Show cannot reach it until something
        // activates it. 取消 deactivates it again through SetActive(false).
        shop.Confirm = Go("确认", shop.gameObject, false);
        Label("信息", shop.Confirm);
        Btn("确定", shop.Confirm);
        Btn("取消", shop.Confirm, shop.Confirm, "SetActive", false);

        var ranking = Add<Ranking>("排行榜", canvas);
        // Rows are all named 行, so their paths read like 无限/行#3.
        ranking.Prefabs = Rows(Go("无限", ranking.gameObject), 10);
        ranking.Prefabs2 = Rows(Go("方阵", ranking.gameObject), 10);
        ranking.Ranks = new Text[10];
        ranking.Names = new Text[10];
        ranking.Scores = new Text[10];
        var mine = Rows(Go("我的", ranking.gameObject), 2);
        // Labels are read by child order: 名次 at 0, 名字 at 1 and 分数 at 2. Each of the two rows
        // supplies one entry to each array.
        ranking.MyRank = mine.Select(r => r.GetComponentsInChildren<Text>()[0]).ToArray();
        ranking.MyName = mine.Select(r => r.GetComponentsInChildren<Text>()[1]).ToArray();
        ranking.MyScore = mine.Select(r => r.GetComponentsInChildren<Text>()[2]).ToArray();

        var ad = Go("Ad").AddComponent<Ad>();
        var forum = Go("Forum").AddComponent<Forum>();
        var menu = Go("菜单", canvas);
        Btn("无尽模式", menu, start, "OnStartEndless");
        Btn("闯关模式", menu, start, "OnStartPainful");
        Btn("方阵模式", menu, start, "OnStartChallenge");
        Btn("创造模式", menu, start, "OnStartCreate");
        Btn("本地关卡", menu, start, "OnStartUnique");
        Btn("改名", menu, start, "ChangeNewName");
        Btn("加群", menu, start, "JoinChatGroup");
        Btn("官网", menu, start, "OpenURL", "https://example.com/");
        Btn("论坛", menu, forum, "ShowForum");
        Btn("商店", menu, shop, "GenerateSets");
        Btn("主题", menu, shop, "GenerateChangeSets");
        // Both ranking buttons call the same Generate and differ only in the board name they pass.
        Btn("无尽排行", menu, ranking, "Generate", "无限排行榜");
        Btn("方阵排行", menu, ranking, "Generate", "方阵排行榜");
        Btn("成就", menu, start, "OnProgramming");
    }

    static GameObject[] Rows(GameObject parent, int count) => Enumerable.Range(0, count).Select(_ =>
    {
        var row = Go("行", parent);
        Label("名次", row);
        Label("名字", row);
        Label("分数", row);
        return row;
    }).ToArray();

    /// <summary>Scene 1 (endless) and scene 2 (challenge).</summary>
    static void Round(bool challenge)
    {
        var canvas = Canvas();
        var ad = Go("Ad").AddComponent<Ad>();
        var generator = Screen<Generator>(canvas, "游戏");
        // isEndless is set for both round scenes, and the challenge flag alone tells them apart.
        generator.isEndless = true;
        generator.isChallenge = challenge;
        generator.ButtonPre = tile;
        generator.Buttons = new List<Button>();
        generator.Parent = Go("按钮", generator.gameObject);
        ((RectTransform)generator.Parent.transform).sizeDelta = new Vector2(800, 800);
        // Only the challenge round lays out its tiles on a grid.
        if (challenge) generator.Parent.AddComponent<GridLayoutGroup>();
        generator.Title = Label("标题", canvas);
        generator.Progress = Label("进度", canvas);
        generator.TimerText = Label("时间", canvas);
        generator.PassLevel = Go("过关面板", canvas);
        Btn("下一关", generator.PassLevel, generator, "Pass");
        generator.FailLevel = Go("失败面板", canvas);
        Btn("复活", generator.FailLevel, generator, "Revive");
        // The ad button's object is stored separately from the panel.
        generator.AdBtn = Btn("看广告复活", generator.FailLevel, ad, "ShowAd").gameObject;
        Btn("重置", generator.FailLevel, generator, "Reset");
        Btn("返回", generator.FailLevel, generator, "Back");
        if (challenge)
        {
            // The zoom slider runs from 0.5 to 2 and starts at 1. It exists only in the challenge
            // scene.
            generator.ZoomSlider = Add<Slider>("缩放", canvas);
            generator.ZoomSlider.minValue = 0.5f;
            generator.ZoomSlider.maxValue = 2;
            generator.ZoomSlider.value = 1;
            generator.ZoomText = Label("缩放倍数", canvas);
            Btn("切换", canvas, generator, "Switch");
        }
    }

    static void LevelSelect()
    {
        var canvas = Canvas();
        var loader = Screen<PainfulLoader>(canvas, "关卡选择");
        loader.Viewport = Go("Viewport", loader.gameObject);
        // The range only sets the count of 30. All buttons share the name 关卡, so paths read 关卡#0
        // to 关卡#29.
        loader.Buttons = Enumerable.Range(1, Levels).Select(_ => Btn("关卡", loader.Viewport).gameObject).ToArray();
        // The hint starts inactive but is tagged Notice, so Player prints its text once it is
        // shown.
        loader.Notice = Go("提示", canvas, false);
        loader.Notice.tag = "Notice";
        Label("Text", loader.Notice);
        Btn("返回", canvas, loader, "Back");
    }

    static void Editor()
    {
        var canvas = Canvas();
        var creator = Screen<Creator>(canvas, "编辑器");
        creator.Buttons = new List<Button>();
        // Parent and Content are the same object, seen once as a Transform and once as a
        // RectTransform.
        creator.Parent = Go("Content", creator.gameObject).transform;
        creator.Content = (RectTransform)creator.Parent;
        creator.TimeText = Label("时间", canvas);
        creator.ButtonsText = Label("数量", canvas);
        Btn("加按钮", canvas, creator, "AddBtn");
        Btn("减按钮", canvas, creator, "DeleteBtn");
        Btn("加秒", canvas, creator, "AddTime");
        Btn("减秒", canvas, creator, "DeleteTime");
        var name = Add<InputField>("关卡名", canvas);
        name.textComponent = Label("Text", name.gameObject);
        // SaveText receives the name field's Text component as its argument.
        Btn("保存", canvas, creator, "SaveText", name.textComponent);
        Btn("返回", canvas, creator, "Back");
    }

    static void LocalLevels()
    {
        var canvas = Canvas();
        var loader = Screen<UniqueLevelLoader>(canvas, "本地关卡");
        loader.LevelPre = entry;
        loader.Parent = Go("列表", loader.gameObject).transform;
        Btn("返回", canvas, loader, "Back");
    }

    static void LocalLevel()
    {
        var canvas = Canvas();
        var generator = Screen<UniqueGenerator>(canvas, "本地关卡");
        generator.Level = new List<string>();
        generator.Buttons = new List<Button>();
        generator.Parent = Go("按钮", generator.gameObject).transform;
        generator.Name = Label("名字", canvas);
        generator.TimerText = Label("时间", canvas);
        generator.Progress = Label("进度", canvas);
        // Both end panels start hidden, and each gets the same Restart and Back buttons.
        generator.Successed = Go("成功面板", canvas, false);
        generator.Failed = Go("失败面板", canvas, false);
        foreach (var panel in new[] { generator.Successed, generator.Failed })
        {
            Btn("重来", panel, generator, "Restart");
            Btn("返回", panel, generator, "Back");
        }
    }

    /// <summary>
    /// Level n: 3 + n / 3 tiles, unlit by 1 + n / 4 presses on a lit row, so that pressing the same
    /// tiles wins; one step to spare.
    /// </summary>
    static void Level(int n)
    {
        var canvas = Canvas();
        var generator = Screen<Generator>(canvas, "关卡");
        var panel = Go("游戏面板", canvas);
        Label("步数", panel);
        Label("标题", panel);
        Label("进度", panel);
        generator.Parent = Go("按钮", panel);
        var end = Go("结局面板", canvas);
        Btn("next (2)", end);
        Btn("返回", end);
        generator.FailLevel = Go("失败面板", canvas);
        Btn("重来", generator.FailLevel, generator, "Failed");
        Btn("返回", generator.FailLevel, generator, "Back");

        // Level 1 gets 3 tiles and 1 press, level 7 gets 5 tiles and 2 presses, and level 30 gets
        // 13 tiles and 8 presses.
        int count = 3 + n / 3, presses = 1 + n / 4;
        // Seeding with the level number gives every run the same layout for the same level.
        var random = new System.Random(n);
        bool[] lit;
        do
        {
            // Each chosen tile flips itself and its neighbours, clipped at the row's ends. On
            // level 1, pressing the middle of 3 tiles leaves all three unlit. Take picks distinct
            // tiles. If the flips cancel out and every tile is lit again, the draw is repeated, so
            // no level starts with every tile lit.
            lit = Enumerable.Repeat(true, count).ToArray();
            foreach (int p in Enumerable.Range(0, count).OrderBy(_ => random.Next()).Take(presses))
                for (int j = System.Math.Max(0, p - 1); j <= System.Math.Min(count - 1, p + 1); j++)
                    lit[j] = !lit[j];
        } while (lit.All(l => l));
        generator.ButtonObjects = new GameObject[count];
        generator.Buttons = new List<Button>();
        for (int i = 0; i < count; i++)
        {
            // Each copy is renamed to Button, so tiles are reached as Button#0, Button#1 and so
            // on.
            var t = generator.ButtonObjects[i] = Object.Instantiate(tile, generator.Parent.transform);
            t.name = "Button";
            var button = t.GetComponent<Button>();
            button.isEndless = false;
            // A tile's pressed state is its lit state from the draw above.
            button.IsPressed = lit[i];
            generator.Buttons.Add(button);
        }
        generator.AllButtonCount = count;
        // With one step to spare, level 8 has 3 presses and allows 4 steps.
        generator.Steps = presses + 1;
    }
}
