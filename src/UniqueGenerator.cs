/*
 * Plays a player-made level chosen by the PlayerPrefs key "LevelName". The text from Creator.Read
 * is split on spaces: the first token is the time limit in seconds, and each later token produces
 * one button under Parent. Update counts pressed buttons every frame and shows progress and
 * remaining time. The timer runs down until every button is pressed, which shows Successed, or
 * until it reaches zero, which shows Failed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UniqueGenerator : MonoBehaviour
{
    public string LevelName;
    public GameObject ButtonPre;
    public GameObject Failed;
    public GameObject Successed;
    public float Timer;
    public Transform Parent;

    public List<string> Level;
    public List<Button> Buttons;


    public Text TimerText;
    public Text Name;
    public Text Progress;
    // Start is called before the first frame update
    void Start()
    {
        gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("主题/" + PlayerPrefs.GetInt("主题", 1) + "/Background");
        LevelName = PlayerPrefs.GetString("LevelName", "Test");
        ButtonPre = Resources.Load<GameObject>("Button");
        string Text = Creator.Read(LevelName);
        int j = Text.Split(' ').Length;
        for (int i = 0; i < j; i++)
        {
            Level.Add(Text.Split(' ')[i]);
        }
        Timer = float.Parse(Level[0]);
        for (int i=1;i<Level.Count;i++)
        {
            GameObject Go = Instantiate(ButtonPre,Parent);
            Go.GetComponent<Button>().isEndless = false;
            Go.GetComponent<Button>().index = i - 1;
            // A token containing "1" starts pressed, and index is the token's position minus one.
            // For example, the text "30 0 1" gives a 30-second limit and two buttons, with the
            // second one already pressed.
            if (Level[i].Contains("1"))
            {
                Go.GetComponent<Button>().IsPressed = true;
            }
            Buttons.Add(Go.GetComponent<Button>());
        }
        if(Buttons.Count > 20)
        {
            // Rows of 4 at 200 units each. 22 buttons give (22+3)/4 = 6 rows, or 1200; 24 give
            // (24+3)/4 = 6 rows too.
            Parent.GetComponent<RectTransform>().sizeDelta = new Vector2(Parent.GetComponent<RectTransform>().sizeDelta.x, (Buttons.Count + 3) / 4 * 200);
        }
    }

    // Update is called once per frame
    void Update()
    {
        int clicked = 0;
        for(int i=0;i<Buttons.Count;i++)
        {
            if(Buttons[i].IsPressed)
            {
                clicked += 1;
            }
        }
        Progress.text = clicked + "/" + Buttons.Count;
        TimerText.text = "剩余" + System.Math.Round(Timer, 1) + "秒";
        Name.text = LevelName;
        if(Timer > 0)
        {
            // Success stops the countdown, so Failed never appears afterwards. A level with no
            // buttons succeeds on the first frame, because 0 equals 0.
            if(clicked == Buttons.Count)
            {
                Successed.SetActive(true);
            } else
            {
                Timer -= Time.deltaTime;
            }
        } else
        {
            Failed.SetActive(true);
        }
    }
    public void Restart()
    {
        Application.LoadLevel(Application.loadedLevel);
    }

    public void Back()
    {
        Application.LoadLevel(0);
    }
}
