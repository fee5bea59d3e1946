/*
 * Base component that gives a GameObject its own StateMachine. Awake adds and initializes the
 * machine, and SetState and GetCurrentState then forward to it.
 */
using UnityEngine;

namespace TortaRia.Core.GenericStateMachine
{
    public class GameEntity : MonoBehaviour
    {
        private StateMachine m_StateMachine;

        [HideInInspector]
        public bool m_HasStarted = false;

        /// <summary>
        /// Subclasses that override Awake must call this base, or no machine is created and
        /// SetState only logs an error.
        /// </summary>
        public virtual void Awake()
        {
            m_HasStarted = true;
            m_StateMachine = gameObject.AddComponent<StateMachine>();
            m_StateMachine.Init(this);
        }

        public void SetState(State newState)
        {
            if(m_StateMachine == null)
            {
                Debug.LogError("For some reason the State Machine is null");
                return;
            }

            m_StateMachine.SetState(newState);
        }

        public StateMachine GetStateMachine()
        {
            return m_StateMachine;
        }

        /// <summary>
        /// Returns null until Awake has run.
        /// </summary>
        public State GetCurrentState()
        {
            if(GetStateMachine() == null)
            {
                return null;
            }

            return m_StateMachine.GetState();
        }
    }
}
