/*
 * Defines the base for every game action as a ScriptableObject. Perform always pays the cost
 * through ConsumeCoast before running OnPerform. Subclasses may award XP through TryToGiveXp,
 * which does nothing by default. ActionEvent pairs an action's type with its performer.
 */
using System;
using TortaRia.Core;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;


namespace Revolution.Game.GameActions
{
    public class ActionEvent : SimpleEvent
    {
        public Type m_Action;
        public UnitController m_Performer;


        public ActionEvent(Type action, UnitController performer)
        {
            m_Action = action;
            m_Performer = performer;
        }
    }



    public abstract class GameAction : ScriptableObject
    {
        [Header("Action Config")]
        [SerializeField]
        protected string m_ActionName;

        protected abstract void OnPerform(InteractionData interactionData, Action callBack);
        protected abstract void ConsumeCoast(InteractionData interactionData);

		public virtual void TryToGiveXp( InteractionData interactionData )
		{
		}

        /// <summary>
        /// Subclasses that capture their targets in ConsumeCoast depend on this order.
        /// </summary>
        public void Perform(InteractionData interactionData, Action callBack)
        {
            ConsumeCoast(interactionData);
            OnPerform(interactionData, callBack);
        }
    }
}
