/*
 * Fills the world-interaction inspect panel for a unit: a base group for the unit, a detail group
 * for the pilot of an occupied auto, and up to two action buttons that start the interaction's
 * first non-move action. Init passes the combat UI controller down to both groups and both
 * buttons, so it must run before Show. Show activates the panel, picks which groups to show, fills
 * them, sets up the buttons and then plays the optional animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Revolution.Game.UI
{
    public class UnitInspectInfoUI : UnitInspectUI
    {
        /// <summary>
        /// contains GeneralUnitInfo and element
        /// </summary>
        [SerializeField]
        private GroupInfoUI m_BaseInfo;
        /// <summary>
        /// contains pilotGeneralInfo and element
        /// </summary>
        [SerializeField]
        private GroupInfoUI m_DetailInfo;

        /* Action button animation*/

        /// <summary>
        ///  btn button of action to realize
        /// </summary>
        [Space]
        [SerializeField]
        private ButtonActionInfoComponent m_BtnBaseAction;
        /// <summary>
        /// btn dedicated to the pilot
        /// </summary>
        [SerializeField]
        private ButtonActionInfoComponent m_BtnDetailAction;
        /// <summary>
        /// Looked up on the same GameObject when enabled; it may stay null, so Show animates only
        /// when one exists.
        /// </summary>
        private UnitInfoUIAnimation m_Animation;
        /// <summary>
        /// Localization terms for attack labels: the first for the base button when the shown unit
        /// is an auto, the second for the pilot button.
        /// </summary>
        private readonly string m_TxtAttacAuto = "GeneralUI/txt_selectAttackAuto";
        private readonly string m_TxtAttaclPilot = "GeneralUI/txt_selectAttackPilot";
        private void OnEnable()
        {
            if (m_Animation == null)
            {
                m_Animation = GetComponent<UnitInfoUIAnimation>();
            }
        }

        public override void Init(CombatUIController controller)
        {
            m_BaseInfo.Init(controller);
            // The detail group and both buttons are optional; only the base group is used without
            // a check.
            if (m_DetailInfo)
            {
                m_DetailInfo.Init(controller);
            }

            if (m_BtnBaseAction)
            {
                m_BtnBaseAction.Init(controller);
            }

            if (m_BtnDetailAction)
            {
                m_BtnDetailAction.Init(controller);
            }
        }

        /// <summary>
        /// World interaction mode for character and Auto door information
        /// </summary>
        /// <param name="unitController"> UnitController that has to be showed</param>
        /// <param name="data">interaction data</param>
        public override void Show(Unit.UnitController unitController, InteractionData data)
        {
            // A null unit returns before the panel is activated, leaving it in its current state.
            if (unitController == null)
            {
                return;
            }
            gameObject.SetActive(true);
            if (unitController == null)
            {
                return;
            }
            m_BaseInfo.gameObject.SetActive(true);

            if (unitController.IsAuto)
            {
                Unit.AutoController autoController = unitController as Unit.AutoController;

                // The pilot group and button appear only for an occupied auto that is not an
                // OsoController; otherwise the detail group is hidden.
                if (autoController != null && autoController.IsOccupied && !(autoController is Unit.OsoController))
                {
                    if (m_DetailInfo)
                    {
                        m_DetailInfo.gameObject.SetActive(true);
                        // The detail group is filled with the pilot's controller, not the auto's.
                        m_DetailInfo.Show(autoController.m_Pilot, data);
                    }
                    // Runs even when the detail group is missing, as long as the detail button
                    // exists.
                    ShowDetailButton(autoController.m_Pilot, data);
                }
                else
                {
                    if (m_DetailInfo)
                    {
                        m_DetailInfo.gameObject.SetActive(false);
                    }
                }

                m_BaseInfo.Show(unitController, data);
                ShowBaseButton(unitController, data);
            }
            else
            {
                if (m_DetailInfo)
                {
                    m_DetailInfo.gameObject.SetActive(false);
                }

                m_BaseInfo.Show(unitController, data);
                ShowBaseButton(unitController, data);
            }
            if (m_Animation)
            {
                m_Animation.Animate();
            }
        }
        /// <summary>
        /// To handle ready action
        /// </summary>
        private void ShowBaseButton(Unit.UnitController unitController, InteractionData data)
        {
            if (m_BtnBaseAction == null)
            {
                return;
            }
            // Both buttons offer the same action: the first one in the interaction's list that is
            // not the move type.
            Type actionType = GetInteractionAction(data.m_Actions, data);

            // Enable shows or hides the button by its type and returns whether it is usable; with
            // no action found, Enable is not called and the button keeps its current active state.
            if (actionType != null && m_BtnBaseAction.Enable(actionType, data))
            {
                m_BtnBaseAction.AddAction(actionType, data);
                // An attack shown for an auto gets its own label; any other action uses the term
                // GameRules builds from the action type.
                if (actionType == data.m_AttackType && unitController.IsAuto)
                {
                    m_BtnBaseAction.SetButtonLocalize(m_TxtAttacAuto);
                }
                else
                {
                    string actionName = GameRules.FormatStrActionName(actionType);
                    m_BtnBaseAction.SetButtonLocalize(actionName);
                }
            }
        }

        /// <summary>
        /// this methode get the type action that we want and mesure it with the interaction action people
        /// </summary>
        /// <param name="actions">actions list</param>
        /// <param name="data">interaction data</param>
        /// <returns>the action type that we want</returns>
        private Type GetInteractionAction(List<Type> actions, InteractionData data)
        {
            // Skips every move entry and returns the first other type, e.g. [Move, Attack, Heal]
            // gives Attack; an empty list or one holding only moves gives null.
            for (int i = 0; i < actions.Count; i++)
            {
                if (actions[i] == data.m_MoveType)
                {
                    continue;
                }
                return actions[i];
            }
            return null;
        }

        /// <summary>
        /// to handle pilot action
        /// </summary>
        private void ShowDetailButton(Unit.UnitController unitController, InteractionData data)
        {
            if (m_BtnDetailAction == null)
            {
                return;
            }
            Type actionType = GetInteractionAction(data.m_Actions, data);

            if (actionType != null && m_BtnDetailAction.Enable(actionType, data))
            {
                m_BtnDetailAction.AddAction(actionType, data);
                // An attack on the pilot button always uses the pilot-attack label, since this
                // method is reached only for occupied autos.
                if (actionType == data.m_AttackType)
                {
                    m_BtnDetailAction.SetButtonLocalize(m_TxtAttaclPilot);
                }
                else
                {
                    string actionName = GameRules.FormatStrActionName(actionType);
                    m_BtnDetailAction.SetButtonLocalize(actionName);
                }
            }
        }
    }
}
