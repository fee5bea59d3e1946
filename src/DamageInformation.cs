/*
 * Holds the result of one hit: the damage dealt, a critical chance, and flags for a critical hit,
 * a kill, a pilot kill and a pilot hit.
 */
using UnityEngine;

public struct DamageInformation
{
 

    public int m_Damage;
    public float m_CriticalPercent;
    public bool m_HasCritical;
    public bool m_HasKilled;
    public bool m_HasKilledPilot;
    public bool m_HitPilot;

    public void ClearData()
    {
        m_Damage = 0;
        m_HasCritical = false;
        m_HasKilled = false;
        m_HasKilledPilot = false;
        m_HitPilot = false;
    }

}
