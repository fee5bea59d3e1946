/*
 * Keeps the login button label in step with the play service's authentication and handles presses.
 * When the user is not authenticated, a press starts login with LoginStatus as the callback, so
 * the label follows the result. When the user is authenticated, a press opens the login panel or
 * goes straight to achievements, depending on m_OpenPanel.
 */
using I2.Loc;
using Revolution.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameMenu
{
    public class PlayServicesLogin : MonoBehaviour
    {
        [SerializeField]
        Localize m_ButtonLogin;

        [SerializeField]
        Transform m_LoginPanel;

        [SerializeField]
        bool m_OpenPanel = true;

        void Start()
        {
            LoginStatus(GameManager.Instance.PlayService.Authenticated);
        }

        public  void LoginButton()
        {
            if (!GameManager.Instance.PlayService.Authenticated)
                GameManager.Instance.PlayService.Login(LoginStatus);
            else
            {
                LoginStatus(true);
                if (m_OpenPanel)
                {
                    m_LoginPanel.gameObject.SetActive(true);
                }
                else
                {
                    OpenAchievements();
                }
            }
    }

        void LoginStatus(bool status)
        {
            if (status)
            {
                m_ButtonLogin.SetTerm("StartMenu/google_play_connected");
            }
            else
            {
                m_ButtonLogin.SetTerm("StartMenu/google_play_login");
            }
        }

        public void OpenAchievements()
        {
            GameManager.Instance.PlayService.ShowAchievements();
        }

        /// <summary>
        /// Sets the label to the logged-out term before calling Logout, without waiting for any
        /// result.
        /// </summary>
        public void LogOut()
        {
            LoginStatus(false);
            GameManager.Instance.PlayService.Logout();
        }

    }
}
