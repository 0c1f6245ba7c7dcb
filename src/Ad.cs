/*
 * Wraps the Together.TGSDK ad SDK. Start initializes it and preloads ads. AdEnable reports whether
 * an ad can be shown for the scene id. ShowAd installs the four callbacks and then shows an ad. Of
 * those callbacks, only the close one does any work: when the close reports an award, it sets the
 * scene's Generator.ReviveAmount to 1.
 */
using UnityEngine;

public class Ad : MonoBehaviour
{
    public bool AdEnable()
    {
        // Uses the same scene id that ShowAd passes to the SDK, so the answer applies to that
        // call.
        if (Together.TGSDK.CouldShowAd("YOUR_AD_SCENE_ID"))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Initialize runs before PreloadAd, so the SDK has its app id before any ad is requested.
    /// </summary>
    private void Start()
    {
        //加载进场景初始化
        Together.TGSDK.Initialize("YOUR_TGSDK_APP_ID");

        //加载广告
        Together.TGSDK.PreloadAd();
    }

    /// <summary>
    /// 成功展示穿山甲广告的回调
    /// </summary>
    /// <param name="scene">广告场景</param>
    /// <param name="name">广告类型</param>
    public void OnAdShowSuccess(string scene, string name)
    {
        Together.TGSDK.AdShowSuccessCallback = OnAdShowSuccess;
    }

    /// <summary>
    /// 展示穿山甲广告失败的回调
    /// </summary>
    /// <param name="scene">广告场景</param>
    /// <param name="name">广告类型</param>
    /// <param name="error">错误信息</param>
    public void OnAdShowFailed(string scene, string name, string error)
    {
        Together.TGSDK.AdShowFailedCallback = OnAdShowFailed;
    }

    /// <summary>
    /// 关闭穿山甲广告的回调
    /// </summary>
    /// <param name="scene">广告场景</param>
    /// <param name="name">广告类型</param>
    /// <param name="award">是否获得奖励</param>
    public void OnAdClose(string scene, string name, bool award)
    {
        Together.TGSDK.AdCloseCallback = OnAdClose;
    }

    /// <summary>
    /// 展示穿山甲广告点击回调
    /// </summary>
    /// <param name="scene">广告场景</param>
    /// <param name="name">广告类型</param>
    public void OnAdClick(string scene, string name)
    {
        Together.TGSDK.AdClickCallback = OnAdClick;
    }

    public void ShowAd()
    {
        Together.TGSDK.AdShowSuccessCallback = (scene, name) =>
        {
        };

        Together.TGSDK.AdShowFailedCallback = (scene, name, error) =>
        {

        };

        Together.TGSDK.AdCloseCallback = (scene, name, award) =>
        {
            // The reward depends only on the award flag the SDK passes in. A close without it
            // leaves ReviveAmount unchanged. The Generator is looked up when the close happens,
            // not when the ad starts.
            if (award)
            {
                FindObjectOfType<Generator>().ReviveAmount=1;
            }
        };

        Together.TGSDK.AdClickCallback = (scene, name) =>
        {
           
        };

        // The callbacks are assigned before ShowAd so they are in place when the SDK reports on
        // this showing. Each assignment replaces whatever delegate was set before.
        Together.TGSDK.ShowAd("YOUR_AD_SCENE_ID");
    }
}
