/*
 * Heals the unit on the target tile. The healer plays its heal animation, GameRules.CalculateHeal
 * sets the amount from the receiver's info, a feedback number is shown, and then the amount is
 * applied. The targets are captured in ConsumeCoast, which Perform runs first. The amount is kept
 * so TryToGiveXp can base XP on it afterwards.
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
    public class HealAction : GameAction
    {
        private int m_HealAmount;

        private UnitController m_Performer;
        private UnitController m_Receiver;



        protected override void ConsumeCoast(InteractionData interactionData)
        {
            m_Performer = interactionData.m_Performer;
            m_Receiver = interactionData.m_Receiver.m_UnitInTile;
            m_Performer.ConsumeActionWithCost();
        }

        protected override void OnPerform(InteractionData interactionData, Action callBack)
        {
            ///Healer healing animation
            m_Performer.m_StateController.ChangeState(m_Performer.m_StateController.m_HealState);
            // The heal state is entered even when it is not a CastState; in that case no cast
            // effect plays.
            CastState castState = m_Performer.m_StateController.m_HealState as CastState;
            if (castState != null)
            {
                castState.Cast(m_Receiver.transform.position, m_Performer.transform.position);
            }

            ///Receptor getting heal animation
            m_Receiver.m_StateController.ChangeState(m_Receiver.m_StateController.m_ReceiveHealState);

            m_HealAmount = GameRules.CalculateHeal(
                              m_Receiver.m_UnitInfo);

            // An ally healer increments the achievement only when the amount is above zero.
            if (m_Performer.IsAlly(Alignment.ALLY) && m_HealAmount > 0)
            {
                GameManager.Instance.PlayService.IncrementAchievement("YOUR_ACHIEVEMENT_ID_ANGEL", null);
            }
            

            // The number is shown before Heal is applied.
            UIFeedbackData healData = new UIFeedbackData(m_HealAmount.ToString(), UIFeedbackType.HEAL);
            Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_FEEDBACK, new SimpleEvent(healData));


            m_Receiver.Heal(m_HealAmount);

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
                int xp = GameRules.EvaluateHealXP(m_HealAmount, m_Receiver.m_UnitInfo);

                GainXpData healXp = new GainXpData(m_Performer, xp);
                Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.UNIT_GAIN_XP, new SimpleEvent(healXp));

            }
        }
    }
}
