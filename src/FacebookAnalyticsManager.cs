/*
 * Forwards game analytics to the Facebook SDK as app events. Start initializes the SDK unless it
 * is already up, and the completion callback activates the app only if initialization succeeded.
 * Each Send method picks a fixed event name and hands its parameters to LogEvent. LogEvent logs
 * every event with a value of 1 and drops events until the SDK reports it is initialized.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class FacebookAnalyticsManager : MonoBehaviour {

    /// <summary>
    /// This reads the SDK's own state instead of keeping a local flag, so it stays correct even if
    /// another component initialized the SDK first.
    /// </summary>
    private bool m_IsInitialized
    { get { return FB.IsInitialized; } }

    void Start()
    {
        this.Init();
    }

    private void Init()
    {
        if( !this.m_IsInitialized )
            FB.Init(this.OnCompleteInitialization);

    }

    private void OnCompleteInitialization()
    {
        if( this.m_IsInitialized)
        {
            Debug.LogWarning("Facebook SDK Initialized");
            FB.ActivateApp();
        }else
        {
            Debug.LogError("Failed to Initialize the Facebook SDK");
        }
    }




    internal void SendCustomEvent(string eventName, Dictionary<string, object> param)
    {
        

        this.LogEvent(eventName, param);
        
    }

    internal void SendAchievementEvent(string achievementName)
    {

        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("achievement_name", achievementName);

        this.LogEvent("fb_mobile_achievement_unlocked", param);
    }

    internal void SendScreenVisitEvent(string screenName)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        // The screen name travels under a custom parameter key, while the event name is the SDK's
        // standard content-view event.
        param.Add("fendabex_screen_name", screenName);

        this.LogEvent("fb_mobile_content_view", param);
    }

    internal void SendStartLevelEvent(string levelName, Dictionary<string, object> param)
    {
        


        // A level start is logged twice with the same parameter dictionary: once as the standard
        // level event and once as a custom one.
        this.LogEvent("fb_mobile_level_achieved", param);
        this.LogEvent("fendabex_level_started", param);
    }

    internal void SendCompletedLevelEvent(string levelName, Dictionary<string, object> param)
    {
       

        this.LogEvent("fendabex_level_completed", param);
    }

    internal void SendLoseEvent(string levelName, Dictionary<string, object> param)
    {
        

        this.LogEvent("fendabex_lose", param);
    }

    internal void SendWinEvent(string levelName, Dictionary<string, object> param)
    {
        

        this.LogEvent("fendabex_win", param);
    }

    /// <summary>
    /// Events raised before initialization completes are discarded, not queued for later.
    /// </summary>
    private void LogEvent(string eventName, Dictionary<string, object> param)
    {
        if (this.m_IsInitialized)
        {
            FB.LogAppEvent(eventName, 1.0f, param);
        }
    }
}
