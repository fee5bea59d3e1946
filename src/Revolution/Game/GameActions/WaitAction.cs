/*
 * Ends the performer's turn where it stands. It pays the action cost, calls both consume methods
 * again, and drops the queued actions before calling back.
 */
using System;
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.GameActions
{
    public class WaitAction : GameAction
    {
        protected override void ConsumeCoast(InteractionData interactionData)
        {
            UnitController performer = interactionData.m_Performer;
            performer.ConsumeActionWithCost();
        }

        protected override void OnPerform(InteractionData interactionData, Action callBack)
        {
            UnitController performer = interactionData.m_Performer;
            performer.ConsumeActionWithCost();
            // Perform has already called ConsumeActionWithCost once through ConsumeCoast before
            // these two calls.
            performer.ConsumeActionWithNoCost();

            interactionData.m_Actions.Clear();

            if (callBack != null)
            {
                callBack();
            }
        }
    }
}
