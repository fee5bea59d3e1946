/*
 * Example menu whose button logs the Facebook app event fb_mobile_achievement_unlocked with a
 * description parameter. It also updates the status text and adds a log line pointing to the app's
 * analytics page.
 */
using System.Collections.Generic;

namespace Facebook.Unity.Example
{
    internal class AppEvents : MenuBase
    {
        protected override void GetGui()
        {
            if (Button("Log FB App Event"))
            {
                Status = "Logged FB.AppEvent";

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("fb_description", "Clicked 'Log AppEvent' button");

                // The value-to-sum argument is null, so only the event name and its parameters are
                // sent.
                FB.LogAppEvent("fb_mobile_achievement_unlocked", null, parameters);
                LogView.AddLog("You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
            }
        }
    }
}
