// Stand-in for Unity Ads (UnityEngine.Advertisements): every placement is ready, and a shown video
// plays to its end, its result callback getting ShowResult.Finished on a later frame through the
// player loop. Test-only switches: Advertisement.failLoad (no placement is ready) and
// Advertisement.failShow (a show answers ShowResult.Failed).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>TEST-ONLY switch, set by a test's own call and nothing else: while true no
        /// placement is ready (IsReady is false), as when no ad could be loaded.</summary>
        public static bool failLoad;
        /// <summary>TEST-ONLY switch, set by a test's own call and nothing else: while true a show
        /// answers ShowResult.Failed.</summary>
        public static bool failShow;

        public static bool IsReady(string placementId) => !failLoad;

        /// <summary>Shows the placement: the video plays for two frames, then the result callback
        /// fires (Finished, or Failed when the placement was not ready or failShow is set).</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            var callback = showOptions?.resultCallback;
            if (failLoad || failShow) EngineLoop.Later(1, () => callback?.Invoke(ShowResult.Failed));
            else EngineLoop.Later(2, () => callback?.Invoke(ShowResult.Finished));
        }
    }
}
