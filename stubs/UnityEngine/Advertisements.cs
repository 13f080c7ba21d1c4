// Plain stand-in for the Unity Ads service: an ad is always ready and is skipped, so no reward is given.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    /// <summary>How to show an ad, and whom to tell how it ended.</summary>
    public class ShowOptions
    {
        public bool pause { get; set; }

        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>The ad service. No ad is shown: Show answers NextResult at once.</summary>
    public static class Advertisement
    {
        /// <summary>Stand-in setting: what the next Show answers. Skipped unless a test sets it; reset to Skipped after each Show.</summary>
        public static ShowResult NextResult { get; set; } = ShowResult.Skipped;

        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = NextResult;
            NextResult = ShowResult.Skipped;
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(result);
            }
        }
    }
}
