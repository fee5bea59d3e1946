/*
 * Holds a unit's current and maximum hit points; the constructor sets both to the same value.
 */
using System;
using UnityEngine;

namespace Revolution.Game
{
    [Serializable]
    public struct AttributeSet
    {
        public int m_HpCurrent;
        public int m_HpMax;

        public AttributeSet(int healthPoints)
        {
            m_HpCurrent = healthPoints;
            m_HpMax = healthPoints;
        }

        /// <summary>
        /// The sum adds only current HP, and the constructor copies that into max. So {5/10} +
        /// {3/8} gives {8/8}.
        /// </summary>
        public static AttributeSet operator + (AttributeSet a1, AttributeSet a2)
        {
            return new AttributeSet(
                a1.m_HpCurrent + a2.m_HpCurrent
            );
        }

        
    }
}
