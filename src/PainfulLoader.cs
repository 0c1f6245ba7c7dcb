/*
 * Builds the level-select screen. Each button is named and labelled with its level number. Levels
 * above the stored progress show a locked label and a two-second notice, and the rest load their
 * numbered scene. The scroll area is sized for three buttons per row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PainfulLoader : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Image>().sprite = Resources.Load<Sprite>("主题/" + PlayerPrefs.GetInt("主题",1) + "/Background");
        for (int i = 0, j = Buttons.Length; i < j; i++)
        {
            // Each iteration copies the number, so each lambda keeps its own level instead of
            // sharing the loop variable.
            int index = i + 1;
            Buttons[i].name = index.ToString();
            if (PlayerPrefs.GetInt("闯关进度", 1) < index)
            {
                Buttons[i].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => StartCoroutine(NoticeText("未解锁该关卡，请先通过第" + PlayerPrefs.GetInt("闯关进度", 1) + "关" )));
                Buttons[i].GetComponentInChildren<Text>().text = "未解锁";
            }
            else
            {
                Buttons[i].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => SceneManager.LoadScene("Scenes/Painful/" + index));
                Buttons[i].GetComponentInChildren<Text>().text = "第" + index + "关";

            }
        }
        // For 10 buttons this gives (10 + 2) / 3 = 4 rows of 300, or 1200. For 9 it gives (9 + 3)
        // / 3 = 4 rows as well.
        Viewport.GetComponent<RectTransform>().sizeDelta = new Vector2(Viewport.GetComponent<RectTransform>().sizeDelta.x, ((Buttons.Length + (3 - Buttons.Length % 3)) / 3) * 300);
    }

    public GameObject[] Buttons;
    public GameObject Notice;
    public GameObject Viewport;

    private void Update()
    {
        
    }
    public IEnumerator NoticeText(string text)
    {
        Notice.SetActive(true);
        Notice.GetComponentInChildren<Text>().text = text;
        // The same Notice object is shown and then hidden again after two seconds.
        yield return new WaitForSeconds(2);
        Notice.SetActive(false);
    }

    public void Back()
    {
        Application.LoadLevel(0);
    }
}
