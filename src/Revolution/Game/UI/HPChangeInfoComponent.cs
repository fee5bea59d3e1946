/*
 * Previews how an interaction changes HP for the unit a panel shows, writing HP before and after
 * in colored text plus, for attacks, a critical or hit-chance label. Show picks one of three
 * cases: the shown unit is the receiver, it is the pilot inside a receiving auto, or it is
 * neither, and then only a counterattack can change its HP. Damage comes from
 * GameRules.CalculateDamage on AttackData snapshots kept in fields, so CalculateCounterAttack
 * depends on CalculateAttack having filled them just before.
 */
using System.Text;
using I2.Loc;
using Revolution.Game.Unit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.Game.UI
{
    public class HPChangeInfoComponent : UnitInfoComponent
    {
        /// <summary>
        /// hp left after an action
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI m_LifeAfter;
        /// <summary>
        /// hp before an action
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI m_LifeBefore;

        /// <summary>
        /// pourcentage critical 
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI m_CriticalPercent;
        /// <summary>
        /// Color for the differents hp
        /// </summary>
        [SerializeField]
        private Color m_UpColor;
        [SerializeField]
        private Color m_DownColor;
        [SerializeField]
        private Color m_NeutralColor;

        /// <summary>
        /// Snapshots rebuilt by each CalculateAttack; CalculateCounterAttack reads and changes
        /// them, so they hold valid values only right after an attack calculation.
        /// </summary>
        private AttackData m_PerformerData;
        private AttackData m_ReceiverData;

        private AttackData m_PerformerPilotData;
        private AttackData m_ReceiverPilotData;

        private readonly string m_Criticalkey = "GeneralUI/txt_critical";
        private readonly string m_ChanceHitKey = "GeneralUI/txt_hit";
        StringBuilder m_StrCritical = new StringBuilder();

        public void SetHPValues(int currentHP, int newHP)
        {
            // A negative result shows as 0, e.g. 10 HP taking 25 damage displays 10 then 0.
            if (newHP <= 0)
            {
                newHP = 0;
            }

            /* Color light*/
            m_LifeBefore.color = m_NeutralColor;

            // The after text is colored by direction against the before value, e.g. 50 to 30 uses
            // m_DownColor and 50 to 62 uses m_UpColor; the before text is always neutral.
            if (newHP > currentHP)
            {
                m_LifeAfter.color = m_UpColor;
            }
            else if (newHP < currentHP)
            {
                m_LifeAfter.color = m_DownColor;
            }
            else
            {
                m_LifeAfter.color = m_NeutralColor;
            }
            m_LifeBefore.SetText(currentHP.ToString());
            m_LifeAfter.SetText(newHP.ToString());
        }

        /// <summary>
        /// method used to calculate the attack information with int the attack damage from the attacker
        /// </summary>
        /// <param name="unit"></param>unit controller active
        /// <param name="data"></param data attackData
        /// <returns></returns> damageInformation
        private DamageInformation CalculateAttack(UnitController unit, InteractionData data)
        {
            // The receiver is read from the unit on the receiver tile, and pilot snapshots come
            // from each side's pilot info; only the receiver's pilot snapshot goes into the attack
            // calculation.
            m_PerformerData = new AttackData(data.m_Performer.m_UnitInfo);
            m_ReceiverData = new AttackData(data.m_Receiver.m_UnitInTile.m_UnitInfo);
            m_PerformerPilotData = new AttackData(data.m_Performer.m_UnitInfo.m_PilotInfo);
            m_ReceiverPilotData = new AttackData(data.m_Receiver.m_UnitInTile.m_UnitInfo.m_PilotInfo);

            // The performer's damage type and the interaction's hit-pilot flag feed the
            // calculation, with both trailing flags false.
            GameRules.CalculateDamage(out DamageInformation attackInformation, m_PerformerData, m_ReceiverData, m_ReceiverPilotData,
                 data.m_Performer.DamageType, data.m_IsHitPilot, false, false);

            return attackInformation;
        }

        private DamageInformation CalculateCounterAttack(DamageInformation attackInformation, UnitController unit, InteractionData data)
        {
            // The receiver snapshot first loses the attack's damage and has its HP percent
            // recomputed, so the counter is worked out from the receiver's state after the hit;
            // this needs m_ReceiverData from the CalculateAttack call just before.
            m_ReceiverData.m_HP -= attackInformation.m_Damage;
            m_ReceiverData.CalcHpPercent();
            // Roles swap: the receiver strikes the performer, the performer's pilot snapshot is
            // passed, and the first trailing flag is now true.
            GameRules.CalculateDamage(out DamageInformation counterAttackInformation, m_ReceiverData, m_PerformerData, m_PerformerPilotData,
                        data.m_Receiver.m_UnitInTile.DamageType, data.m_IsHitPilot, true, false);

            return counterAttackInformation;
        }

        /// <summary>
        /// Modify hp 
        /// </summary>
        public override void Show(UnitController unit, InteractionData data)
        {
            if (data.m_Receiver.m_UnitInTile == unit)
            {
                int hp = unit.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent;
                // Kept as a float because the heal amount is a float; it is rounded only when
                // displayed.
                float newhp = hp;
                if (data.HasAttack())
                {
                    DamageInformation attackInformation = CalculateAttack(unit, data);
                    newhp = Mathf.Max(0, hp - attackInformation.m_Damage);
                    ShowReceiverCritical(attackInformation, false);
                }
                else
                {
                    if ((data.HasHeal() || data.HasRepair()))
                    {
                        float health = GameRules.CalculateHeal(data.m_Receiver.m_UnitInTile.m_UnitInfo);
                        // Healing is capped at max HP, e.g. 40 HP with max 60 and a heal of 12.6
                        // gives 52.6, shown as 53; a heal of 30 shows 60.
                        newhp = Mathf.Min(unit.m_UnitInfo.m_CurrentAttributeSet.m_HpMax, hp + health);
                        // The critical label is optional; every access to it is guarded by Unity's
                        // null check.
                        if (m_CriticalPercent)
                        {
                            m_CriticalPercent.gameObject.SetActive(false);
                        }

                    }
                    else
                    {
                        if (m_CriticalPercent)
                        {
                            m_CriticalPercent.gameObject.SetActive(false);
                        }
                    }
                }

                SetHPValues(hp, Mathf.RoundToInt(newhp));
            }
            else
            {
                // Case two: the panel shows the pilot of the receiving auto, found by matching the
                // auto's pilot info to this unit's info.
                if (data.m_Receiver.m_UnitInTile.IsAuto &&
                    data.m_Receiver.m_UnitInTile.m_UnitInfo.m_PilotInfo == unit.m_UnitInfo)
                {
                    AutoController autoController = data.m_Receiver.m_UnitInTile as AutoController;

                    int pilotHp = unit.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent;
                    if (data.HasAttack())
                    {
                        DamageInformation attackInformation = CalculateAttack(unit, data);

                        int newhp = Mathf.Max(0, pilotHp - attackInformation.m_Damage);
                        // Passing true switches the label to the hit-chance text instead of the
                        // critical text.
                        ShowReceiverCritical(attackInformation, true);
                        SetHPValues(pilotHp, newhp);
                    }
                    else
                    {
                        // Heals and repairs are not previewed on the pilot; its HP shows
                        // unchanged.
                        SetHPValues(pilotHp, pilotHp);

                        if (m_CriticalPercent)
                        {
                            m_CriticalPercent.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    // Case three: the panel shows another unit, whose HP changes here only through
                    // the receiver's counterattack.
                    if (data.HasAttack())
                    {
                        DamageInformation attackInformation = CalculateAttack(unit, data);
                        // A counter is previewed only if the receiver may counter and the attack
                        // kills neither the receiver nor its pilot; otherwise the HP shows
                        // unchanged and the critical label is hidden.
                        if (CanCounterAttack(data) && !attackInformation.m_HasKilled && !attackInformation.m_HasKilledPilot)
                        {
                            attackInformation = CalculateCounterAttack(attackInformation, unit, data);
                            int hp = unit.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent;
                            int newhp = Mathf.Max(0, hp - attackInformation.m_Damage);

                            SetHPValues(hp, newhp);
                        }
                        else
                        {
                            ShowDefaultHP(unit);
                        }
                    }
                    else
                    {
                        ShowDefaultHP(unit);
                    }
                }
            }
        }

        private void ShowDefaultHP(UnitController unit)
        {
            int pilotHp = unit.m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent;
            SetHPValues(pilotHp, pilotHp);

            if (m_CriticalPercent)
            {
                m_CriticalPercent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// obligatory after a show
        /// </summary>
        /// <param name="interactionData"></param>
        /// <returns></returns> unit can attack
        public bool CanCounterAttack(InteractionData interactionData)
        {
            UnitController unit = interactionData.m_Receiver.m_UnitInTile;
            if (unit is TowerController)
            {
                return false;
            }

            // Towers never counter. Without a path (null or empty) a counter is allowed; otherwise
            // the receiver judges it from the last tile of the current path.
            var listPath = interactionData.m_CurrentPath;
            if (listPath == null || listPath.Count <= 0)
            {
                return true;
            }
            var lastTile = listPath[listPath.Count - 1];
            return interactionData.m_Receiver.m_UnitInTile.CanCounterAttack(lastTile);
        }

        /// <summary>
        /// Shows the label and fills it with a percent and a translated term: the hit-chance term
        /// for a pilot target, the critical term otherwise.
        /// </summary>
        private void ShowReceiverCritical(DamageInformation di, bool isPilot)
        {
            if (m_CriticalPercent)
            {
                m_CriticalPercent.gameObject.SetActive(true);
            }

            float critical = di.m_CriticalPercent;
            string criticText = null;
            if (isPilot)
            {
                criticText = LocalizationManager.GetTermTranslation(m_ChanceHitKey);
            }
            else
            {
                criticText = LocalizationManager.GetTermTranslation(m_Criticalkey);
            }
            // Length and Capacity are reset so the builder starts empty and text from the last
            // call does not stay in front.
            m_StrCritical.Length = 0;
            m_StrCritical.Capacity = 0;
            if (m_CriticalPercent)
            {
                // The value is a fraction scaled to a whole percent, e.g. 0.257 becomes 26, giving
                // "26% " followed by the translated term.
                m_CriticalPercent.SetText(m_StrCritical.AppendFormat("{0}% {1}", Mathf.RoundToInt(critical * 100), criticText));
            }
        }
    }
}
