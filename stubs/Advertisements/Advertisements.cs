// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad is ready once initialised, "shows" for a few seconds of engine time and reports Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>How long an ad plays, in engine seconds.</summary>
        public const float AdLength = 3f;
        static float showingUntil = -1f;

        public static bool isInitialized { get; private set; }
        public static bool testMode { get; private set; }
        public static string gameId { get; private set; }
        public static bool isShowing { get { return Time.time < showingUntil; } }

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.gameId = gameId;
            Advertisement.testMode = testMode;
            isInitialized = true;
        }

        public static bool IsReady() { return IsReady(null); }
        /// <summary>
        /// Ignores placementId and is true once Initialize has run and no ad is playing; Unity Ads
        /// waits for the placement's ad to load.
        /// </summary>
        public static bool IsReady(string placementId) { return isInitialized && !isShowing; }

        public static void Show() { Show(null, null); }
        public static void Show(ShowOptions options) { Show(null, options); }
        public static void Show(string placementId, ShowOptions options)
        {
            Action<ShowResult> done = options == null ? null : options.resultCallback;
            if (!IsReady(placementId))
            {
                if (done != null) Engine.ScheduleFrame(() => done(ShowResult.Failed));
                return;
            }
            // Shows no ad; Finished simply arrives AdLength engine seconds later.
            showingUntil = Time.time + AdLength;
            Debug.Log("Advertisement: showing an ad for " + AdLength + "s");
            Engine.Schedule(AdLength, () => { showingUntil = -1f; if (done != null) done(ShowResult.Finished); });
        }
    }
}
