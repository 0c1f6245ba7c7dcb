using UnityEngine;
using UnityEngine.UI;
using com.taptap.sdk;

public class Forum : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The callback is registered before InitSDK so that any forum appear or disappear events
        // raised after init reach it.
        TapTapSDK.Instance.SetCallback(new TapTap());
        TapTapSDK.Instance.InitSDK();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnGUI()
    {

    }

    public void ShowForum()
    {
        // The 1 selects portrait orientation.
        TapTapSDK.Instance.OpenTapTapForum("TAPTAP_APP_ID", 1, null);
    }

}

public class TapTap : TapTapCallback
{
    public override void OnForumAppear()
    {
        Debug.Log("OnForumAppear");
    }

    public override void OnForumDisappear()
    {
        Debug.Log("OnForumDisappear");
    }
}
