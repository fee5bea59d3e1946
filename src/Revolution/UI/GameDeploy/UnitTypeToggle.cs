/*
 * Role tab on the deploy screen. Start hooks the Toggle's value change and selects the tab if it
 * starts on. Turning the toggle on shows the pressed sprite, sets the localized label and asks
 * DeployController to list units of m_Role. Turning it off shows the disabled sprite.
 */
using I2.Loc;
using Revolution.Game.GameMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.UI.GameDeploy
{
    public class UnitTypeToggle : MonoBehaviour
    {
        public string m_Role;
        [SerializeField]
        private Localize m_Localize;
        [SerializeField]
        private string m_LocalizedTerm;
        private Toggle m_Toggle;
        public DeployController m_DeployController;

        [Header("Toggle Images")]
        public Sprite m_Highlight;
        public Sprite m_Pressed;
        public Sprite m_Disabled;

        void Start()
        {
            m_Toggle = GetComponent<Toggle>();
            if(null != m_Toggle)
            {
                m_Toggle.onValueChanged.AddListener(OnValueChanged);

                // Select on a toggle that starts on sets the sprite and label but leaves isOn
                // unchanged, so onValueChanged does not fire and ShowUnitList is not called.
                if(m_Toggle.isOn)
                {
                    Select();
                }
            }
        }

        void SetText()
        {
            m_Localize.SetTerm(m_LocalizedTerm);
        }
        
        public void OnValueChanged(bool value)
        {
            if (value)
            {
                SetSelected();
                m_DeployController.ShowUnitList(m_Role);
            }
            else
            {
                UnSelect();
            }
        }

        public void UnSelect()
        {
            m_Toggle.image.sprite = m_Disabled;
        }

        void SetSelected()
        {
            m_Toggle.image.sprite = m_Pressed;
            SetText();
        }

        public void Select()
        {
            // Toggle.Select is the Selectable focus call; it does not change isOn.
            m_Toggle.Select();
            SetSelected();
        }
    }
}
