// Stand-in for the forum SDK (com.taptap.sdk): there is no forum here, so opening it prints what it
// opens and tells the callback that the forum appeared and then closed.
using System;

namespace com.taptap.sdk
{
    public abstract class TapTapCallback
    {
        public virtual void OnForumAppear()
        {
        }

        public virtual void OnForumDisappear()
        {
        }
    }

    public class TapTapSDK
    {
        TapTapCallback callback;

        public static TapTapSDK Instance { get; } = new();

        public void SetCallback(TapTapCallback callback) => this.callback = callback;

        public void InitSDK()
        {
        }

        public void OpenTapTapForum(string appId, int orientation, string extra)
        {
            Console.WriteLine("Open forum: " + appId + (orientation == 1 ? " (portrait)" : " (landscape)"));
            callback?.OnForumAppear();
            callback?.OnForumDisappear();
        }
    }
}
