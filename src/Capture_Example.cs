/*
 * Press takes screenshot 0 and records the position of the object named Cube (1). Half a second
 * later, Get shows the full shot in Output and a 100-unit crop around that position in Output2.
 */
using UnityEngine;
using UnityEngine.UI;


public class Capture_Example : MonoBehaviour {
    public Image Output;
    public Image Output2;
    Vector3 CubesPos;
    public void Press()
    {
        Capture.TakeScreenShot(0);
        CubesPos = GameObject.Find("Cube (1)").gameObject.transform.position;//获得方块的坐标
        Invoke("Get", .5f);//0.5秒后获得截图
    }
    
    public void Get()
    {
        Output.sprite = Capture.GetScreenShot_Sprite(0); //从屏幕中获得截图后生成一个精灵,编号为0
        Output2.sprite = Capture.GetScreenShot_Sprite(CubesPos, 100, 0);//从屏幕中获得截图后,截取坐标上100位置的截图,生成一个精灵,编号为0
    }
}
