using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public Image Background;
    public Image Logo;
    // Start is called before the first frame update
    void Start()
    {
        int Theme = PlayerPrefs.GetInt("主题", 1);
        Background.sprite = Resources.Load<Sprite>("主题/"+Theme+"/Background");
        Logo.sprite = Resources.Load<Sprite>("主题/" + Theme + "/Logo");
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Saves the theme id and reloads the scene so every Start picks up the new sprites.
    /// </summary>
    public void ChangeUISet(int value)
    {
        PlayerPrefs.SetInt("主题", value);
        Application.LoadLevel(Application.loadedLevel);
    }
}
