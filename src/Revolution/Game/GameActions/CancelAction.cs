/*
 * Undoes a pending move. The performer's talent modifiers are cleared, the unit goes back to the
 * tile MoveAction recorded, and queued actions are dropped before the interaction data is reset.
 * This action costs nothing.
 */
using System;
using Revolution.Game.Map;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.GameActions
{
    public class CancelAction : GameAction
    {
        protected override void ConsumeCoast(InteractionData interactionData)
        {
            return;
        }

        protected override void OnPerform(InteractionData interactionData, Action callBack)
        {
            //Cleanup the interaction data
            UnitController unitController = interactionData.m_Performer;
            unitController.ClearTalentsModifiers();
            unitController.Refresh();
            TileController lastPositionTile = interactionData.m_LastPerformerPosition;
            unitController.transform.position = lastPositionTile.transform.position;
            unitController.SetTile(lastPositionTile);

            interactionData.m_Actions.Clear();

            if (callBack != null)
            {
                callBack();
            }

            // This is cleared after the callback, so the callback still sees the data filled in.
            interactionData.ClearData();
        }
    }
}
