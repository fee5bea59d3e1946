/*
 * Snapshots a unit's attack, defense, luck and hit points as plain integers, so damage can be
 * worked out on copies without touching the live unit. A null info gives an empty record with
 * every value at zero.
 */
using Revolution.Game.Unit;
using UnityEngine;

public class AttackData
{
    public bool m_IsEmpty { get; private set; }

    public int m_Attack = 0;
    public int m_Defense = 0;
    public int m_Luck = 0;

    public int m_HP = 0;
    public int m_HpMax = 0;
    public float m_HpPercent = 0f;

    public AttackData(UnitInfo info)
    {
        if (info == null)
        {
            m_IsEmpty = true;
            return;
        }

        m_Attack = (int)info.CurrentStatus.m_Attack;
        m_Defense = (int)info.CurrentStatus.m_Defense;
        m_Luck = (int)info.CurrentStatus.m_Luck;

        m_HP = info.m_CurrentAttributeSet.m_HpCurrent;
        m_HpMax = info.m_CurrentAttributeSet.m_HpMax;
        CalcHpPercent();
        m_IsEmpty = false;
    }

    /// <summary>
    /// Call this again after changing m_HP by hand; 30 of 100 HP gives 0.3. With m_HpMax at zero
    /// the float division gives NaN or infinity instead of throwing.
    /// </summary>
    public void CalcHpPercent()
    {
        m_HpPercent = (float)m_HP / m_HpMax;
    }
}
