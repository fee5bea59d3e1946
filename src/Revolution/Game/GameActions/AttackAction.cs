/*
 * Resolves one attack between a performer and the unit on the target tile. Both sides are
 * snapshotted into AttackData, and GameRules works out the hit and a possible counter hit up
 * front. A counter attack action is queued on the interaction data when the receiver may strike
 * back. The visible part runs as a coroutine on the performer, because a ScriptableObject cannot
 * start coroutines, and the callback fires when it ends. m_Performer and m_Receiver stay on the
 * asset between OnPerform and TryToGiveXp, so both must be called for the same interaction, in
 * that order.
 */
using System;
using System.Collections;
using UnityEngine;
using Revolution.Game.Unit;
using TortaRia.Core;
using Revolution.Game.Messaging;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using Revolution.UI.GameCombat;
using Revolution.Game.Map;
using Revolution.Game.UI;

namespace Revolution.Game.GameActions
{
    public class AttackAction : GameAction
    {
        [Header("Damage Config")]


        private UnitController m_Performer;
        private UnitController m_Receiver;

        /// <summary>
        /// Both waits are created once and reused by every run of the routine.
        /// </summary>
        private WaitForSeconds m_CounterAttackWaitTime = new WaitForSeconds(0.85f);

        private WaitForSeconds m_TakeDamageWaitTime = new WaitForSeconds(0.45f);

        protected override void OnPerform(InteractionData interactionData, Action callBack)
        {
            m_Performer = interactionData.m_Performer;
            m_Receiver = interactionData.m_Receiver.m_UnitInTile;

            EvaluateAttack(ref interactionData, callBack);
        }

        private void EvaluateAttack(ref InteractionData interactionData, Action callback)
        {
            // Talent modifiers are set for this interaction before the snapshots are taken. They
            // are reset with null once both damage results are computed.
            m_Performer.UpdateTalentsModifiers(interactionData);
            m_Receiver.UpdateTalentsModifiers(interactionData);

            // Both results are cleared because the receiver's result is only written when a
            // counter hit is computed. Otherwise it reads as zero damage with no flags set.
            interactionData.m_BattleDataPerformer.m_DamageInformation.ClearData();
            interactionData.m_BattleDataReceiver.m_DamageInformation.ClearData();

            AttackData performer = new AttackData(m_Performer.m_UnitInfo);
            // A null m_PilotInfo gives an empty AttackData, with m_IsEmpty true and every value at
            // zero.
            AttackData performerPilot = new AttackData(m_Performer.m_UnitInfo.m_PilotInfo);

            AttackData receiver = new AttackData(m_Receiver.m_UnitInfo);
            AttackData receiverPilot = new AttackData(m_Receiver.m_UnitInfo.m_PilotInfo);

            // Damage from attacker to receiver.
            GameRules.CalculateDamage(
                out interactionData.m_BattleDataPerformer.m_DamageInformation, 
                performer, 
                receiver, 
                receiverPilot, 
                m_Receiver.DamageType,
                interactionData.m_IsHitPilot,
                false,
                true);

            TileController performerTile = m_Performer.m_UnitInfo.m_Controller.m_Tile;

            // Towers are asked through the TowerController type, and every other receiver goes
            // through UnitController. Both calls get the performer's tile.
            if (m_Receiver is TowerController)
            {
                TowerController towerReceiver = m_Receiver as TowerController;
                interactionData.m_HasCounterAttack = towerReceiver.CanCounterAttack(performerTile);
            }
            else
            {
                interactionData.m_HasCounterAttack = m_Receiver.CanCounterAttack(performerTile);
            }

            // Counter damage is computed only when the receiver may counter and the first hit
            // killed neither the unit nor its pilot.
            if (interactionData.m_HasCounterAttack &&
                interactionData.m_BattleDataPerformer.m_DamageInformation.m_HasKilled == false &&
                interactionData.m_BattleDataPerformer.m_DamageInformation.m_HasKilledPilot == false)
            {
                // Only the snapshot loses HP, not the live unit, so the counter is worked out from
                // the receiver's state after the hit. For example, 50 of 100 HP minus 20 damage
                // leaves 30 HP and a percent of 0.3.
                receiver.m_HP -= interactionData.m_BattleDataPerformer.m_DamageInformation.m_Damage;
                receiver.CalcHpPercent();

                // Damage from receiver to attacker.
                GameRules.CalculateDamage(
                    out interactionData.m_BattleDataReceiver.m_DamageInformation,
                    receiver,
                    performer,
                    performerPilot,
                    m_Performer.DamageType,
                    false,
                    true,
                    true);

            }

            DistributeAchievements(interactionData);

            // Queuing the counter action checks the kill flag but not the pilot kill flag. An auto
            // receiver must also be occupied; any other receiver needs nothing more.
            if (interactionData.m_HasCounterAttack &&
                interactionData.m_BattleDataPerformer.m_DamageInformation.m_HasKilled == false)
            {
                if (m_Receiver.IsAuto)
                {
                    if (m_Receiver.IsOccupied)
                    {
                        interactionData.AddCounterAttack();
                    }
                }
                else
                {
                    interactionData.AddCounterAttack();
                }
            }

            m_Performer.UpdateTalentsModifiers(null);
            m_Receiver.UpdateTalentsModifiers(null);

            // The routine runs on the performer's MonoBehaviour, so it stops if that object is
            // disabled or destroyed.
            m_Performer.StartCoroutine(TakeDamageRoutine(interactionData, callback));
        }

        /// <summary>
        /// Only an ally's killing blow counts here. The Sniper role and two specific prefab ids
        /// each increment their own achievement, so one kill can increment more than one.
        /// </summary>
        private void DistributeAchievements(InteractionData interactionData)
        {

            if (m_Performer.IsAlly(Alignment.ALLY) && interactionData.m_BattleDataPerformer.m_DamageInformation.m_HasKilled)
            {
                // The role is compared with the layer index that RoleLayerManager returns for the
                // name "Sniper".
                if (m_Performer.m_UnitData.m_Role == GameManager.Instance.RoleLayerManager.NameToLayer("Sniper"))
                {
                    GameManager.Instance.PlayService.IncrementAchievement("YOUR_ACHIEVEMENT_ID_OCCULTIST", null);
                }

                if ((PoolEnum)m_Performer.m_UnitData.m_PrefebId == PoolEnum.Her_AdoSniper)
                {
                    GameManager.Instance.PlayService.IncrementAchievement("YOUR_ACHIEVEMENT_ID_MONEY_LAUNDERING", null);
                }

                if ((PoolEnum)m_Performer.m_UnitData.m_PrefebId == PoolEnum.Rep_OsoCampaign)
                {
                    GameManager.Instance.PlayService.IncrementAchievement("YOUR_ACHIEVEMENT_ID_ARMS_DEALER", null);
                }
            }
        }

        //Attack Action Callback - Do the take hit process
        internal IEnumerator TakeDamageRoutine(InteractionData interactionData, Action callback)
        {
            ///Attacker shooting animation
            CastState attackStatePerformer = m_Performer.m_StateController.m_AttackState as CastState;
            // A performer whose attack state is not a CastState shows no attack animation, but the
            // hit still lands after the wait.
            if (attackStatePerformer != null)
            {
                m_Performer.m_StateController.ChangeState(attackStatePerformer);
                attackStatePerformer.Cast(m_Receiver.transform.position, m_Performer.transform.position);
            }

            yield return m_TakeDamageWaitTime;

            //PLAY FEEDBACK NUMBER
            UIFeedbackType feedbackType = interactionData.m_BattleDataPerformer.m_DamageInformation.m_HasCritical ? UIFeedbackType.CRITICAL : UIFeedbackType.DAMAGE;
            // The number shown is the performer's damage, marked as critical when m_HasCritical is
            // set.
            UIFeedbackData data = new UIFeedbackData(interactionData.m_BattleDataPerformer.m_DamageInformation.m_Damage.ToString(), feedbackType);
            Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_FEEDBACK, new SimpleEvent(data));

            //Show HP Bar indicator
            if (interactionData.m_BattleDataPerformer.m_DamageInformation.m_Damage > 0)
            {
                // This runs only for damage above zero. A zero hit has already shown its number
                // but gets no HP bar.
                ShowHpBarEvent hpEvent = new ShowHpBarEvent(interactionData.m_Receiver.m_UnitInTile.m_UnitInfo,
                                                            interactionData.m_BattleDataPerformer.m_DamageInformation.m_Damage,
                                                            interactionData.m_IsHitPilot);
                // auto units are passed by tower so we need to pass hit pilot again to be sure.
                if (interactionData.m_Receiver.m_UnitInTile.IsAuto)
                {
                    hpEvent.m_HitPilot = interactionData.m_IsHitPilot;
                }
                Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_HP_BAR, hpEvent);
            }

            //Receiver get hit animation
            m_Receiver.m_StateController.ChangeState(m_Receiver.m_StateController.m_ReceiveDamageState);
            // TakeHit gets the same DamageInformation the feedback showed, after the receiver has
            // entered its receive-damage state.
            m_Receiver.TakeHit(interactionData.m_BattleDataPerformer.m_DamageInformation);

            yield return m_CounterAttackWaitTime;

            // The callback runs only after both waits, about 1.3 s after the routine starts.
            if (callback != null)
            {
                callback();
            }

        }

        /// <summary>
        /// GameAction.Perform calls this before OnPerform.
        /// </summary>
        protected override void ConsumeCoast(InteractionData interactionData)
        {
            UnitController performer = interactionData.m_Performer;
            performer.ConsumeActionWithCost();
        }

        public override void TryToGiveXp(InteractionData interactionData)
        {
            if (m_Performer.IsAlly(Alignment.ALLY))
            {
                // XP goes only to ally performers. It is based on the receiver's info and the
                // damage result computed in EvaluateAttack.
                int xp = GameRules.EvaluateCombatXP(m_Receiver.m_UnitInfo, interactionData.m_BattleDataPerformer.m_DamageInformation);
                GainXpData combatXp = new GainXpData(m_Performer, xp);
                Singleton<MessagingManager>.Instance.DispatchEvent("GamePlay", CombatEvent.UNIT_GAIN_XP, new SimpleEvent(combatXp));
            }
        }
    }
}
