/*
 * Base asset for mission goals: a name, description and sprite, plus a GoalType that each subclass
 * constructor writes and GoalRule.MakeRule reads to pick a rule.
 */
using UnityEngine;

namespace Revolution.Game.Data.Mission
{
    public abstract class MissionGoalDescriptor : ScriptableObject
    {
        [HideInInspector]
        public GoalType m_Type;
        public string m_GoalName;
        public string m_GoalDescription;
        public Sprite m_GoalSprite;

        public enum GoalType
        {
            Destroy,
            Defeat,
            Supremacy
        }
    }
}
