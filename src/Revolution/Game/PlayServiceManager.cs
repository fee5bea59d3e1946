/*
 * Thin wrapper over Google Play Games: Awake activates the platform, and the other members read or
 * act on the local user. Reporting or incrementing an achievement only goes through while the user
 * is authenticated; otherwise nothing happens and the callback is never invoked. Login and Logout
 * return early when Social.Active is null. Login also returns early when the user is already
 * signed in, and in those cases its callback is not called.
 */
using GooglePlayGames;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Revolution.Game
{
    /// <summary>
    /// Handles login and achievements of the play services
    /// </summary>
    public class PlayServiceManager : MonoBehaviour
    {
        public bool Authenticated
        {
            get { return PlayGamesPlatform.Instance.localUser.authenticated; }
        }
        public string UserName
        {
            get { return PlayGamesPlatform.Instance.localUser.userName; }
        }

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Initializes class
        /// </summary>
        public void Init()
        {
            // Enables the plugin's debug logging before activating the platform.
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
        }

        /// <summary>
        /// Show Achievements from Playservices
        /// </summary>
        public void ShowAchievements()
        {
            PlayGamesPlatform.Instance.ShowAchievementsUI();
        }

        /// <summary>
        /// Report achievement to the Google Play Services
        /// </summary>
        public void ReportAchievement(string achievement, Action<bool> callback = null)
        {
            if (Authenticated)
            {
                // Reports a fixed progress value of 10000 for the given achievement id.
                PlayGamesPlatform.Instance.ReportProgress(achievement, 10000d, callback);
            }
        }

        public void IncrementAchievement(string achievement, Action<bool> callback = null)
        {
            if (Authenticated)
            {
                // Adds one step to an incremental achievement.
                PlayGamesPlatform.Instance.IncrementAchievement(achievement, 1, callback);
            }
        }

        /// <summary>
        /// Logout from play servies
        /// </summary>
        public void Logout()
        {
            if (Social.Active == null)
            {
                return;
            }

            if (Authenticated)
            {
                PlayGamesPlatform.Instance.SignOut();
            }
        }

        /// <summary>
        /// Login of play services
        /// </summary>
        public void Login(Action<bool> callback)
        {
            if (Social.Active == null)
            {
                return;
            }

            if (Authenticated)
            {
                return;
            }

            // Passes the authentication success flag on to callback only when one was given.
            PlayGamesPlatform.Instance.Authenticate(success =>
            {
                if (callback != null)
                {
                    callback.Invoke(success);
                }
            }, false);
        }
    }
}
