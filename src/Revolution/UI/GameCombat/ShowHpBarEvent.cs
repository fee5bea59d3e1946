using Revolution.Game.Unit;

namespace Revolution.UI.GameCombat
{
    /// <summary>
    /// A simple event to notify the view to update HP / Armor 
    /// </summary>
    /// <remarks>
    /// <para>Creation : 07/09/2020</para>
    /// </remarks>
    public class ShowHpBarEvent : TortaRia.Core.Messaging.EventSystem.SimpleEvent
    {
        /// <summary>
        /// notified unit id
        /// </summary>
        public UnitInfo m_UnitInfo;
        /// <summary>
        /// taken damage value
        /// </summary>
        public int m_Damage;
        /// <summary>
        /// flag for hit to pilot
        /// </summary>
        public bool m_HitPilot;
        /// <summary>
        /// type of special damage
        /// </summary>
        public SpecialDamageType m_SpecialDamageType;

        public ShowHpBarEvent(UnitInfo unitInfo, int damage, bool hitPilot)
        {
            m_UnitInfo = unitInfo;
            m_Damage = damage;
            m_HitPilot = hitPilot;
            // The special damage type is read from the unit's controller when the event is built,
            // so unitInfo must have a controller.
            m_SpecialDamageType = unitInfo.m_Controller.DamageType;
        }
    }
}
