// Stand-in for the Facebook SDK (Facebook.Unity): Init succeeds at once, each app event logged is
// recorded with its parameters in FB.LoggedEvents, and with no network an access-token refresh
// answers that there is no token.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
    }

    /// <summary>
    /// One app event as it was logged.
    /// </summary>
    public sealed class LoggedAppEvent
    {
        public LoggedAppEvent(string name, float? valueToSum, Dictionary<string, object> parameters)
        {
            Name = name;
            ValueToSum = valueToSum;
            Parameters = parameters;
        }

        public string Name { get; }
        public float? ValueToSum { get; }
        public IReadOnlyDictionary<string, object> Parameters { get; }
    }

    public static class FB
    {
        private static readonly List<LoggedAppEvent> m_LoggedEvents = new List<LoggedAppEvent>();

        static FB()
        {
            EngineLoop.OnReset += () =>
            {
                IsInitialized = false;
                m_LoggedEvents.Clear();
            };
        }

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// No app is configured here.
        /// </summary>
        public static string AppId
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The app events logged since the last EngineLoop.Reset, in order.
        /// </summary>
        public static IReadOnlyList<LoggedAppEvent> LoggedEvents
        {
            get { return m_LoggedEvents; }
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// Logged as the app event "fb_mobile_activate_app".
        /// </summary>
        public static void ActivateApp()
        {
            LogAppEvent("fb_mobile_activate_app");
        }

        /// <summary>
        /// Before Init the event is dropped with an error, as the SDK cannot log then.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            if (!IsInitialized)
            {
                Debug.LogError("FB.LogAppEvent(\"" + logEvent + "\") before FB.Init: dropped");
                return;
            }

            Dictionary<string, object> copy = parameters == null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(parameters);
            m_LoggedEvents.Add(new LoggedAppEvent(logEvent, valueToSum, copy));
        }

        public static class Mobile
        {
            /// <summary>
            /// Calls back at once with a result that says there is no access token.
            /// </summary>
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                if (callback != null)
                {
                    callback(new AccessTokenRefreshResult());
                }
            }
        }

        private sealed class AccessTokenRefreshResult : IAccessTokenRefreshResult
        {
            public string Error
            {
                get { return "No access token: no user is logged in and there is no network"; }
            }

            public string RawResult
            {
                get { return "{\"error\":\"" + Error + "\"}"; }
            }
        }
    }
}
