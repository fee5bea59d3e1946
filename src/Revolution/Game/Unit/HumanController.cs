/*
 * Controller for human units, the kind AutoController accepts as a pilot. It exposes a callback
 * that AutoController.JoinIn raises when the pilot enters an auto, and it reports itself as
 * neither auto nor tower. Healing goes straight to the base behavior.
 */
namespace Revolution.Game.Unit
{
    using System;
    using TortaRia.Core.GenericStateMachine;
    using I2.Loc;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// HumanController and its subclasses will be managed underneath UnitManager
    /// </summary>
    /// <seealso cref="Revolution.Game.Unit.UnitController" />
    public class HumanController : UnitController
    {
        /// <summary>
        /// Called when the pilot joins an auto.
        /// UnitController: pilot, AutoController: instance
        /// </summary>
        public Action<UnitController, AutoController> OnPilotJoinAuto;

#region Properties

        internal override bool IsAuto
        {
            get { return false; }
        }

#endregion
        internal override void Heal(int amount)
        {
            base.Heal(amount);
        }

        internal override void SetLocalizedName(Localize localize, TextMeshProUGUI textMesh, bool showRoleInstead = false)
        {
            if (localize)
            {
                // With a Localize component, showRoleInstead chooses between the localized role
                // term and the plain unit name.
                if (showRoleInstead)
                {
                    localize.SetTerm("UnitInfo/unit_type_" + this.m_UnitInfo.m_RoleName);
                }
                else
                {
                    localize.SetTerm("<none>");
                    textMesh.text = this.m_UnitInfo.m_Name;
                }
            }
            else
            {
                // Without a Localize component the plain name is always shown, whatever
                // showRoleInstead says.
                textMesh.text = this.m_UnitInfo.m_Name;
            }
        }

#region Properties

        internal override bool IsTower
        {
            get { return false; }
        }

#endregion
    }
}
