// Stand-in for Unity Ads (UnityEngine.Advertisements): initialises, is ready once initialised, and
// a Show reports its result (Finished unless a test sets Advertisement.NextResult) to the callback
// at once. Shows are recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool m_Initialized;
        private static readonly List<string> m_ShownPlacements = new List<string>();

        static Advertisement()
        {
            EngineLoop.OnReset += Clear;
        }

        public static bool isSupported
        {
            get { return true; }
        }

        /// <summary>
        /// The result every Show reports once initialised; a test may set it. Back to Finished on
        /// EngineLoop.Reset.
        /// </summary>
        public static ShowResult NextResult { get; set; } = ShowResult.Finished;

        /// <summary>
        /// The placement ids of the ads shown since the last EngineLoop.Reset, in order.
        /// </summary>
        public static IReadOnlyList<string> ShownPlacements
        {
            get { return m_ShownPlacements; }
        }

        public static void Initialize(string gameId, bool testMode)
        {
            m_Initialized = true;
            Debug.Log("Advertisement initialised for game " + gameId + (testMode ? " (test mode)" : string.Empty));
        }

        public static bool IsReady()
        {
            return m_Initialized;
        }

        /// <summary>
        /// Without Initialize the show fails, as the service would.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = ShowResult.Failed;
            if (m_Initialized)
            {
                m_ShownPlacements.Add(placementId);
                result = NextResult;
            }

            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(result);
            }
        }

        private static void Clear()
        {
            m_Initialized = false;
            m_ShownPlacements.Clear();
            NextResult = ShowResult.Finished;
        }
    }
}
