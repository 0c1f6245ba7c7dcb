/*
 * Drives a level editor in which the player adds or removes buttons, marks some as pressed and
 * sets a time limit. Update turns the current state into counters, a scroll content height and the
 * List string every frame, so SaveText writes what the last frame saw. Saved levels are text files
 * in a LocalLevel folder under the persistent data path, holding the timer followed by one 1 or 0
 * per button. The static Read, GetLocalLevels and LevelCounts read that same folder back without
 * needing an instance.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Creator : MonoBehaviour
{
    public List<Button> Buttons;
    public GameObject Button;
    public Transform Parent;
    public RectTransform Content;
    [SerializeField] private int AllButtonCount;
    public Text TimeText;
    public Text ButtonsText;
    public float Timer;
    public string List;

    private void Start()
    {
        // The background sprite comes from the stored theme number, with theme 1 when none is
        // stored.
        gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("主题/" + PlayerPrefs.GetInt("主题", 1) + "/Background");
        Button = Resources.Load<GameObject>("Button");
        Timer = 1f;
    }

    private void Update()
    {
        AllButtonCount = Buttons.Count;
        // Up to 20 buttons the content keeps its height; beyond that the height follows the row
        // count.
        if (AllButtonCount > 20)
        {
            // Rounds the count up to whole rows of 4 at 200 units each, e.g. 21 buttons give 24 /
            // 4 * 200 = 1200; an exact multiple adds no row.
            Content.sizeDelta = new Vector2(Content.sizeDelta.x, (AllButtonCount + 3) / 4 * 200);
        }

        int PressCount = 0;
        for (int i = 0; i < AllButtonCount; i++)
        {
            if (Buttons[i].IsPressed)
            {
                PressCount++;
            }
        }

        ButtonsText.text = PressCount + "/" + AllButtonCount;
        // The timer is shown rounded to one decimal place.
        TimeText.text = "剩余" + Math.Round(Timer, 1) + "秒";
        // List is rebuilt from scratch each frame, with a 1 for each pressed button and a 0
        // otherwise, separated by single spaces; e.g. pressed, not pressed, pressed gives "1 0 1".
        List = "";
        for (int i = 0; i < Buttons.Count; i++)
        {
            if (Buttons[i].IsPressed)
            {
                List += "1";
            }
            else
            {
                List += "0";
            }

            if (i != Buttons.Count - 1)
            {
                List += " ";
            }
        }
    }

    public void AddBtn()
    {
        GameObject Go = Instantiate(Button, Parent);
        // New buttons are marked not endless and appended, so their order in List is their
        // creation order.
        Go.GetComponent<Button>().isEndless = false;
        Buttons.Add(Go.GetComponent<Button>());
    }

    public void DeleteBtn()
    {
        // With no buttons left there is nothing to delete.
        if (Buttons.Count == 0)
        {
            return;
        }
        // Removes the newest button by destroying its object and dropping its entry from the list.
        Destroy(Buttons[Buttons.Count - 1].gameObject);
        Buttons.Remove(Buttons[Buttons.Count - 1]);
    }

    public void AddTime()
    {
        Timer++;
    }

    public void DeleteTime()
    {
        // Timer starts at 1 and these methods move it in whole seconds, so this check keeps it at
        // 1 or more.
        if (Timer > 1f)
        {
            Timer--;
        }
    }

    public void SaveText(string Name)
    {
        if (!Directory.Exists(Application.persistentDataPath + "//LocalLevel"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "//LocalLevel");
        }

        // CreateText overwrites a file of the same name. The file holds the timer and then List,
        // e.g. a 3-second timer with buttons 1 0 1 gives "3 1 0 1".
        StreamWriter streamWriter = new FileInfo(Application.persistentDataPath + "//LocalLevel/" + Name + ".txt").CreateText();
        streamWriter.Write(Timer + " " + List);
        streamWriter.Close();
        streamWriter.Dispose();
        print("存储成功");
    }


    public void SaveText(Text Name)
    {
        // An empty name only shows a notice and saves nothing.
        if (Name.text == "")
        {
            StartCoroutine(NoticeText("请为关卡命名"));
        }
        else
        {
            if (!Directory.Exists(Application.persistentDataPath + "//LocalLevel"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "//LocalLevel");
            }

            StreamWriter streamWriter = new FileInfo(Application.persistentDataPath + "//LocalLevel/" + Name.text + ".txt").CreateText();
            streamWriter.Write(Timer + " " + List);
            streamWriter.Close();
            streamWriter.Dispose();
            StartCoroutine(NoticeText("存储成功，正在返回主页面"));
            print(Application.persistentDataPath + "//LocalLevel/" + Name.text + ".txt");
        }
    }

    public static string Read(string Name)
    {
        StreamReader streamReader = null;
        try
        {
            // Any failure to open the file, such as a level that does not exist, returns null
            // instead of throwing.
            streamReader = new StreamReader(Application.persistentDataPath + "//LocalLevel/" + Name + ".txt");
        }
        catch (Exception)
        {
            return null;
        }

        string result = streamReader.ReadToEnd();
        streamReader.Close();
        return result;
    }

    public static string[] GetLocalLevels()
    {
        // The LocalLevel folder is only created on first save; until then there are no levels.
        DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath + "//" + "LocalLevel");
        if (!directoryInfo.Exists)
        {
            return new string[0];
        }
        string[] names = new string[directoryInfo.GetFiles("*.txt").Length];
        FileInfo[] files = directoryInfo.GetFiles("*.txt");
        for (int i = 0; i < names.Length; i++)
        {
            // File names lose ".txt" so they can be passed straight back to Read.
            names[i] = files[i].Name.Replace(".txt", "");
        }

        return names;
    }

    public static int LevelCounts()
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath + "//" + "LocalLevel");
        if (!directoryInfo.Exists)
        {
            return 0;
        }
        return directoryInfo.GetFiles("*.txt").Length;
    }

    public void Back()
    {
        // Loads the scene at build index 0.
        Application.LoadLevel(0);
    }

    public IEnumerator NoticeText(string text)
    {
        // Existing notices are removed first, then a new one is shown for 2 seconds.
        if (GameObject.FindGameObjectsWithTag("Notice").Length != 0)
        {
            for (int i = 0; i < GameObject.FindGameObjectsWithTag("Notice").Length; i++)
            {
                Destroy(GameObject.FindGameObjectsWithTag("Notice")[i]);
            }
        }

        GameObject Notice = Instantiate(Resources.Load<GameObject>("Notice"), GameObject.Find("Canvas").transform);
        Notice.SetActive(true);
        Notice.GetComponentInChildren<Text>().text = text;
        yield return new WaitForSeconds(2f);
        Destroy(Notice);
    }
}
