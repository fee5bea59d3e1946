/*
 * Initializes Unity Ads at start when the platform supports it, and shows the rewarded placement
 * on request. ShowAd starts a coroutine that waits up to about two seconds for the service to be
 * ready. If time runs out, it reports Failed to the callback; otherwise it shows the placement and
 * passes the result from ShowOptions to the same callback. Prize and its nested Unit are inspector
 * data, exposed read-only through Prizes.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Advertisements;

namespace Revolution.Game
{
    public class AdManager : MonoBehaviour
    {   
        [System.Serializable]
        public class Prize
        {
            [System.Serializable]
            public class Unit
            {
                public int m_Amount;
                [GameLayers.RoleLayer] public int m_Role;
                [GameLayers.TeamLayer]   public int m_Team;
                public bool m_RandomRole;
                /// <summary>
                /// The inspector limits the level to 1–3.
                /// </summary>
                [Range(1,3)]
                public int m_Level = 1;
            }
            
            public int m_ExtraCP;
            public Unit[] m_UnitSort;
        }
        
        [System.Serializable]
        public class AdSeen
        {
            public int m_SeenTimes;
        }

        [Header("Prizes")]
        [SerializeField] private Prize[] m_Prizes;
        public Prize[] Prizes
        {
            get { return m_Prizes; }
        }
        
        [Header("Ad Info")]
        [SerializeField] private string m_GameId = "YOUR_ADS_GAME_ID";
        [SerializeField] private bool m_TestMode = true;
        
        /// <summary>
        /// The placement shown by ShowAdRoutine.
        /// </summary>
        private string m_PlacementId = "rewardedVideo";
        
        void Start()
        {
            if (Advertisement.isSupported)
            {
                Advertisement.Initialize(m_GameId, m_TestMode);
                
            }
        }
        
        public void ShowAd(System.Action<ShowResult> callback)
        {
            StartCoroutine(ShowAdRoutine(callback));
        }

        IEnumerator ShowAdRoutine(System.Action<ShowResult> callback)
        {
            float time = 0.0f;
            bool failed = false;
            
            // The wait yields before adding time, so readiness is first checked on the frame
            // ShowAd is called.
            while (!Advertisement.IsReady())
            {   
                yield return null;
                // Unscaled time keeps the two-second limit running even when Time.timeScale is 0.
                time += Time.unscaledDeltaTime;
                if (time >= 2)
                {
                    if(callback != null)
                    {   
                        callback(ShowResult.Failed);
                        failed = true;
                    }
                    break;
                }
            }
 
            if(!failed)
            {
                // The ad result is passed unchanged to the caller's callback.
                var options = new ShowOptions {resultCallback = results => 
                {
                     if(callback != null)
                     {
                         callback(results);
                     }
                    return;
                } };
                
                Advertisement.Show(m_PlacementId, options);
            }
        }

        void HandleResult(ShowResult result)
        {    
            if (result == ShowResult.Finished)
            {
                Debug.Log("Finished watching video!");
            }
            else if (result == ShowResult.Skipped)
            {
                Debug.Log("Skipped video");
            }
            else 
            {
                Debug.Log("Failed to load video.");
            }
        }
    }
}
