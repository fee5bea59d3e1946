/*
 * Handles the Escape key by triggering the most recently registered back button that is still
 * active. Buttons push themselves on enable. Back pops entries until it finds one that is
 * Backable, discarding null or inactive ones along the way, so each registration fires at most
 * once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


namespace Revolution.Game.Back {
    public class BackButtonManager : MonoBehaviour {

        private Stack<BackButton> m_ActionStack;

        /// <summary>
        /// The stack exists only after Awake. A Register call that comes earlier logs a warning and
        /// is lost.
        /// </summary>
        private void Awake()
        {
            this.m_ActionStack = new Stack<BackButton>();
        }

        public void Flush()
        {
            while (this.m_ActionStack != null && this.m_ActionStack.Count > 0)
            {
                // Only the stack entry goes; the BackButton stays on its GameObject and registers
                // again on its next enable.
                this.m_ActionStack.Pop();
            }
        }

        public void Register(BackButton back)
        {
            if (this.m_ActionStack == null)
            {
                Debug.LogWarning("[Back] The ActionStack has not been initialized yet. Be careful.");
                return;
            }

        
            this.m_ActionStack.Push(back);
            
        }

        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
                this.Back();
        }

        private void Back()
        {
            // If B (inactive) sits on top of A (active), Escape pops and drops B, then fires A. An
            // empty stack does nothing.
            while (this.m_ActionStack.Count > 0)
            {
                BackButton back = this.m_ActionStack.Pop();

                if (back != null && back.Backable)
                {
                    back.Back();
                    break;
                }
            }
        }
    }
}
