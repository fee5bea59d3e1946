/*
 * Value type that holds a unit's seven float stats. It provides component-wise addition and
 * subtraction, plus multiplication by a scalar, so bonuses can be stacked, removed or scaled.
 */
using System;
using UnityEngine;

namespace Revolution.Game
{
    [Serializable]
    public struct StatusSet
    {
        public float m_Attack;
        public float m_Defense;
        public float m_Luck;

        public float m_Move;

        public float m_Hp;
        public float m_Reach;
        public float m_CP;

        /// <summary>
        /// The parameter order puts reach before hp, unlike the field order. Each operator below
        /// passes its arguments in this constructor order.
        /// </summary>
        public StatusSet(float attack, float defense, float luck, float move,float reach, float hp, float cp)
        {
            m_Attack = attack;
            m_Defense = defense;
            m_Luck = luck;

            m_Move = move;

            m_Reach = reach;
            m_Hp = hp;
            m_CP = cp;
        }

        /// <summary>
        /// Each stat is added to its counterpart. Attack 2 plus attack 3 gives 5, and the other six
        /// stats combine the same way.
        /// </summary>
        public static StatusSet operator +(StatusSet a1, StatusSet a2)
        {
            return new StatusSet(
                a1.m_Attack + a2.m_Attack, 
                a1.m_Defense + a2.m_Defense, 
                a1.m_Luck + a2.m_Luck, 
                a1.m_Move + a2.m_Move,
                a1.m_Reach + a2.m_Reach,
                a1.m_Hp + a2.m_Hp,
                a1.m_CP + a2.m_CP
            );
        }

        /// <summary>
        /// Results are not clamped, so removing a bonus larger than the base leaves negative stats.
        /// </summary>
        public static StatusSet operator -(StatusSet a1, StatusSet a2)
        {
            return new StatusSet(
                a1.m_Attack - a2.m_Attack,
                a1.m_Defense - a2.m_Defense,
                a1.m_Luck - a2.m_Luck,
                a1.m_Move - a2.m_Move,
                a1.m_Reach - a2.m_Reach,
                a1.m_Hp - a2.m_Hp,
                a1.m_CP - a2.m_CP
            );
        }


        /// <summary>
        /// Only the scalar-first form exists. 0.5 * a set with attack 10 and move 4 gives attack 5
        /// and move 2.
        /// </summary>
        public static StatusSet operator *(float a1, StatusSet a2)
        {
            return new StatusSet(
                a1 * a2.m_Attack,
                a1 * a2.m_Defense,
                a1 * a2.m_Luck,
                a1 * a2.m_Move,
                a1 * a2.m_Reach,
                a1 * a2.m_Hp,
                a1 * a2.m_CP
            );
        }

    }
}
