using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One short test a job of ../shared/JOBS.md, driven by the player's commands.</summary>
public class Jobs : Game
{
    [Fact]
    public void MenuSignsInAndShowsTheSave()
    {
        Assert.True(Saw("Notice: 登入成功！"));
        Assert.Equal("Ver 1.0", Text("Canvas/版本"));
        Assert.Equal("Guest", Text("Canvas/名字"));
        Assert.Equal("主题/1/Background", Sprite("Canvas/Background"));
        Assert.Equal("主题/1/Logo", Sprite("Canvas/Logo"));
        Assert.Equal(1, Pref("闯关进度"));
        Assert.Equal("1", PlayerPrefs.GetString("Sets"));
        Do("click Canvas/菜单/闯关模式", "click Canvas/返回", "wait 0.1");
        Assert.Single(Out.ToString().Split('\n'), l => l.StartsWith("Signed in"));
    }

    [Fact]
    public void LevelModeClearsTheFirstLevel()
    {
        Do("click Canvas/菜单/闯关模式", "wait 0.1");
        Assert.Equal("第1关", Text("Canvas/关卡选择/Viewport/1/Text"));
        Assert.Equal("未解锁", Text("Canvas/关卡选择/Viewport/2/Text"));
        Do("click Canvas/关卡选择/Viewport/1", "wait 0.1");
        Solve("Canvas/游戏面板/按钮", Row);
        Assert.True(Shown("Canvas/结局面板"));
        Do("click Canvas/结局面板/next (2)", "wait 0.6");
        Assert.Equal(5, Pref("Money"));
        Assert.Equal("2", Application.loadedLevelName);
    }
}
