/*
 * Puts a human unit into the auto on the target tile at the usual cost, and both casts assume
 * those types. An ally doing this increments one achievement, and a second one when the auto
 * reports IsAlly(Alignment.ENEMY). Talent modifiers are cleared and a JOIN_IN_ACION event with no
 * payload is sent. The auto then enters its join-in state before JoinIn runs.
 */
using System;
using TortaRia.Core;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using Revolution.Game.Messaging;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.GameActions
{
    public class JoinInAction : GameAction
    {


        protected override void ConsumeCoast(InteractionData interactionData)
        {
            UnitController performer = interactionData.m_Performer;
            performer.ConsumeActionWithCost();
        }

        protected override void OnPerform(InteractionData interactionData, Action callBack)
        {
            HumanController humanPerformer = (HumanController)interactionData.m_Performer;
            AutoController autoReceiver = (AutoController)interactionData.m_Receiver.m_UnitInTile;

            if (humanPerformer.IsAlly(Alignment.ALLY))
            {
                GameManager.Instance.PlayService.IncrementAchievement("YOUR_ACHIEVEMENT_ID_TINKERER", null);


                if (autoReceiver.IsAlly(Alignment.ENEMY))
                {
                    GameManager.Instance.PlayService.IncrementAchievement("YOUR_ACHIEVEMENT_ID_TAMER", null);

                }
            }



            // This runs before JoinIn, so the human's modifiers are gone by the time it joins the
            // auto.
            humanPerformer.ClearTalentsModifiers();
            Singleton<MessagingManager>.Instance.DispatchEvent(
                       "GamePlay",
                       CombatEvent.JOIN_IN_ACION,
                       null);

            autoReceiver.m_StateController.ChangeState(autoReceiver.m_StateController.m_JoinInState);
            autoReceiver.JoinIn(humanPerformer);

            if (callBack != null)
            {
                callBack();
            }
        }

    }
}
