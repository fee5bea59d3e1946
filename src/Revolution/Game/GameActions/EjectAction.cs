/*
 * Ejects the pilot of the performing auto onto the receiver tile at the usual action cost, then
 * reapplies the pilot's talent modifiers.
 */
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.GameActions
{
    public class EjectAction : GameAction
    {

        protected override void ConsumeCoast(InteractionData interactionData)
        {
            UnitController performer = interactionData.m_Performer;
            performer.ConsumeActionWithCost();
        }

        protected override void OnPerform(InteractionData interactionData, System.Action callBack)
        {
            AutoController autoPerformer = (AutoController)interactionData.m_Performer;

            // The pilot is read before EjectAuto so it is still at hand afterwards. Unity's bool
            // check skips a null or destroyed pilot.
            UnitController pilot = autoPerformer.m_Pilot;
            autoPerformer.EjectAuto(interactionData.m_Receiver);

            if (pilot)
            {
                pilot.ApplyTalentsModifiers();
            }

            if (callBack != null)
            {
                callBack();
            }
        }
    }
}
