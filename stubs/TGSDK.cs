// Stand-in for the ad SDK (Together.TGSDK): no ad is fetched or shown. Once initialized and preloaded an
// ad can show, and ShowAd acts as a rewarded ad watched to its end.
using System;
using UnityEngine;

namespace Together
{
    public static class TGSDK
    {
        static bool initialized, preloaded;

        public static Action<string, string> AdShowSuccessCallback;
        public static Action<string, string, string> AdShowFailedCallback;
        public static Action<string, string, bool> AdCloseCallback;
        public static Action<string, string> AdClickCallback;

        public static void Initialize(string appId) => initialized = true;

        public static void PreloadAd() => preloaded = true;

        public static bool CouldShowAd(string scene) => initialized && preloaded;

        public static void ShowAd(string scene)
        {
            Debug.Log("Ad shown: " + scene);
            AdShowSuccessCallback?.Invoke(scene, "rewarded");
            AdCloseCallback?.Invoke(scene, "rewarded", true);
        }
    }
}
