/*
 * Pooled interactable for a path arrow piece; its Setup accepts data but ignores it.
 */
using UnityEngine;
using Revolution.Game.Unit;
using Revolution.Game.Messaging.Event;

namespace Revolution.Game.Map {
	public class ArrowPathController : BaseInteractableController {
        [PoolEnum]
        public int m_Id;

        public override void Setup(ScriptableObject data)
        {
        }
    }
}
