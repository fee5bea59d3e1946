/*
 * Base for Unity components that show an inspected unit; subclasses implement Init and Show, and
 * visibility toggles the whole GameObject.
 */
using UnityEngine;

namespace Revolution.Game.UI
{
    public abstract class UnitInspectUI : MonoBehaviour
    {
        public abstract void Init(CombatUIController controller);

        public abstract void Show(Revolution.Game.Unit.UnitController unitController, InteractionData data);

        /// <summary>
        /// Deactivating the GameObject also stops its Update calls and hides its children.
        /// </summary>
        public virtual void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public virtual void Enable()
        {
            this.gameObject.SetActive(true);
        }
    }
}
