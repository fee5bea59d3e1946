/*
 * Drives one mission button on the selection map. Init stores the id, finds the button image and
 * an optional RetakeLevel badge (inactive children included), applies the state and wires the
 * click. SetState first colours the button by its owning team, then lets the mission state
 * override that look and switch the pulse effect, connecting lines and retake badge. Clicks raise
 * OnHolderClicked with the id only while the state is AVAILABLE or RETAKE.
 */
using DarkTonic.MasterAudio;
using Revolution.Game.Retake;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Revolution.Game.MissionSelection
{
    public class MissionSelectionHolder: MonoBehaviour
    {
        internal int m_ID;
        [Header("References")]
        public Button      m_Button;
        private Image      m_ButtonImage;
        public TextMeshProUGUI   m_Title;
        public Image       m_DoneImage;
        public GameObject[] m_LinesToActivate;
        public GameObject m_PulseFXPrefab;
        /// <summary>
        /// Created from m_PulseFXPrefab on the first ShowPulse and reused after that.
        /// </summary>
        private GameObject m_PulseFX;

        [Header("Sprites")]
        public Sprite m_SpriteSov;
        public Sprite m_SpriteSon;
        public Sprite m_SpriteRep;
        public Sprite m_SpriteMer;

        [Header("Values")]
        public Color m_Sov;
        public Color m_Son;
        public Color m_Rep;
        public Color m_Mer;

        public event Action<int> OnHolderClicked;
        private bool m_Available;
        private RetakeLevel m_RetakeLevel;

        internal void Init(int id, MissionState state, int ownerTeam, int retakeLevel)
        {
            m_ID = id;
            // Must be set before SetState, which writes the sprite through it.
            m_ButtonImage = m_Button.GetComponent<Image>();
            m_RetakeLevel = this.GetComponentInChildren<RetakeLevel>(true);

            SetState(state, ownerTeam, retakeLevel);
            
            // Removing before adding keeps a single listener when Init runs more than once.
            m_Button.onClick.RemoveListener(OnClick);
            m_Button.onClick.AddListener(OnClick);
        }

        private void Start()
        {
            // Searches again only when a badge was already found; as in Init the search includes
            // inactive children, so a badge hidden by the state is kept.
            if(m_RetakeLevel)
            {
                m_RetakeLevel = this.GetComponentInChildren<RetakeLevel>(true);
            }
        }

        void OnClick()
        {
            if (m_Available == true && OnHolderClicked != null)
            {
                OnHolderClicked(m_ID);
            }
        }

        internal void SetState(MissionState state, int ownerTeam, int retakeLevel)
        {
            // Reset first, so that only AVAILABLE and RETAKE make the holder clickable and only
            // DONE shows the done image.
            m_Available = false;
            m_DoneImage.enabled = false;

            // An owner that matches none of the three team layers keeps the previous sprite and
            // colour; DONE below overrides the team look with the m_SpriteSov set.
            if (ownerTeam == GameManager.Instance.TeamLayerManager.NameToLayer("Republic"))
            {
                m_ButtonImage.sprite = m_SpriteRep;
                m_Title.color = m_Rep;
            }
            else if (ownerTeam == GameManager.Instance.TeamLayerManager.NameToLayer("Mountain"))
            {
                m_ButtonImage.sprite = m_SpriteSon;
                m_Title.color = m_Son;
            }
            else if (ownerTeam == GameManager.Instance.TeamLayerManager.NameToLayer("Mercenaries"))
            {
                m_ButtonImage.sprite = m_SpriteMer;
                m_Title.color = m_Mer;
            }

            // A state matched by no case leaves the pulse, lines and badge as they were.
            switch (state)
            {
                case MissionState.BLOCKED:
                    {
                        HidePulse();
                        DisableRetakeLevel();
                    }
                    break;
                case MissionState.AVAILABLE:
                    {
                        m_Available = true;
                        ShowPulse();
                        DisableRetakeLevel();
                    }
                    break;
                case MissionState.DONE:
                    {
                        m_DoneImage.enabled = true;
                        m_ButtonImage.sprite = m_SpriteSov;
                        m_Title.color = m_Sov;
                        HidePulse();
                        // Lines are switched on only here and in RETAKE; SetState never switches
                        // them off.
                        SetLines(true);
                        DisableRetakeLevel();
                    }
                    break;

                case MissionState.RETAKE:
                    {
                        m_Available = true;
                        EnableRetakeLevel(retakeLevel);
                        ShowPulse();
                        SetLines(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Both badge helpers do nothing when Init found no RetakeLevel child.
        /// </summary>
        private void DisableRetakeLevel()
        {
            if (m_RetakeLevel == null)
            {
                return;
            }

            m_RetakeLevel.gameObject.SetActive(false);
        }

        private void EnableRetakeLevel(int retakeLevel)
        {
            if (m_RetakeLevel == null)
            {
                return;
            }

            m_RetakeLevel.gameObject.SetActive(true);
            m_RetakeLevel.SetLevel(retakeLevel);
        }

        void ShowPulse()
        {
            if (m_PulseFX == null)
            {
                // Parented to the holder, centred and moved to first sibling, so in UI draw order
                // it renders behind the other children.
                m_PulseFX = Instantiate(m_PulseFXPrefab, this.transform);
                m_PulseFX.transform.localPosition = Vector3.zero;
                m_PulseFX.transform.SetAsFirstSibling();
            }
            else
            {
                m_PulseFX.SetActive(true);
            }
        }

        void HidePulse()
        {
            if (null != m_PulseFX)
            {
                m_PulseFX.SetActive(false);
            }
        }

        public void SetLines(bool activate)
        {            
            for (int i = 0; i < m_LinesToActivate.Length; i++)
            {
                m_LinesToActivate[i].SetActive(activate);
            }
        }
    }
}
