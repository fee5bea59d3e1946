/*
 * Reports a configured screen name to the shared AnalyticsManager each time its GameObject is
 * enabled, and lets UI events report other screens through ReportScreen.
 */
using UnityEngine;
using UnityEngine.Analytics;

namespace Revolution.Game{
	public class AnalyticsTracker : MonoBehaviour {

        public string m_ScreenOnEnable;

        private void OnEnable () {

            if (!string.IsNullOrEmpty(m_ScreenOnEnable) )
                this.ReportScreen(m_ScreenOnEnable);
        }

        public void ReportScreen(string screen)
        {
            GameManager.Instance.Analytics.ReportScreen(screen);
        }
	}
}
