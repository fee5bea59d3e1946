/*
 * Shows a receiver in one of two child panels. An occupied AutoController that is not an
 * OsoController goes to the auto panel; every other unit goes to the unit panel. Enable and Hide
 * switch both panels together.
 */
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game.UI
{
    public class ReceiverInspectInfoUI : UnitInspectUI
    {
        [SerializeField] UnitInspectInfoUI m_ReceiverUnit;
        [SerializeField] UnitInspectInfoUI m_ReceiverAuto;
        public override void Enable()
        {
            m_ReceiverUnit.gameObject.SetActive(true);
            m_ReceiverAuto.gameObject.SetActive(true);
        }

        public override void Hide()
        {
            m_ReceiverUnit.gameObject.SetActive(false);
            m_ReceiverAuto.gameObject.SetActive(false);
        }

        /// <summary>
        /// A panel left unassigned is skipped here.
        /// </summary>
        public override void Init(CombatUIController controller)
        {
            if (m_ReceiverUnit)
            {
                m_ReceiverUnit.Init(controller);
            }

            if (m_ReceiverAuto)
            {
                m_ReceiverAuto.Init(controller);
            }
        }

        /// <summary>
        /// A null unit returns early without changing which panels are visible. A non-auto unit, an
        /// unoccupied auto or an OsoController goes to the unit panel.
        /// </summary>
        public override void Show(UnitController unitController, InteractionData data)
        {
            if (unitController == null)
                return;
            gameObject.SetActive(true);
            if (unitController.IsAuto)
            {
                AutoController auto = unitController as AutoController;
                if (auto != null && auto.IsOccupied && !(auto is OsoController))
                {
                    ShowReceiverAuto(unitController, data);
                }
                else
                {
                    ShowReceiverUnit(unitController, data);
                }
            }
            else
            {
                ShowReceiverUnit(unitController, data);
            }
        }

        /// <summary>
        /// The auto panel is switched off first, so only one of the two panels is ever left active
        /// by a Show call.
        /// </summary>
        private void ShowReceiverUnit(UnitController auto, InteractionData data)
        {
            m_ReceiverAuto.gameObject.SetActive(false);
            m_ReceiverUnit.gameObject.SetActive(true);
            m_ReceiverUnit.Show(auto, data);
        }

        private void ShowReceiverAuto(UnitController auto, InteractionData data)
        {
            m_ReceiverUnit.gameObject.SetActive(false);
            m_ReceiverAuto.gameObject.SetActive(true);
            m_ReceiverAuto.Show(auto, data);
        }
    }
}
