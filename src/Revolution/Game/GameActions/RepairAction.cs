/*
 * Repairs the auto on the target tile the same way HealAction heals. The performer plays its
 * repair animation, the amount comes from GameRules.CalculateHeal on the receiver's info, a
 * feedback number is shown, and Repair applies it. Targets are captured in ConsumeCoast, which
 * Perform runs first, and the amount is kept for TryToGiveXp.
 */
using System;
using TortaRia.Core;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using Revolution.Game.Messaging;
using Revolution.Game.Unit;
using UnityEngine;
using Revolution.Game.UI;

namespace Revolution.Game.GameActions
{
    public class RepairAction : GameAction
    {
        private int m_RepairAmount;

        private UnitController m_Performer;
        private AutoController m_Receiver;

        protected override void ConsumeCoast(InteractionData interactionData)
        {
            m_Performer = interactionData.m_Performer;
            // The receiver must be an AutoController, or the cast throws.
            m_Receiver = (AutoController)interactionData.m_Receiver.m_UnitInTile;
            m_Performer.ConsumeActionWithCost();
        }

        protected override void OnPerform(InteractionData interactionData, Action callBack)
        {
            ///Healer Repair animation
            m_Performer.m_StateController.ChangeState(m_Performer.m_StateController.m_RepairState);
            // The repair state is entered either way. Only a CastState gets the cast effect, given
            // the receiver and performer positions.
            CastState castState = m_Performer.m_StateController.m_RepairState as CastState;
            if (castState != null)
            {
                castState.Cast(m_Receiver.transform.position, m_Performer.transform.position);
            }


            ///Receptor getting repair animation
            m_Receiver.m_StateController.ChangeState(m_Receiver.m_StateController.m_ReceiveRepairState);


            m_RepairAmount = GameRules.CalculateHeal(
                             m_Receiver.m_UnitInfo);

            // An ally performer increments the achievement only when the amount is above zero.
            if(m_Performer.IsAlly(Alignment.ALLY) && m_RepairAmount > 0)
            {
                GameManager.Instance.PlayService.IncrementAchievement("YOUR_ACHIEVEMENT_ID_FIXER", null);
            }
            

            UIFeedbackData repairData = new UIFeedbackData(m_RepairAmount.ToString(), UIFeedbackType.REPAIR);
            Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_FEEDBACK, new SimpleEvent(repairData));
           
            m_Receiver.Repair(m_RepairAmount);

            if (callBack != null)
            {
                callBack();
            }
        }

        public override void TryToGiveXp(InteractionData interactionData)
        {
            if (m_Performer.IsAlly(Alignment.ALLY))
            {
                // This uses the amount from the last OnPerform on this asset.
                int xp = GameRules.EvaluateRepairXP(m_RepairAmount, m_Receiver.m_UnitInfo);

                GainXpData repairXp = new GainXpData(m_Performer, xp);
                Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.UNIT_GAIN_XP, new SimpleEvent(repairXp));

            }
        }
    }
}
