using System;
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.GameActions
{
    /// <summary>
    /// Ends the unit's turn and drops any queued actions.
    /// </summary>
    public class WaitAction : GameAction
    {
        protected override void ConsumeCoast(InteractionData interactionData)
        {
            UnitController m_Performer = interactionData.m_Performer;
            m_Performer.ConsumeActionWithCost();
        }

        protected override void OnPerform(InteractionData interactionData, Action callBack)
        {
            UnitController m_Performer = interactionData.m_Performer;
            // Both consume calls follow the cost already spent in ConsumeCoast, so the unit is
            // left with nothing to spend.
            m_Performer.ConsumeActionWithCost();
            m_Performer.ConsumeActionWithNoCost();

            interactionData.m_Actions.Clear();

            if (callBack != null)
            {
                callBack();
            }
        }
    }
}
