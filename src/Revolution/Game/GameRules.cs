/*
 * Static combat and progression math: attack damage with criticals and pilot hits, heal and repair
 * amounts, XP awards, the XP needed to level up, and a preview range for an interaction.
 * CalculateDamage runs CalculateDamageBaseResult, floors the result at 1, applies the critical and
 * pilot rolls, then lets SetMinAndResult cap it to the target's HP and decide the kill.
 * CalCulateMinMaxValues reuses the same base formula without any roll, and every roll comes from
 * UnityEngine.Random.
 */
using System;
using Revolution.Game.Unit;
using UnityEngine;

namespace Revolution.Game
{
    /// <summary>
    /// Integer range that ToString shows as "min - max"; both ends are zero when left at their
    /// defaults.
    /// </summary>
    public struct MinmaxValue
    {
        public int m_Min;
        public int m_Max;

        public override string ToString()
        {
            return string.Format("{0} - {1}", m_Min, m_Max);
        }
    }

    public static class GameRules
    {
        static string m_LocalizeStr = "Combat/action_{0}_label";

        private const int XP_LEVEL_MULTIPLIER = 5;
        private const int XP_KILL_MULTIPLIER = 5;
        private const int XP_LEVEL_UP_BASE = 300;
        private const float XP_LEVEL_UP_MULTIPLIER = 0.5f;
        private const int XP_REPAIR_LEVEL_BONUS_1 = 5;
        private const int XP_REPAIR_LEVEL_BONUS_2 = 10;
        private const int XP_REPAIR_LEVEL_BONUS_3 = 15;
        private const int XP_HEAL_LEVEL_BONUS_1 = 7;
        private const int XP_HEAL_LEVEL_BONUS_2 = 12;
        private const int XP_HEAL_LEVEL_BONUS_3 = 17;

        public const int MIN_PHASE = 1;
        public const int MAX_PHASE = 2;
        public const int MAX_MISSIONS_PHASE = 15;

        public const int MIN_LEVEL = 1;
        public const int MAX_LEVEL = 3;

        public const float PILOT_AND_AUTO_XP_DIVISION = 0.75f;
        public const float CHANCE_OF_CRITICAL = 0.01f; // 1%
        public const float CRITICAL_MODIFIER = 1.5f;

        public const int INITIAL_CP = 150;

        public static readonly Vector2 DEFAULT_SCREEN = new Vector2(800, 480);
        public static readonly float ASPECT_RATIO = DEFAULT_SCREEN.x / DEFAULT_SCREEN.y;
        public static readonly float ASPECT_RATIO_INVERSE = DEFAULT_SCREEN.y / DEFAULT_SCREEN.x;
        /// <summary>
        /// Bounds, as fractions of max HP, of a random heal or repair roll; the lower bound is also
        /// the threshold for the heal XP bonus.
        /// </summary>
        public const float SUPPORT_MIN_RANGE = 0.5f;
        public const float SUPPORT_MAX_RANGE = 0.7f;

        /// <summary>
        /// Lowercases the type name and strips every "action" from it, so a type named HealAction
        /// yields "Combat/action_heal_label".
        /// </summary>
        public static string FormatStrActionName(Type actionType)
        {
            return string.Format(m_LocalizeStr, actionType.Name.ToLower().Replace("action", string.Empty));
        }

        /// <summary>
        /// Scales the damage dealt by the receiver's CP plus 5 per receiver level, divided by its
        /// max HP, and rounds to the nearest int. A kill adds 5 per receiver level, so killing a
        /// level 3 unit adds 15.
        /// </summary>
        public static int EvaluateCombatXP(UnitInfo receiver, DamageInformation damageInfoPerformer)
        {
            float averageReceiverHP = (receiver.CurrentStatus.m_CP + XP_LEVEL_MULTIPLIER * receiver.m_CurrentLevel) / receiver.m_CurrentAttributeSet.m_HpMax;
            int xpGained = Mathf.RoundToInt(averageReceiverHP * damageInfoPerformer.m_Damage);

            if(damageInfoPerformer.m_HasKilled)
            {
                xpGained += receiver.m_CurrentLevel * XP_KILL_MULTIPLIER;
            }

            return xpGained;
        }

        /// <summary>
        /// Picks a fraction between 0.5 and 0.7 of max HP, rounds it up and caps it at the missing
        /// HP. With max 40 and a roll of 0.6 this gives 24, but at 30 current HP only 10 is
        /// returned, and a unit at full health gets 0.
        /// </summary>
        public static int CalculateHeal(UnitInfo unitInfo)
        {
            var attributes = unitInfo.m_CurrentAttributeSet;

            float randomSupport = UnityEngine.Random.Range(SUPPORT_MIN_RANGE, SUPPORT_MAX_RANGE);
            int healAmount = (int)Mathf.Ceil(randomSupport * attributes.m_HpMax);

            return Mathf.Min(healAmount, attributes.m_HpMax - attributes.m_HpCurrent);
        }

        /// <summary>
        /// Uses the same formula and cap as CalculateHeal, with its own roll.
        /// </summary>
        public static int CalculateRepair(UnitInfo unitInfo)
        {
            var attributes = unitInfo.m_CurrentAttributeSet;

            float randomSupport = UnityEngine.Random.Range(SUPPORT_MIN_RANGE, SUPPORT_MAX_RANGE);
            int healAmount = (int)Mathf.Ceil(randomSupport * attributes.m_HpMax);

            return Mathf.Min(healAmount, attributes.m_HpMax - attributes.m_HpCurrent);
        }

        /// <summary>
        /// Level squared times 150 plus 200, truncated: level 1 needs 350, level 2 needs 800 and
        /// level 3 needs 1550.
        /// </summary>
        public static int XpToLevelUp(UnitInfo unitInfo)
        {
            return (int)(unitInfo.m_CurrentLevel * unitInfo.m_CurrentLevel * 150f + 200f);
        }

        /// <summary>
        /// Base XP is the receiver's CP over its max HP, times the amount healed, without the
        /// per-level term that combat XP uses. A heal of at least half the max HP adds 7, 12 or 17
        /// for level 1, level 2 or any other level.
        /// </summary>
        public static int EvaluateHealXP(int supportAmount, UnitInfo receiver)
        {
            float averageReceiverHP = receiver.CurrentStatus.m_CP / receiver.m_CurrentAttributeSet.m_HpMax;
            int xpGained = Mathf.RoundToInt(averageReceiverHP * supportAmount);

            float percent = (float)supportAmount / (float)receiver.m_CurrentAttributeSet.m_HpMax;
            if (percent >= SUPPORT_MIN_RANGE)
            {
                if (receiver.m_CurrentLevel == 1)
                {
                    xpGained += XP_HEAL_LEVEL_BONUS_1;
                }
                else if (receiver.m_CurrentLevel == 2)
                {
                    xpGained += XP_HEAL_LEVEL_BONUS_2;
                }
                else
                {
                    xpGained += XP_HEAL_LEVEL_BONUS_3;
                }
            }

            return xpGained;
        }

        /// <summary>
        /// Uses the same base as heal XP, but the bonus needs a repair of at least 85% of max HP
        /// and adds 5, 10 or 15; any level other than 1 or 2 gets the top bonus.
        /// </summary>
        public static int EvaluateRepairXP(int supportAmount, UnitInfo receiver)
        {
            float averageReceiverHP = receiver.CurrentStatus.m_CP / receiver.m_CurrentAttributeSet.m_HpMax;
            int xpGained = Mathf.RoundToInt(averageReceiverHP * supportAmount);

            float percent = (float)supportAmount / (float)receiver.m_CurrentAttributeSet.m_HpMax;
            if (percent >= 0.85f)
            {
                if (receiver.m_CurrentLevel == 1)
                {
                    xpGained += XP_REPAIR_LEVEL_BONUS_1;
                }
                else if (receiver.m_CurrentLevel == 2)
                {
                    xpGained += XP_REPAIR_LEVEL_BONUS_2;
                }
                else
                {
                    xpGained += XP_REPAIR_LEVEL_BONUS_3;
                }
            }

            return xpGained;
        }

        /// <summary>
        /// Builds damageInformation from scratch. The receiver's defense sets the base damage even
        /// when the pilot is the target; only the HP cap switches to receiverPilot.
        /// </summary>
        public static void CalculateDamage(out DamageInformation damageInformation, AttackData performer, AttackData receiver,  AttackData receiverPilot, SpecialDamageType receiverDamageType, bool hitPilot, bool IsCounterAttack, bool useCritical)
        {
            damageInformation = new DamageInformation();
            damageInformation.m_HitPilot = hitPilot;
            damageInformation.m_Damage = CalculateDamageBaseResult(performer, receiver);

            // Floors the damage at 1, so an attack weaker than the defense still deals a point
            // before the rolls.
            damageInformation.m_Damage = Mathf.Max(damageInformation.m_Damage, 1);

            // The critical chance is luck times 0.01, clamped to 0..1, so luck 20 gives 0.2.
            float percentOfMiss = Mathf.Clamp01(performer.m_Luck * CHANCE_OF_CRITICAL);
            damageInformation.m_CriticalPercent = percentOfMiss;
            float result = UnityEngine.Random.Range(0f, 1f);
            // Counterattacks never crit. The flag comes from the roll alone, so it can stay true
            // when useCritical is false and the damage is left unscaled.
            damageInformation.m_HasCritical = result <= percentOfMiss && !IsCounterAttack;

            if (damageInformation.m_HasCritical && useCritical)
            {
                // Multiplies by 1.5 and rounds up, so 7 becomes 11.
                damageInformation.m_Damage = Mathf.CeilToInt(damageInformation.m_Damage * CRITICAL_MODIFIER);
            }

            if (hitPilot)
            {
                // Chance to miss 'ON THE PILOT'
                result = UnityEngine.Random.Range(0f, 1f);
                // A pilot hit lands only when this second roll falls within the same chance used
                // for criticals. At a 0.2 chance it misses 80% of the time, which zeroes the
                // damage and clears the critical.
                if (result > percentOfMiss)
                {
                    damageInformation.m_Damage = 0;
                    damageInformation.m_HasCritical = false;
                }

                SetMinAndResult(receiverPilot.m_HP, ref damageInformation);
            }
            else
            {
                SetMinAndResult(receiver.m_HP, ref damageInformation);
            }
        }

        /// <summary>
        /// Clamps damage into 0..hp and marks a kill when less than 1 HP would remain, so hp 5 with
        /// damage 8 becomes 5 and a kill. A target already at 0 HP counts as killed even on a
        /// zero-damage miss.
        /// </summary>
        private static void SetMinAndResult(int hp, ref DamageInformation dmgInfo)
        {
            int min = Mathf.Min(hp, dmgInfo.m_Damage);
            dmgInfo.m_Damage = Mathf.Max(0, min);
            dmgInfo.m_HasKilled = (hp - dmgInfo.m_Damage) < 1;
        }

        /// <summary>
        /// Adjusts the performer's attack by its HP percent, then subtracts the receiver's defense.
        /// The result can be zero or negative, and callers floor it at 1.
        /// </summary>
        private static int CalculateDamageBaseResult(AttackData atkDataPerformer, AttackData atkDataReceiver)
        {
            // Below 25% HP the attack loses a quarter, truncated toward zero, so 10 becomes 8.
            if (atkDataPerformer.m_HpPercent < 0.25f)
            {
                atkDataPerformer.m_Attack += (int)(atkDataPerformer.m_Attack * -0.25f);
            }
            else if (atkDataPerformer.m_HpPercent <= 0.99f)
            {
                atkDataPerformer.m_Attack += (int)(atkDataPerformer.m_Attack * 0.0f);
            }
            else if (atkDataPerformer.m_HpPercent > 0.99f)
            {
                // Above 99% HP the attack gains a quarter, truncated, so 10 becomes 12.
                atkDataPerformer.m_Attack += (int)(atkDataPerformer.m_Attack * 0.25f);
            }

            return (atkDataPerformer.m_Attack - atkDataReceiver.m_Defense);
        }

        /// <summary>
        /// Builds the preview without any roll and returns 0 - 0 when there is no receiver or no
        /// unit on its tile. Attack is checked before heal, and heal before repair, so only the
        /// first match fills the range.
        /// </summary>
        internal static MinmaxValue CalCulateMinMaxValues(ref InteractionData interactionData)
        {
            var minmaxValue = new MinmaxValue();

            if (null == interactionData.m_Receiver || null == interactionData.m_Receiver.m_UnitInTile)
            {
                return minmaxValue;
            }

            var performerCopy = new AttackData(interactionData.m_Performer.m_UnitInfo);
            var receiverCopy = new AttackData(interactionData.m_Receiver.m_UnitInTile.m_UnitInfo);

            if (interactionData.HasAttack())
            {
                var damageCalculated = CalculateDamageBaseResult(performerCopy, receiverCopy);
                minmaxValue.m_Min = damageCalculated;
                minmaxValue.m_Max = damageCalculated; // Don't have real 'max' damage value because of critical, `pilots`...

                // Applies the same floor at 1 and HP cap as CalculateDamage but leaves out
                // criticals and pilot hits.
                minmaxValue.m_Min = Mathf.Max(minmaxValue.m_Min, 1);
                minmaxValue.m_Max = Mathf.Max(minmaxValue.m_Max, 1);

                minmaxValue.m_Min = Mathf.Min(receiverCopy.m_HP, minmaxValue.m_Min);
                minmaxValue.m_Max = Mathf.Min(receiverCopy.m_HP, minmaxValue.m_Max);
            }
            else if (interactionData.HasHeal())
            {
                var attributes = interactionData.m_Receiver.m_UnitInTile.m_UnitInfo.m_CurrentAttributeSet;

                // These are the rounded-up ends of the 0.5 to 0.7 roll, each capped at the missing
                // HP. Max 40 with 25 current gives 20 and 28, and both are capped to 15.
                minmaxValue.m_Min = (int)Mathf.Ceil(attributes.m_HpMax * SUPPORT_MIN_RANGE);
                minmaxValue.m_Max = (int)Mathf.Ceil(attributes.m_HpMax * SUPPORT_MAX_RANGE);

                int difference = attributes.m_HpMax - attributes.m_HpCurrent;

                minmaxValue.m_Min = Mathf.Min(minmaxValue.m_Min, difference);
                minmaxValue.m_Max = Mathf.Min(minmaxValue.m_Max, difference);
            }
            else if (interactionData.HasRepair())
            {
                var attributes = interactionData.m_Receiver.m_UnitInTile.m_UnitInfo.m_CurrentAttributeSet;

                minmaxValue.m_Min = (int)Mathf.Ceil(attributes.m_HpMax * SUPPORT_MIN_RANGE);
                minmaxValue.m_Max = (int)Mathf.Ceil(attributes.m_HpMax * SUPPORT_MAX_RANGE);

                int difference = attributes.m_HpMax - attributes.m_HpCurrent;

                minmaxValue.m_Min = Mathf.Min(minmaxValue.m_Min, difference);
                minmaxValue.m_Max = Mathf.Min(minmaxValue.m_Max, difference);
            }

            return minmaxValue;
        }
    }
}
