/*
 * Marks a UI Button as a back target. On enable it pushes itself onto the global BackButtonManager
 * stack, and when chosen it invokes the button's onClick listeners.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.Game.Back {
    [RequireComponent(typeof(Button))]
    public class BackButton : MonoBehaviour {

        private Button m_ButtonComponent;

        public bool m_OnEnable = true;

        /// <summary>
        /// The manager checks this when popping, so disabled or inactive buttons are passed over
        /// and dropped.
        /// </summary>
        public bool Backable { get { return this.isActiveAndEnabled; } }

        //should be called automatically
        public void OnEnable() {
            if (this.m_OnEnable)
                this.Register();
        }

        public void Register()
        {
            if(this.m_ButtonComponent == null)
                this.m_ButtonComponent = this.GetComponent<Button>();

            GameManager.Instance.BackButton.Register(this);
        }

        public void Back()
        {
            this.m_ButtonComponent.onClick.Invoke();
        }

    }
}
