/*
 * Holds the current State of one GameEntity and drives it. Unity's Update, LateUpdate and
 * FixedUpdate calls are forwarded to that state along with the entity.
 */
using UnityEngine;

namespace TortaRia.Core.GenericStateMachine
{
    public class StateMachine : MonoBehaviour
    {
        private GameEntity m_Entity;

        private State m_CurrentState;

        internal void Init(GameEntity entity)
        {
            m_Entity = entity;
            // A plain State is the starting state, so the first SetState has a state to exit.
            m_CurrentState = new State();
        }

        void Update()
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.Update(m_Entity);
            }
        }

        void LateUpdate()
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.LateUpdate(m_Entity);
            }
        }

        void FixedUpdate()
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.FixedUpdate(m_Entity);
            }
        }

        /// <summary>
        /// The old state's Exit runs before the swap, and the new state's Enter runs after it, once
        /// the new state is already current.
        /// </summary>
        public void SetState(State newState)
        {
            if (m_CurrentState != null)
            {
                m_CurrentState.Exit(m_Entity);
            }

            m_CurrentState = newState;
            m_CurrentState.Enter(m_Entity);
        }

        public State GetState()
        {
            return m_CurrentState;
        }
    }
}
