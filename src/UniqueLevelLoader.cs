/*
 * Lists the locally saved levels named by Creator, one entry under Parent per level. Clicking an
 * entry stores its name in the PlayerPrefs key "LevelName" and loads build index 6, where
 * UniqueGenerator reads that name. The entry's second button deletes the level's text file under
 * persistentDataPath and reloads build index 5.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class UniqueLevelLoader : MonoBehaviour
{
    public GameObject LevelPre;
    public Transform Parent;
    // Start is called before the first frame update
    void Start()
    {
        gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("主题/" + PlayerPrefs.GetInt("主题", 1) + "/Background");
        int j = Creator.LevelCounts();
        for (int i=0;i<Creator.LevelCounts();i++)
        {
            GameObject Level = Instantiate(LevelPre, Parent);
            Level.GetComponentsInChildren<Text>()[0].text = Creator.GetLocalLevels()[i];
            // Level is declared inside the loop, so each listener reads the name from its own
            // entry.
            Level.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(()=> 
            {
                PlayerPrefs.SetString("LevelName", Level.GetComponentsInChildren<Text>()[0].text);
                Application.LoadLevel(6);
            });
            Level.GetComponentsInChildren<UnityEngine.UI.Button>()[1].onClick.AddListener(()=> 
            {
                try
                {
                    File.Delete(Application.persistentDataPath + "//LocalLevel/"+ Level.GetComponentsInChildren<Text>()[0].text+".txt");
                    StartCoroutine(NoticeText("删除成功"));
                    Application.LoadLevel(5);
                } catch (UnityException)
                {
                    StartCoroutine(NoticeText("删除失败"));
                }
            });
        }

        // Once there are more than three levels, the content height is 160 units per entry; for
        // example, 5 levels give 800.
        if(j>3)
        {
            Parent.GetComponent<RectTransform>().sizeDelta = new Vector2(Parent.GetComponent<RectTransform>().sizeDelta.x, j * 160);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Back()
    {
        Application.LoadLevel(0);
    }

    public IEnumerator NoticeText(string text)
    {
        //删除其他通知
        if (GameObject.FindGameObjectsWithTag("Notice").Length != 0)
        {
            int j = GameObject.FindGameObjectsWithTag("Notice").Length;
            for (int i = 0; i < j; i++)
            {
                Destroy(GameObject.FindGameObjectsWithTag("Notice")[i]);
            }
        }
        // Unlike in StartScene, the popup is held in a local variable, so each coroutine destroys
        // only its own popup.
        GameObject Notice = Instantiate(Resources.Load<GameObject>("Notice"), GameObject.Find("Canvas").transform);
        Notice.SetActive(true);
        Notice.GetComponentInChildren<Text>().text = text;
        yield return new WaitForSeconds(2f);
        Destroy(Notice);
    }
}
