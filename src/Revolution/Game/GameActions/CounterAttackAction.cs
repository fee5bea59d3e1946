/*
 * Plays the receiver striking back at the performer, using the damage that AttackAction already
 * stored in m_BattleDataReceiver; nothing is computed here. An unoccupied auto receiver goes
 * straight to the callback. The routine then checks again that a counter is allowed and that the
 * first hit did not kill. XP goes to the receiver when it is an ally, and the action costs
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Revolution.Game.Unit;
using Revolution.Game.UI;
using Revolution.UI.GameCombat;
using UnityEngine;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using Revolution.Game.Messaging;
using TortaRia.Core;

namespace Revolution.Game.GameActions
{
    public class CounterAttackAction : GameAction
    {
        private UnitController m_Performer;
        private UnitController m_Receiver;

        private WaitForSeconds m_CounterAttackWaitTime = new WaitForSeconds(0.85f);
        private WaitForSeconds m_TakeDamageWaitTime = new WaitForSeconds(0.45f);

        protected override void ConsumeCoast(InteractionData interactionData)
        {
            return;
        }

        protected override void OnPerform(InteractionData interactionData, Action callBack)
        {
            // The fields keep the roles of the original attack, so m_Receiver is the unit that
            // strikes back.
            m_Performer = interactionData.m_Performer;
            m_Receiver = interactionData.m_Receiver.m_UnitInTile;

            if (m_Receiver.IsAuto)
            {
                AutoController receiverAuto = (AutoController)m_Receiver;

                // Do not counter attack if the turret is not occupied.
                if (receiverAuto.IsOccupied)
                {
                    // This runs on the performer's object, like the attack routine, so both
                    // sequences live on the same MonoBehaviour.
                    interactionData.m_Performer.StartCoroutine(CounterAttackRoutine(interactionData, callBack));
                }
                else
                {
                    if(callBack != null)
                    {
                        callBack();
                    }
                }
            }
            else
            {
                interactionData.m_Performer.StartCoroutine(CounterAttackRoutine(interactionData, callBack));
            }
        }

        private IEnumerator CounterAttackRoutine(InteractionData interactionData, Action callBack)
        {
            // When this check fails, the routine only calls back, with no animation and no waits.
            if (interactionData.m_HasCounterAttack && interactionData.m_BattleDataPerformer.m_DamageInformation.m_HasKilled == false)
            {
                ///Receptor attack animation
                CastState attackStateReceiver = m_Receiver.m_StateController.m_AttackState as CastState;
                if (attackStateReceiver != null)
                {
                    m_Receiver.m_StateController.ChangeState(attackStateReceiver);
                    attackStateReceiver.Cast(m_Performer.transform.position, m_Receiver.transform.position);
                }

                yield return m_TakeDamageWaitTime;

                //PLAY FEEDBACK NUMBER
                UIFeedbackType feedbackType =
                    interactionData.m_BattleDataReceiver.m_DamageInformation.m_HasCritical ? UIFeedbackType.CRITICAL_COUNTER : UIFeedbackType.COUNTER;

                UIFeedbackData data =
                    new UIFeedbackData(interactionData.m_BattleDataReceiver.m_DamageInformation.m_Damage.ToString(), feedbackType);

                Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_FEEDBACK, new SimpleEvent(data));

                //Show HP Bar indicator
                ShowHpBarEvent hpEvent = new ShowHpBarEvent(interactionData.m_Performer.m_UnitInfo,
                    interactionData.m_BattleDataReceiver.m_DamageInformation.m_Damage,
                    false);

                // An auto attacker shows a critical counter as a pilot hit on its HP bar; other
                // attackers show a plain hit.
                if (interactionData.m_Performer.IsAuto &&
                    interactionData.m_BattleDataReceiver.m_DamageInformation.m_HasCritical)
                {
                    hpEvent.m_HitPilot = true;
                }
                Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_HP_BAR, hpEvent);

                ///Attacker Receiving damage animation
                m_Performer.m_StateController.ChangeState(m_Performer.m_StateController.m_ReceiveDamageState);
                // The performer takes the counter damage after entering its receive-damage state,
                // in the same order as the attack routine.
                m_Performer.TakeHit(interactionData.m_BattleDataReceiver.m_DamageInformation);

                ///Wait Receiving damage animation
                yield return m_CounterAttackWaitTime;
            }

            // Both branches reach this call, so the chain goes on whether or not a counter played.
            if (callBack != null)
            {
                callBack();
            }
        }

        public override void TryToGiveXp(InteractionData interactionData)
        {

            // XP is worked out from the performer's info and the counter's damage result, and it
            // is granted to the receiver.
            if (m_Receiver.IsAlly(Alignment.ALLY))
            {
                int xp = GameRules.EvaluateCombatXP(m_Performer.m_UnitInfo, interactionData.m_BattleDataReceiver.m_DamageInformation);
                GainXpData combatXp = new GainXpData(m_Receiver, xp);
                var performer = interactionData.m_Performer;
                // m_Performer is swapped to the receiver only for the DispatchEvent call and
                // restored right after. Anything that reads interactionData.m_Performer during the
                // dispatch sees the receiver.
                interactionData.m_Performer = interactionData.m_Receiver.m_UnitInTile;
                Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.UNIT_GAIN_XP, new SimpleEvent(combatXp));
                interactionData.m_Performer = performer;
            }

        }
    }
}
