/*
 * Runs one board of toggleable buttons in one of three modes: a fixed level (neither flag set),
 * endless (isEndless), or a square grid (isChallenge, which is built only when isEndless is also
 * set). Start sizes the grid and either wires the buttons already placed in the scene or generates
 * random ones. Update then counts lit buttons every frame, refreshes the labels, ticks the endless
 * timer and shows the pass or fail panel, disabling itself once a level is decided. Progress lives
 * in PlayerPrefs keys that are read throughout. Pass, Reset, Back and Revive change those keys,
 * report through CloudServer and move between scenes. NoticeText shows a short message and, unless
 * told otherwise, loads the next scene when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Generator : MonoBehaviour
{
    void Start()
    {
        // The background sprite path is built from the stored theme number, which defaults to 1.
        GetComponent<Image>().sprite = Resources.Load<Sprite>("主题/" + PlayerPrefs.GetInt("主题",1) + "/Background");

        if (SceneManager.sceneCountInBuildSettings != 0 && SceneManager.sceneCountInBuildSettings != 3)
        {
            // The overlay stays for about one second of timer. Update destroys it when timer runs
            // out, and the endless Timer does not tick until then.
            Countdown = Instantiate(Resources.Load<GameObject>("Go"), GameObject.Find("Canvas").transform);
            timer = 1;
        }


        if (CloudServer == null)
        {
            // Update repeats this lookup every frame while the field is still null.
            CloudServer = FindObjectOfType<CloudServer>();
        }

        // Fixed levels use the buttons placed in the scene. At this point AllButtonCount is still
        // the inspector value, and Buttons must already hold that many entries, because the loop
        // assigns by index rather than adding.
        if (!isEndless)
        {
            for (int i = 0; i < AllButtonCount; i++)
            {
                Buttons[i] = ButtonObjects[i].GetComponent<Button>();
                Buttons[i].index = i;
            }
        }
        

        if (isEndless)
        {
            if (PlayerPrefs.GetInt("无尽进度", 1) >= 3 && !isChallenge)
            {
                // When progress is 3 or more, both bounds are the progress itself. Square mode
                // squares the side, so progress 4 gives 16 buttons.
                AllButtonCount = Random.Range(PlayerPrefs.GetInt("无尽进度", 1), PlayerPrefs.GetInt("无尽进度", 1));
            }
            else if (PlayerPrefs.GetInt("无尽进度", 1) < 3 && !isChallenge)
            {
                AllButtonCount = 3;
            }
            else
            {
                AllButtonCount = PlayerPrefs.GetInt("方阵进度", 1) * PlayerPrefs.GetInt("方阵进度", 1);
            }

            Generate(AllButtonCount);
            if (isEndless && !isChallenge)
            {
                int index = PlayerPrefs.GetInt("无尽进度", 1);
                // The float divisor keeps the fraction. At progress 12 with 12 buttons, this gives
                // 12 + 12 / 5.0 = 14.4 seconds. Square mode at progress 4 gets 24 seconds.
                Timer = AllButtonCount + index / 5.0f;
            }
            else
            {
                Timer = PlayerPrefs.GetInt("方阵进度", 1) * 6;
            }
        }
        else if (!isEndless && !isChallenge)
        {
            // Overwrites the inspector value with the number of placed objects, which Update loops
            // over.
            AllButtonCount = ButtonObjects.Length;
        }

        ProgressIndex = PlayerPrefs.GetInt("闯关进度", 1);
        if ((AllButtonCount > 20) && !isChallenge)
        {
            // Rounds the count up to whole rows of four, 200 units each, e.g. 22 buttons give 24 /
            // 4 * 200 = 1200. An exact multiple adds no row (24 gives 1200 too).
            Parent.GetComponent<RectTransform>().sizeDelta = new Vector2(Parent.GetComponent<RectTransform>().sizeDelta.x, (AllButtonCount + 3) / 4 * 200);
        }
        else if (isChallenge)
        {
            Parent.GetComponent<RectTransform>().sizeDelta = new Vector2(800f, 800f);
            // The cell side is 800 divided by the square root of the count, so 16 buttons get
            // 200-unit cells that fill the 800 by 800 grid exactly.
            Parent.GetComponent<GridLayoutGroup>().cellSize = new Vector2(800f / (float)System.Math.Sqrt(AllButtonCount), 800f / (float)System.Math.Sqrt(AllButtonCount));
        }
        

        if (!isEndless && !isChallenge)
        {
            // Only fixed levels look these objects up by path. In the other modes Title, Progress
            // and PassLevel must come from the inspector, because Update writes to them in every
            // mode.
            StepText = GameObject.Find("Canvas/游戏面板/步数").GetComponent<Text>();
            Title = GameObject.Find("Canvas/游戏面板/标题").GetComponent<Text>();
            Progress = GameObject.Find("Canvas/游戏面板/进度").GetComponent<Text>();
            PassLevel = GameObject.Find("Canvas/结局面板");
            GameObject.Find("Canvas/结局面板/next (2)").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(Pass);
            GameObject.Find("Canvas/结局面板/返回").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(Back);
            PassLevel.SetActive(false);

            // The scene name must be a bare number, or int.Parse throws. Failed and NoticeText
            // rebuild the scene paths from this value.
            Level = int.Parse(Application.loadedLevelName);
        }
    }

    public CloudServer CloudServer;

    public GameObject ButtonPre;//预制体
    public GameObject Parent;//Grid Layoutgroup的父物体
    public GameObject PassLevel;//游戏结束菜单
    public GameObject FailLevel;//游戏失败菜单
    public GameObject[] ButtonObjects;
    public GameObject AdBtn;
    private GameObject Countdown;

    public Text Title;//关卡标题
    public Text Progress;//点亮进度
    public Text StepText;//步数
    public Text TimerText;
    public Text ZoomText;

    public Slider ZoomSlider;
    public int Level;//关卡数
    public int ProgressIndex;
    public int AllButtonCount;//全部的按钮数
    public int Steps;
    /// <summary>
    /// Set to 1 by Revive and consumed, then cleared, by the next Update.
    /// </summary>
    public int ReviveAmount;
    /// <summary>
    /// Seconds left in endless and square modes. This is separate from the lowercase timer, which
    /// holds the countdown overlay's remaining seconds.
    /// </summary>
    public float Timer;
    public List<Button> Buttons;//按钮脚本
    public bool isEndless;//是否无尽关卡
    public bool isChallenge;
    public bool Vertical;
    public float timer;
    void Update()
    {
        if (isChallenge)
        {
            // Square mode scales the whole grid by the slider value. The label is rounded to two
            // decimals.
            Parent.GetComponent<RectTransform>().localScale = new Vector3(ZoomSlider.value, ZoomSlider.value);
            ZoomText.text = System.Math.Round(ZoomSlider.value,2) + "倍缩放";
        }
        if (timer > 0) { timer -= Time.deltaTime; }
        else
        {
            // Once timer reaches zero, this runs every frame. In scenes where no overlay was made,
            // Countdown is never assigned.
            DestroyImmediate(Countdown);
        }
        if (CloudServer == null)
        {
            CloudServer = FindObjectOfType<CloudServer>();
        }
        
        if (isEndless && !isChallenge)
        {
            Title.text = "无尽模式第" + PlayerPrefs.GetInt("无尽进度", 1) + "关";
        }
        else if (!isEndless && !isChallenge)
        {
            Title.text = "闯关模式第" + Level + "关";
        }
        else
        {
            Title.text = "方阵模式第" + PlayerPrefs.GetInt("方阵进度", 1) + "关";
        }

        int PressCount = 0;//已亮按钮数

        for (int i = 0; i < AllButtonCount; i++)
        {
            if (Buttons[i].IsPressed)
            {
                PressCount++;
            }
        }
        Progress.text = PressCount + "/" + AllButtonCount;
        // A fixed level that ends with Steps below zero fails even with every button lit. Steps of
        // exactly zero still passes.
        if (PressCount == AllButtonCount)//若已亮按钮数相同，则游戏结束
        {
            if (!isEndless && Steps < 0)
            {
                AudioSource Source = FindObjectOfType<AudioSource>();
                if (Source.GetComponent<Music>().PlaySFX)
                {
                    Source.PlayOneShot(Resources.Load<AudioClip>("资源/音频资源/失败音效"));
                }
                FailLevel.SetActive(true);
                // Disabling the component stops Update, so the panel and the sound fire only once.
                enabled = false;
            }
            else
            {
                PassLevel.SetActive(true);
                AudioSource Source = FindObjectOfType<AudioSource>();
                if (Source.GetComponent<Music>().PlaySFX)
                {
                    Source.PlayOneShot(Resources.Load<AudioClip>("资源/音频资源/过关音效"));
                }
                enabled = false;
            }
        }
        else
        {
            PassLevel.SetActive(false);
        }
        
        if (!isEndless)
        {
            StepText.text = Steps + "步";
        }
        

        // Running out of steps with any button unlit fails the level. For example, 0 steps left
        // with 15 of 16 lit fails.
        if (!isEndless && Steps <= 0 && PressCount != AllButtonCount)//步数用光，游戏失败
        {
            AudioSource Source = FindObjectOfType<AudioSource>();
            if (Source.GetComponent<Music>().PlaySFX)
            {
                Source.PlayOneShot(Resources.Load<AudioClip>("资源/音频资源/失败音效"));
            }
            FailLevel.SetActive(true);
            enabled = false;
        }
        else
        {
            FailLevel.SetActive(false);
        }

        if (isEndless)
        {
            TimerText.text = "剩余" + System.Math.Round(Timer,1) + "秒";
            // The clock pauses once the board is solved or while the overlay is still up. When it
            // drops below zero, the fail panel shows but Update stays enabled, so a later revive
            // can restore the time and hide the panel again on the following frame.
            if (Timer >= 0)
            {
                if (PressCount != AllButtonCount)
                {
                    if (timer <= 0) { Timer -= Time.deltaTime; }
                    
                }
                FailLevel.SetActive(false);
            }
            else
            {
                FailLevel.SetActive(true);
            }
        }

        if (ReviveAmount > 0)
        {
            ReviveAmount = 0;
            // Restores the full time with the same formula Start uses.
            if (isEndless && !isChallenge)
            {
                int index = PlayerPrefs.GetInt("无尽进度", 1);
                Timer = AllButtonCount + index / 5.0f;
            }
            else
            {
                Timer = PlayerPrefs.GetInt("方阵进度", 1) * 6;
            }
        }

        // The ad button is changed only when an Ad object exists. Otherwise it keeps its current
        // state.
        if (FindObjectsOfType<Ad>().Length != 0)
        {
            if (FindObjectOfType<Ad>().AdEnable())
            {
                AdBtn.SetActive(true);
            }
            else
            {
                AdBtn.SetActive(false);
            }
        }
    }

    public void Pass()//过关
    {
        if (isEndless && !isChallenge)
        {
            // Matching or beating the stored best pays progress * 5 gold, plus the same number of
            // crystals on every tenth level. At progress 20 that is 100 of each. Progress is
            // raised before PostScore, so the new value is what gets posted.
            if (PlayerPrefs.GetInt("无尽最高进度",0) <= PlayerPrefs.GetInt("无尽进度",1))
            {
                CloudServer.SetBalance(PlayerPrefs.GetInt("无尽进度",1)*5,"Money");
                if (PlayerPrefs.GetInt("无尽进度",1)%10 == 0)
                {
                    CloudServer.SetBalance(PlayerPrefs.GetInt("无尽进度",1)*5,"IQCrystal");
                    StartCoroutine(NoticeText("获得" + PlayerPrefs.GetInt("无尽进度",1)*5 + "金币以及" + PlayerPrefs.GetInt("无尽进度",1)*5 +"智商晶",0.5f));
                }
                else
                {
                    // The notice uses the default ChangeScene, so scene 1 reloads after half a
                    // second and builds the next board from the raised progress.
                    StartCoroutine(NoticeText("获得" + PlayerPrefs.GetInt("无尽进度",1)*5 + "金币",0.5f));
                }
                PlayerPrefs.SetInt("无尽进度", PlayerPrefs.GetInt("无尽进度", 1) + 1);
                CloudServer.PostScore("无限排行榜", PlayerPrefs.GetInt("无尽进度", 1));
                CloudServer.SetBalance(1, "无尽最高进度");
            }
            else
            {
                // Replaying below the record still advances the run but pays a flat 10 gold.
                PlayerPrefs.SetInt("无尽进度", PlayerPrefs.GetInt("无尽进度", 1) + 1);
                CloudServer.SetBalance(10, "Money");
                CloudServer.PostScore("无限排行榜", PlayerPrefs.GetInt("无尽进度", 1));
                StartCoroutine(NoticeText("未超越最高记录" +PlayerPrefs.GetInt("无尽最高进度",0) + "，奖励10金币给予鼓励！", 0.5f));
            }
        }
        else if (!isEndless && !isChallenge)
        {
            // Rewards come only when passing the highest unlocked level. This branch writes no
            // PlayerPrefs itself.
            if (PlayerPrefs.GetInt("闯关进度", 1) == Level)
            {
                // The check adds the coming raise, so a crystal comes when the new progress is a
                // multiple of five.
                if ((PlayerPrefs.GetInt("闯关进度",1)+1)%5 == 0 )
                {
                    CloudServer.SetBalance(1,"IQCrystal");
                    StartCoroutine(NoticeText("获得5金币以及1智商晶", 0.5f));
                }
                else
                {
                    StartCoroutine(NoticeText("获得5金币", 0.5f));
                }
                CloudServer.SetBalance(5,"Money");
                // A delta of one: the cloud and, once the post succeeds, the local progress become Level + 1.
                CloudServer.SetBalance(1,"闯关进度");
                Resources.UnloadUnusedAssets();
            }
            else
            {
                // The notice still loads Level + 1 when it ends.
                StartCoroutine(NoticeText("已过该关卡，不获得奖励", 0.5f));
            }
        }
        else if (isChallenge)
        {
            if (PlayerPrefs.GetInt("方阵最高进度", 0) <= PlayerPrefs.GetInt("方阵进度", 1))
            {
                // At progress 3 this pays 30 gold and 6 crystals.
                CloudServer.SetBalance(PlayerPrefs.GetInt("方阵进度", 1) * 10, "Money");
                CloudServer.SetBalance(PlayerPrefs.GetInt("方阵进度", 1) * 2, "IQCrystal");
                StartCoroutine(NoticeText("获得" + PlayerPrefs.GetInt("方阵进度", 1) * 10 + "金币以及" + PlayerPrefs.GetInt("方阵进度", 1) * 2 + "智商晶", 0.5f));
                PlayerPrefs.SetInt("方阵进度", PlayerPrefs.GetInt("方阵进度", 1) + 1);
                CloudServer.PostScore("方阵排行榜", PlayerPrefs.GetInt("方阵进度", 1));
                CloudServer.SetBalance(1, "方阵最高进度");
            }
            else
            {
                PlayerPrefs.SetInt("方阵进度", PlayerPrefs.GetInt("方阵进度", 1) + 1);
                CloudServer.SetBalance(20, "Money");
                CloudServer.PostScore("方阵排行榜", PlayerPrefs.GetInt("方阵进度", 1));
                StartCoroutine(NoticeText("未超越最高记录" + PlayerPrefs.GetInt("方阵最高进度", 0) + "，奖励20金币给予鼓励！", 0.5f));
            }
        }
    }
    /// <summary>
    /// Posts the current progress before clearing it. It then reloads the mode's own scene: index 1
    /// for endless, index 2 for square.
    /// </summary>
    public void Reset()//重置
    {
        if (!isChallenge)
        {
            CloudServer.PostScore("无限排行榜", PlayerPrefs.GetInt("无尽进度", 1));
            PlayerPrefs.SetInt("无尽进度", 1);
            Resources.UnloadUnusedAssets();
            Application.LoadLevel(1);
        }
        else if (isChallenge)
        {
            CloudServer.PostScore("方阵排行榜", PlayerPrefs.GetInt("方阵进度", 1));
            PlayerPrefs.SetInt("方阵进度", 1);
            Resources.UnloadUnusedAssets();
            Application.LoadLevel(2);
        }

    }

    public void Failed()//失败，重来一次
    {
        Resources.UnloadUnusedAssets();
        // Reloads the same fixed level through the numbered path parsed into Level.
        SceneManager.LoadScene("Scenes/Painful/" + Level);
    }
    public void Back()//返回主菜单
    {
        // Clears both runs' progress whichever mode is active.
        PlayerPrefs.SetInt("无尽进度", 1);
        PlayerPrefs.SetInt("方阵进度", 1);
        if (isEndless) { StartCoroutine(NoticeText("返回主页，进度清零！", 0.5f, ChangeScene:false)); }
        Resources.UnloadUnusedAssets();
        Application.LoadLevel(0);

    }
    /// <summary>
    /// The 20-crystal balance is checked against the local PlayerPrefs value. The time itself is
    /// restored by Update through ReviveAmount.
    /// </summary>
    public void Revive()
    {
        if (PlayerPrefs.GetInt("IQCrystal",0) >= 20 )
        {
            StartCoroutine(NoticeText("复活成功！",0.5f,ChangeScene:false));
            CloudServer.SetBalance(-20,"IQCrystal");
            ReviveAmount = 1;
        }
        else
        {
            StartCoroutine(NoticeText("余额不足！",0.5f,ChangeScene:false));
        }
    }
    public IEnumerator NoticeText(string text, float duration = 0.5f,bool ChangeScene =true)
    {
        // Removes any earlier notices first, so only one shows at a time. Destroy takes effect at
        // the end of the frame, so the repeated tag lookup returns the same array throughout the
        // loop.
        if (GameObject.FindGameObjectsWithTag("Notice").Length != 0)
        {
            for (int i = 0, j = GameObject.FindGameObjectsWithTag("Notice").Length; i < j; i++)
            {
                Destroy(GameObject.FindGameObjectsWithTag("Notice")[i]);
            }
        }
        GameObject Panel = Instantiate(Resources.Load<GameObject>("Notice"), GameObject.Find("Canvas").transform);
        Panel.SetActive(true);
        Panel.GetComponentInChildren<Text>().text = text;
        yield return new WaitForSeconds(duration);
        Destroy(Panel);
        // Without ChangeScene set to false, the message always leads on: to scene 1 for endless,
        // to Level + 1 for fixed levels, and to scene 2 for square mode.
        if (ChangeScene)
        {
            if (isEndless && !isChallenge)
            {
                SceneManager.LoadScene(1);
            }
            else if (!isEndless && !isChallenge)
            {
                SceneManager.LoadScene("Scenes/Painful/" + (Level + 1));
            }
            else
            {
                SceneManager.LoadScene(2);
            }
        }
    } 
    /// <summary>
    /// The parameter hides the field of the same name. Buttons must start empty, so that Buttons[i]
    /// refers to the instance just added.
    /// </summary>
    public void Generate(int AllButtonCount)
    {
        for (int i = 0; i < AllButtonCount; i++)
        {
            GameObject Go = Instantiate(ButtonPre, Parent.transform);
            Buttons.Add(Go.GetComponent<Button>());
            Buttons[i].IsPressed = false;
            Buttons[i].Generator = this;

            if (!isChallenge)
            {
                // Values 0 through 40 out of 0 through 99 pass, so each button has a 41 in 100
                // chance of starting lit.
                if (Random.Range(0,100) <= 40)
                {
                    Buttons[i].OnPress();
                }
            }
            else
            {
                if (Random.Range(0,100) <= 40)
                {
                    // Square mode sets the flag directly instead of calling OnPress.
                    Buttons[i].IsPressed = true;
                }
            }
        }
    }

    public void Switch()
    {
        // Flips the orientation and shows a notice that keeps the current scene.
        Vertical = !Vertical;
        if (Vertical) { StartCoroutine(NoticeText("切换到竖排按钮相连", 0.5f, ChangeScene: false)); }
        else { StartCoroutine(NoticeText("切换到横排按钮相连", 0.5f, ChangeScene: false)); }
    }
}
