/*
 * Runs the skin shop and the skin-change list, keeping owned skins in PlayerPrefs key "Sets" as a
 * space-separated string of 1-based skin ids. The key defaults to "1", so skin 1 counts as owned
 * on a fresh save. GenerateSets and GenerateChangeSets each re-read that string into Sets and fill
 * parallel per-skin slot arrays. The buy list shows unowned skins, the change list shows owned
 * ones, and any slot left named "New Text" is hidden. OnSelect leaves one toggle on, Buy charges
 * for it through CloudServer after a confirmation, and Change passes an id to UIManager as the
 * theme.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    /// <summary>
    /// These arrays are indexed by skin id minus one. SkinNames, Prices and IsMoneys must each hold
    /// at least AllSkinCounts entries; an IsMoneys entry of true means the price is paid from
    /// Money, and false means it is paid from IQCrystal.
    /// </summary>
    public string[] SkinNames;
    public int[] Prices;
    public bool[] IsMoneys;

    public List<string> Sets;

    public GameObject[] Blanks;
    public Image[] Previews;
    public Text[] Names;
    public Toggle[] Toggles;

    public GameObject[] ChangeBlanks;
    public Image[] ChangePreviews;
    public Text[] ChangeNames;
    public UnityEngine.UI.Button[] ChangeButtons;

    public int AllSkinCounts;

    public UIManager UI;

    public GameObject Confirm;
    // Start is called before the first frame update
    void Start()
    {
        //启动游戏调用一次获取存档
        string[] Skins = PlayerPrefs.GetString("Sets", "1").Split(' ');
        // Start only appends to Sets, so any entries already set in the Inspector stay; both
        // Generate methods clear Sets before refilling it.
        int j = Skins.Length;
        for (int i = 0; i < j; i++)
        {
            Sets.Add(Skins[i]);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void GenerateChangeSets()
    {
        for (int i = 0; i < AllSkinCounts; i++)
        {
            // The string is re-read on every pass, so a purchase saved since the last call is
            // seen. For example, "1 3" yields Sets {"1","3"}, so slots 0 and 2 are filled and
            // every other slot is named "New Text".
            string[] Skins = PlayerPrefs.GetString("Sets", "1").Split(' ');
            Sets.Clear();
            int j = Skins.Length;
            for (int k = 0; k < j; k++)
            {
                Sets.Add(Skins[k]);
            }
            // num is declared inside the loop, so each click listener captures its own skin id
            // rather than the value from the last iteration.
            int num = i + 1;
            if (Sets.Contains(num+""))
            {
                ChangeNames[i].text = SkinNames[i];
                ChangePreviews[i].sprite = Resources.Load<Sprite>("标志/" + num);
                ChangeButtons[i].onClick.AddListener(() =>
                {
                    Change(num);
                });
            }
            else
            {
                ChangeNames[i].text = "New Text";
            }
        }
        for(int i=0;i<ChangeNames.Length;i++)
        {
            if(ChangeNames[i].text== "New Text")
            {
                ChangeBlanks[i].gameObject.SetActive(false);
            }
            else
            {
                // A skin bought since the list was last opened shows again.
                ChangeBlanks[i].gameObject.SetActive(true);
            }
        }
    }

    public void GenerateSets()
    {
        for (int i=0;i<AllSkinCounts;i++)
        {
            string[] Skins = PlayerPrefs.GetString("Sets", "1").Split(' ');
            Sets.Clear();
            int j = Skins.Length;
            for (int k = 0; k < j; k++)
            {
                Sets.Add(Skins[k]);
            }
            int num = i + 1;
            // This is the inverse of the change list: a skin appears here only while its id is
            // absent from the saved string.
            if (!Sets.Contains(num+""))
            {
                Names[i].text = SkinNames[i];
                Previews[i].sprite = Resources.Load<Sprite>("标志/" + num);
            }
            else
            {
                Names[i].text = "New Text";
            }
        }
        for (int i = 0; i < Names.Length; i++)
        {
            if (Names[i].text == "New Text")
            {
                Blanks[i].gameObject.SetActive(false);
            }
        }
    }

    public void Buy()
    {
        // Only the first toggle found on is used. If no toggle is on, nothing happens.
        for (int i=0;i<Toggles.Length;i++)
        {
            if(Toggles[i].isOn)
            {
                Confirm.SetActive(true);
                UnityEngine.UI.Button OKBtn = Confirm.GetComponentsInChildren<UnityEngine.UI.Button>()[0];
                string SkinName = SkinNames[i];
                int Price = Prices[i];
                bool IsMoney = IsMoneys[i];
                string p;
                if(IsMoney)
                {
                    p = "金币";
                } else {
                    p = "智商晶";
                }
                Confirm.GetComponentInChildren<Text>().text = "确定购买【" + SkinName + "】吗？\n该皮肤为" + Price + p;
                OKBtn.onClick.RemoveAllListeners();
                // The listener captures the loop variable i, and the break after it keeps i at the
                // selected index. Old listeners are removed first, so one click charges only for
                // the skin chosen last.
                OKBtn.onClick.AddListener(()=> 
                {
                    Price = Prices[i];
                    IsMoney = IsMoneys[i];
                    CloudServer Cloud = FindObjectOfType<CloudServer>();
                    int Money = PlayerPrefs.GetInt("Money");
                    int IQCrystal = PlayerPrefs.GetInt("IQCrystal");
                    // Ownership is checked again from the saved string when OK is clicked. A
                    // second confirm for the same skin shows the already-owned notice and leaves
                    // the dialog open.
                    if (System.Array.IndexOf(PlayerPrefs.GetString("Sets", "1").Split(' '), (i + 1).ToString()) < 0)
                    {
                        if (Money >= Price && IsMoney)
                        {
                            // In the Money branch, the price is charged through the cloud balance,
                            // the id is appended to the local string, and the whole string is then
                            // pushed to the cloud.
                            Cloud.SetBalance(0 - Price, "Money");
                            PlayerPrefs.SetString("Sets", PlayerPrefs.GetString("Sets", "1") + " " + (i + 1));
                            Cloud.SetValue("Sets", PlayerPrefs.GetString("Sets", "1"));
                            StartScene start = FindObjectOfType<StartScene>();
                            StartCoroutine(start.NoticeText("购买成功！"));
                        }
                        else if (IQCrystal >= Price && !IsMoney)
                        {
                            Cloud.SetBalance(0 - Price, "IQCrystal");
                            Cloud.SetValue("Sets", PlayerPrefs.GetString("Sets", "1") + " " + (i + 1));
                            StartScene start = FindObjectOfType<StartScene>();
                            StartCoroutine(start.NoticeText("购买成功！"));
                        }
                        else
                        {
                            StartScene start = FindObjectOfType<StartScene>();
                            StartCoroutine(start.NoticeText("余额不足！！！"));
                        }
                        Confirm.SetActive(false);
                    } else
                    {
                        StartScene start = FindObjectOfType<StartScene>();
                        StartCoroutine(start.NoticeText("已拥有该皮肤！"));
                    }
                });
                break;
            }
        }
    }

    public void OnSelect(int Id)
    {
        // Id is 1-based. Turning a toggle off leaves the other toggles as they are.
        if (Toggles[Id - 1].isOn)
        {
            for (int i = 0; i < Toggles.Length; i++)
            {
                if (i != Id - 1)
                {
                    Toggles[i].isOn = false;
                }
            }
        }
    }

    public void Change(int Id)
    {
        UI.ChangeUISet(Id);
    }
}
