// Stand-in for Unity Analytics (UnityEngine.Analytics): each event sent is recorded, with its
// parameters, in AnalyticsEvent.Sent; nothing leaves the machine.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Only Ok and InvalidData exist in this stub, unlike Unity, whose AnalyticsResult also has
    /// results such as NotInitialized and AnalyticsDisabled.
    /// </summary>
    public enum AnalyticsResult
    {
        Ok,
        InvalidData
    }

    /// <summary>
    /// One event as it was sent: its name and its parameters (the standard ones of the event
    /// first, then the caller's event data).
    /// </summary>
    public sealed class SentAnalyticsEvent
    {
        public SentAnalyticsEvent(string name, Dictionary<string, object> parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; }
        public IReadOnlyDictionary<string, object> Parameters { get; }
    }

    public static class AnalyticsEvent
    {
        private static readonly List<SentAnalyticsEvent> m_Sent = new List<SentAnalyticsEvent>();

        static AnalyticsEvent()
        {
            EngineLoop.OnReset += () => m_Sent.Clear();
        }

        /// <summary>
        /// Every event sent since the last EngineLoop.Reset, in order.
        /// </summary>
        public static IReadOnlyList<SentAnalyticsEvent> Sent
        {
            get { return m_Sent; }
        }

        public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> eventData = null)
        {
            return Send("screen_visit", eventData, "screen_name", screenName);
        }

        public static AnalyticsResult LevelStart(int levelIndex, IDictionary<string, object> eventData = null)
        {
            return Send("level_start", eventData, "level_index", levelIndex);
        }

        public static AnalyticsResult LevelComplete(int levelIndex, IDictionary<string, object> eventData = null)
        {
            return Send("level_complete", eventData, "level_index", levelIndex);
        }

        public static AnalyticsResult LevelFail(int levelIndex, IDictionary<string, object> eventData = null)
        {
            return Send("level_fail", eventData, "level_index", levelIndex);
        }

        public static AnalyticsResult LevelQuit(int levelIndex, IDictionary<string, object> eventData = null)
        {
            return Send("level_quit", eventData, "level_index", levelIndex);
        }

        public static AnalyticsResult AdComplete(bool rewarded, string network = null, string placementId = null, IDictionary<string, object> eventData = null)
        {
            return Send("ad_complete", eventData, "rewarded", rewarded, "network", network, "placement_id", placementId);
        }

        public static AnalyticsResult AdOffer(bool rewarded, string network = null, string placementId = null, IDictionary<string, object> eventData = null)
        {
            return Send("ad_offer", eventData, "rewarded", rewarded, "network", network, "placement_id", placementId);
        }

        public static AnalyticsResult CutsceneStart(string name, IDictionary<string, object> eventData = null)
        {
            return Send("cutscene_start", eventData, "scene_name", name);
        }

        public static AnalyticsResult CutsceneSkip(string name, IDictionary<string, object> eventData = null)
        {
            return Send("cutscene_skip", eventData, "scene_name", name);
        }

        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            return Send(customEventName, eventData);
        }

        /// <summary>
        /// standard holds name/value pairs; pairs with a null value are left out.
        /// </summary>
        private static AnalyticsResult Send(string name, IDictionary<string, object> eventData, params object[] standard)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogWarning("Analytics event without a name was not sent");
                return AnalyticsResult.InvalidData;
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            for (int i = 0; i + 1 < standard.Length; i += 2)
            {
                if (standard[i + 1] != null)
                {
                    parameters[(string)standard[i]] = standard[i + 1];
                }
            }
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> pair in eventData)
                {
                    parameters[pair.Key] = pair.Value;
                }
            }

            m_Sent.Add(new SentAnalyticsEvent(name, parameters));
            // Any event with a name is accepted here, unlike Unity, which can refuse an event and
            // report why, for example when analytics is disabled.
            return AnalyticsResult.Ok;
        }
    }
}
