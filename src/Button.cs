/*
 * A UI tile that flips its own pressed state and its neighbours' states when clicked. Start finds
 * the tile's index in the Buttons list of whichever Generator or UniqueGenerator is in the scene,
 * then loads the two sprites for the saved theme. Update shows the sprite that matches IsPressed.
 * OnPress toggles this tile and the neighbours reached through that index, counts a step in
 * non-endless Generator games, and plays a click sound when Music allows it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 按钮类
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Button))]
[ExecuteInEditMode]
public class Button : MonoBehaviour
{
    /// <summary>
    /// Filled in by Start from the UnityEngine.UI.Button required on the same object. Update writes
    /// to its image sprite.
    /// </summary>
    public UnityEngine.UI.Button ButtonComponent;

    /// <summary>
    /// Sprite shown while IsPressed is true. Start loads it as file 0 of the theme folder.
    /// </summary>
    public Sprite OnPressedImg;

    /// <summary>
    /// Sprite shown while IsPressed is false. Start loads it as file 1 of the theme folder.
    /// </summary>
    public Sprite OnDisPressedImg;

    /// <summary>
    /// Set only when a Generator exists in the scene. In UniqueGenerator scenes, a local variable
    /// is used instead.
    /// </summary>
    public Generator Generator;

    /// <summary>
    /// Position in the generator's Buttons list. Start sets it to -1 and then to the found
    /// position, and OnPress adds offsets to it to reach neighbours.
    /// </summary>
    [SerializeField]
    public int index;

    /// <summary> 是否是无尽模式 </summary>
    public bool isEndless = true;

    /// <summary>
    /// 是否被按下
    /// </summary>
    public bool IsPressed = true;

    /// <summary> 方向 </summary>
    public bool Vertical = true;

    /// <summary>
    /// Runs as a coroutine so it can wait across frames until the generator has put this tile in
    /// its list.
    /// </summary>
    private IEnumerator Start()
    {
        ButtonComponent = GetComponent<UnityEngine.UI.Button>();//这样只要添加该组件,Button组件会自动添加到组件列表上.
        if (isEndless)
        {
            List<Button> Buttons = null;
            if (FindObjectOfType<Generator>() != null)
            {
                Generator = FindObjectOfType<Generator>();
                Buttons = Generator.Buttons;
            }
            else if (FindObjectOfType<UniqueGenerator>() != null)
            {
                var Generator = FindObjectOfType<UniqueGenerator>();
                Buttons = Generator.Buttons;
            }
            index = -1;
            // The index is this tile's position in the generator's Buttons. Neighbours are found
            // from it by ±1 or ±number.
            for (int i = 0; i < Buttons.Count; i++)
            {
                if (Buttons[i] == this.GetComponent<Button>())
                {
                    index = i;
                    break;//这样一优化可以少遍历多次
                }
            }
            // Start cannot finish until this button is found: it looks again each frame until the
            // generator has added it.
            while (index < 0)
            {
                yield return null;
                for (int i = 0; i < Buttons.Count; i++)
                {
                    if (Buttons[i] == this.GetComponent<Button>())
                    {
                        index = i;
                        break;
                    }
                }
            }
        }

        //开始设置上按钮图片
        OnPressedImg = Resources.Load("皮肤/" + PlayerPrefs.GetInt("主题", 1) + "/" + 0, typeof(Sprite)) as Sprite;
        // The paths are 皮肤/<theme>/0 and 皮肤/<theme>/1, where theme comes from the PlayerPrefs key
        // 主题 and defaults to 1. For example, theme 3 loads 皮肤/3/0 and 皮肤/3/1. Both sprites load
        // only after the index search ends.
        OnDisPressedImg = Resources.Load("皮肤/" + PlayerPrefs.GetInt("主题", 1) + "/" + 1, typeof(Sprite)) as Sprite;
    }
    
    /// <summary>
    /// The sprite is reassigned every frame, so a state flipped by another tile's OnPress shows up
    /// without any direct notification.
    /// </summary>
    private void Update()
    {
        if (IsPressed)
            ButtonComponent.image.sprite = OnPressedImg;
        else ButtonComponent.image.sprite = OnDisPressedImg;
    }

    public void OnPress()
    {
        int i = index;
        IsPressed = !IsPressed;//开始本格buff
        if (FindObjectOfType<Generator>() != null)
        {
            Generator = FindObjectOfType<Generator>();
            // In challenge mode the Vertical flag chooses the neighbours. Outside challenge mode,
            // only list neighbours i-1 and i+1 flip.
            if (Generator.isChallenge)
            {
                //判断是否是长方形      
                if (Generator.Vertical)
                {
                    // Flips list neighbours i-1 and i+1, with checks so that neither end of
                    // Buttons is passed.
                    if (i - 1 > -1)
                    {
                        Generator.Buttons[i - 1].IsPressed = !Generator.Buttons[i - 1].IsPressed;
                    }
                    if (i + 1 < (Generator.Buttons).Count)
                    {
                        Generator.Buttons[i + 1].IsPressed = !Generator.Buttons[i + 1].IsPressed;
                    }
                }
                else
                {
                    //求出每一列的个数
                    int number = ((int)System.Math.Sqrt(Generator.AllButtonCount));
                    print(number);
                    // number is the square root of AllButtonCount, truncated, and is used as the
                    // row width. With 16 tiles number is 4, so tile 5 flips tiles 9 and 1. Only
                    // the tiles one row away flip here, not the ones at i±1.
                    if ((i + number) < Generator.AllButtonCount)
                    {
                        Generator.Buttons[i + number].IsPressed = !Generator.Buttons[i + number].IsPressed;
                    }
                    if ((i - number) >= 0)
                    {
                        Generator.Buttons[i - number].IsPressed = !Generator.Buttons[i - number].IsPressed;

                    }
                }

            }
            else
            {
                if (i - 1 > -1)
                {
                    Generator.Buttons[i - 1].IsPressed = !Generator.Buttons[i - 1].IsPressed;
                }
                if (i + 1 < (Generator.Buttons).Count)
                {
                    Generator.Buttons[i + 1].IsPressed = !Generator.Buttons[i + 1].IsPressed;
                }
            }

            // Steps drops by one per press, but only when the Generator is not endless.
            if (!Generator.isEndless)
                Generator.Steps--;//步数-1
        }
        else if (FindObjectOfType<UniqueGenerator>() != null)
        {
            // UniqueGenerator scenes have no challenge or step handling, so the two list
            // neighbours are the ones that flip.
            var Generator = FindObjectOfType<UniqueGenerator>();
            if (i - 1 > -1)
            {
                Generator.Buttons[i - 1].IsPressed = !Generator.Buttons[i - 1].IsPressed;
            }
            if (i + 1 < (Generator.Buttons).Count)
            {
                Generator.Buttons[i + 1].IsPressed = !Generator.Buttons[i + 1].IsPressed;
            }
        }
        // The click plays through the first AudioSource found, and only when that object's Music
        // component has PlaySFX set.
        AudioSource back = FindObjectOfType<AudioSource>();
        if (back.GetComponent<Music>().PlaySFX)
            back.PlayOneShot(Resources.Load<AudioClip>("资源/音频资源/按钮声效"));//播放声效
    }
}
