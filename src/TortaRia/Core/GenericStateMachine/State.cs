using UnityEngine;

namespace TortaRia.Core.GenericStateMachine
{
    /// <summary>
    /// A state of a GameEntity's StateMachine. The plain State does nothing; subclasses override
    /// the calls they need. The entity that owns the machine is passed to every call.
    /// </summary>
    public class State
    {
        public virtual void Enter(GameEntity entity)
        {
        }

        public virtual void Exit(GameEntity entity)
        {
        }

        public virtual void Update(GameEntity entity)
        {
        }

        public virtual void LateUpdate(GameEntity entity)
        {
        }

        public virtual void FixedUpdate(GameEntity entity)
        {
        }
    }
}
