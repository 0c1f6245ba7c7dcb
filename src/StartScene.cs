/*
 * Drives the start menu. Each frame it copies the saved name and both currency balances from
 * PlayerPrefs into the UI. Its button handlers load game scenes by build index, some only after
 * checking the saved level progress. NoticeText shows a two-second popup and is also started by
 * Shop, so a new notice replaces any notice already on screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartScene : MonoBehaviour
{
    public Text VersionText;

    public Text Name;
    public Text MoneyText;
    public Text IQCrystalText;

    public Button JoinGroupBtn;
    public InputField NewName;
    public GameObject Notice;

    public GameObject[] Background;

    public CloudServer CloudServer;

    // Start is called before the first frame update
    void Start()
    {
        VersionText.text = "Ver " + Application.version;

        for(int i=0;i<Background.Length;i++)
        {
            // Every background gets the same sprite. Theme 1 is used when no theme is saved.
            Background[i].gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("主题/"+ PlayerPrefs.GetInt("主题", 1) + "/Background");
        }
    }

    // Update is called once per frame
    void Update()
    {
        //检查获取Cloud
        if (CloudServer == null)
        {
            CloudServer = FindObjectOfType<CloudServer>();
        }
        // Holding D wipes all local saves on each frame it is held, unless it is typed into the
        // new name field.
        if (Input.GetKey(KeyCode.D) && !NewName.isFocused)
        {
            PlayerPrefs.DeleteAll();
        }
        Name.text = PlayerPrefs.GetString("Name");
        MoneyText.text = "" + PlayerPrefs.GetInt("Money");
        IQCrystalText.text = "" + PlayerPrefs.GetInt("IQCrystal");
    }

    public void OnStartEndless()
    {
        // Progress defaults to 1, so a fresh save is refused here. Endless mode needs a saved
        // progress of at least 9, challenge mode at least 15, and create mode at least 30.
        if (PlayerPrefs.GetInt("闯关进度", 1) < 9)
        {
            StartCoroutine(NoticeText("未解锁该关卡，请先通过闯关模式第" + 8 + "关"));
            return;
        }
        // Saved endless progress above 1 is reset, so the scene opens at stage 1.
        if (PlayerPrefs.GetInt("无尽进度", 1) > 1)
        {
            PlayerPrefs.SetInt("无尽进度", 1);
        }
        Application.LoadLevel(1);
    }

    public void OnStartPainful()
    {
        Application.LoadLevel(3);
    }
    
    public void OnStartChallenge()
    {
        if(PlayerPrefs.GetInt("闯关进度", 1) < 15)
        {
            StartCoroutine(NoticeText("未解锁该关卡，请先通过闯关模式第" + 15 + "关"));
            return;
        }
        if (PlayerPrefs.GetInt("方阵进度", 1) > 1)
        {
            PlayerPrefs.SetInt("方阵进度", 1);
        }
        Application.LoadLevel(2);
    }

    public void OnStartCreate()
    {
        if (PlayerPrefs.GetInt("闯关进度", 1) < 30)
        {
            StartCoroutine(NoticeText("未解锁该关卡，请先通过闯关模式第" + 30 + "关"));
            return;
        }
        Application.LoadLevel(4);
    }

    public void OnStartUnique()
    {
        Application.LoadLevel(5);
    }

    public IEnumerator NoticeText(string text)
    {
        //删除其他通知
        if (GameObject.FindGameObjectsWithTag("Notice").Length != 0)
        {
            int j = GameObject.FindGameObjectsWithTag("Notice").Length;
            for (int i = 0; i < j; i++)
            {
                // Destroy is deferred to the end of the frame, so querying the tag again on each
                // pass still returns the full array and every index stays valid.
                Destroy(GameObject.FindGameObjectsWithTag("Notice")[i]);
            }
        }
        // The popup is parented to the object named Canvas and stored in the Notice field; that
        // field is what gets destroyed after the wait.
        Notice = Instantiate(Resources.Load<GameObject>("Notice"), GameObject.Find("Canvas").transform);
        Notice.SetActive(true);
        Notice.GetComponentInChildren<Text>().text = text;
        yield return new WaitForSeconds(2f);
        Destroy(Notice);
    }

    //修改名字
    public void ChangeNewName()
    {
        CloudServer.SetName(NewName.text);
    }

    public void JoinChatGroup()
    {
        Application.OpenURL("https://qm.qq.com/cgi-bin/qm/qr?k=GROUP_INVITE_KEY");
    }

    public void OpenURL(string URL)
    {
        Application.OpenURL(URL);
    }

    public void OnProgramming()
    {
        StartCoroutine(NoticeText("该功能正在开发中，敬请期待！"));
    }
}
