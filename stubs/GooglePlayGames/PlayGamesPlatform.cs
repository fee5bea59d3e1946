// Stand-in for Google Play Games (GooglePlayGames): signs in the local user of this machine
// (Environment.UserName) and records the achievements reported and incremented.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform m_Instance;

        private readonly LocalUser m_LocalUser = new LocalUser();
        private readonly Dictionary<string, double> m_ReportedProgress = new Dictionary<string, double>();
        private readonly Dictionary<string, int> m_IncrementedSteps = new Dictionary<string, int>();

        static PlayGamesPlatform()
        {
            EngineLoop.OnReset += () =>
            {
                m_Instance = null;
                DebugLogEnabled = false;
            };
        }

        private PlayGamesPlatform()
        {
        }

        public static bool DebugLogEnabled { get; set; }

        /// <summary>
        /// One platform until EngineLoop.Reset, which starts a fresh one (signed out, nothing
        /// recorded).
        /// </summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new PlayGamesPlatform();
                }
                return m_Instance;
            }
        }

        public ILocalUser localUser
        {
            get { return m_LocalUser; }
        }

        /// <summary>
        /// Achievement id to the highest progress reported for it.
        /// </summary>
        public IReadOnlyDictionary<string, double> ReportedProgress
        {
            get { return m_ReportedProgress; }
        }

        /// <summary>
        /// Achievement id to the sum of the steps incremented.
        /// </summary>
        public IReadOnlyDictionary<string, int> IncrementedSteps
        {
            get { return m_IncrementedSteps; }
        }

        /// <summary>
        /// How many times the achievements screen was asked for (there is no screen to show).
        /// </summary>
        public int AchievementsUIShown { get; private set; }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            Log("activated");
            return Instance;
        }

        /// <summary>
        /// Signs in at once (silent or not) and calls back true.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            m_LocalUser.SignIn(Environment.UserName);
            Log("signed in as " + m_LocalUser.userName);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void SignOut()
        {
            m_LocalUser.SignOut();
            Log("signed out");
        }

        public void ShowAchievementsUI()
        {
            AchievementsUIShown++;
            Log("achievements: " + m_ReportedProgress.Count + " reported, " + m_IncrementedSteps.Count + " incremented");
        }

        /// <summary>
        /// Fails (callback false, nothing recorded) when no user is signed in.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool success = m_LocalUser.authenticated;
            if (success)
            {
                double current;
                if (!m_ReportedProgress.TryGetValue(achievementID, out current) || progress > current)
                {
                    m_ReportedProgress[achievementID] = progress;
                }
                Log("progress " + progress + " reported for " + achievementID);
            }
            if (callback != null)
            {
                callback(success);
            }
        }

        /// <summary>
        /// Fails (callback false, nothing recorded) when no user is signed in.
        /// </summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            bool success = m_LocalUser.authenticated;
            if (success)
            {
                int current;
                m_IncrementedSteps.TryGetValue(achievementID, out current);
                m_IncrementedSteps[achievementID] = current + steps;
                Log(steps + " steps incremented for " + achievementID);
            }
            if (callback != null)
            {
                callback(success);
            }
        }

        private static void Log(string message)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("PlayGamesPlatform: " + message);
            }
        }

        private sealed class LocalUser : ILocalUser
        {
            private string m_UserName = string.Empty;

            public bool authenticated { get; private set; }

            public string userName
            {
                get { return m_UserName; }
            }

            public void SignIn(string name)
            {
                m_UserName = name;
                authenticated = true;
            }

            public void SignOut()
            {
                m_UserName = string.Empty;
                authenticated = false;
            }
        }
    }
}
