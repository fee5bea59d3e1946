/*
 * Turns unit events into animator triggers, MasterAudio sound groups and VFXController effects for
 * one unit. UnitController builds it in Awake, then Setup sets m_Role and Start sets AttackType.
 * Most sound group names are the lowercased role followed by a suffix. Horizontal facing is done
 * by setting the animator transform's x scale to 1 or -1. A walk's looping sound group is
 * remembered, so the next walk or stop can end it.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Revolution.Game.Unit
{
    public class UnitFacade
    {
        Animator m_Animator;
        UnitVFX m_UnitVFX;
        
        UnitController m_UnitController; 
        
        VFXController m_VFXController;
        UnitSFX m_UnitSFX;

        /// <summary>
        /// Facing right is the mirrored scale of -1 on x; facing left is the unscaled sprite.
        /// </summary>
        Vector3 FLIP_RIGHT = new Vector3(-1, 1, 1);
        Vector3 FLIP_LEFT = new Vector3(1, 1, 1);
        
        /// <summary>
        /// Stays GUN_WEAK until UnitController.Start copies the unit data's attack type in.
        /// </summary>
        AttackTypeEnum m_AttackType;

        /// <summary>
        /// Name of the walk sound group now playing, or empty when none is.
        /// </summary>
        string m_LastSoundGoup = string.Empty;

        public string m_Role;

        public UnitFacade(UnitController unitController, Animator animator, UnitSFX sfx, UnitVFX vfx)
        {
            m_Animator = animator;
            m_UnitSFX = sfx;
            m_UnitVFX = vfx;
            m_UnitController = unitController;
            
            m_AttackType = AttackTypeEnum.GUN_WEAK;
            m_VFXController = VFXController.Instance;
        }

        public AttackTypeEnum AttackType
        {
            get {
                return m_AttackType;
            }

            set {
                m_AttackType = value;
            }
        }

        public void GainXp()
        {
            m_VFXController.PlayExpUp(m_UnitController.transform.position);
        }

        public void GainLevel()
        {
            m_VFXController.PlayLevelUp(m_UnitController.transform.position, m_UnitVFX);
        }

        public void Select()
        {
    
        }
        
        public void Confirm()
        {
            
        }

        public void Walk(DirectionEnum direction)
        {
            // Clearing first stops the previous walk sound and resets the leftover walk triggers,
            // so only one walk trigger and one loop sound are active at a time.
            ClearWalkTriggers();
            var prefix = $"{m_Role}_";
            
            switch (direction)
            {
                case DirectionEnum.UP:
                    m_LastSoundGoup = $"{prefix}walkup";
                    m_Animator.SetTrigger("walkUp");
                
                    break;
                case DirectionEnum.DOWN:
                    m_LastSoundGoup = $"{prefix}walkdown";
                    m_Animator.SetTrigger("walkDown");
                    break;
                // Left and right share the walkSide clip and sound; only the scale flip tells them
                // apart.
                case DirectionEnum.LEFT:
                    m_Animator.transform.localScale = FLIP_LEFT;
                    m_LastSoundGoup = $"{prefix}walkside";
                    m_Animator.SetTrigger("walkSide");
                    break;
                case DirectionEnum.RIGHT:
                    m_LastSoundGoup = $"{prefix}walkside";
                    m_Animator.transform.localScale = FLIP_RIGHT;
                    m_Animator.SetTrigger("walkSide");
                    break;
            }
            MasterAudio.PlaySound(m_LastSoundGoup);
        }

        public void ClearWalkTriggers()
        {
            StopWalk();
            m_Animator.ResetTrigger("walkSide");
            m_Animator.ResetTrigger("walkUp");
            m_Animator.ResetTrigger("walkDown");
        }

        public void StopWalk()
        {
            if (m_LastSoundGoup != string.Empty)
            {
                MasterAudio.StopAllOfSound(m_LastSoundGoup);
                m_LastSoundGoup = string.Empty;
            }
        }

        public void Attack(Vector3 targetPosition, Vector3 attackerPosition)
        {
            var weaponDirection = DirectionEnum.RIGHT;
            var impactDirection = DirectionEnum.LEFT;
  
            // An attacker left of its target faces right, with the weapon effect to its left and
            // the impact to its right. Equal x takes the else branch and faces left.
            if (attackerPosition.x < targetPosition.x)
            {
                m_Animator.transform.localScale = FLIP_RIGHT;
                weaponDirection = DirectionEnum.LEFT;
                impactDirection = DirectionEnum.RIGHT;
            }
            else
            {
                m_Animator.transform.localScale = FLIP_LEFT;
            }

            MasterAudio.PlaySound($"{m_Role}_attack");
            m_Animator.SetTrigger("attack");

            // The attack type picks the VFX: the five gun types go to PlayGunAttack with a
            // matching GunType, and SWORD, CLAWS and CLUB have their own slash effects. Any other
            // type plays no attack effect.
            switch (m_AttackType)
            {
                case AttackTypeEnum.GUN_WEAK:
                    m_VFXController.PlayGunAttack(targetPosition, attackerPosition, GunType.WEAK, impactDirection, weaponDirection);
                    break;
                case AttackTypeEnum.GUN_MEDIUM:
                    m_VFXController.PlayGunAttack(targetPosition, attackerPosition, GunType.MEDIUM, impactDirection, weaponDirection);
                    break;
                case AttackTypeEnum.GUN_STRONG:
                    m_VFXController.PlayGunAttack(targetPosition, attackerPosition, GunType.STRONG, impactDirection, weaponDirection);
                    break;
                case AttackTypeEnum.GUN_STRONGEST:
                    m_VFXController.PlayGunAttack(targetPosition, attackerPosition, GunType.STRONGEST, impactDirection, weaponDirection);
                    break;
                case AttackTypeEnum.GUN_TOWER:
                    m_VFXController.PlayGunAttack(targetPosition, attackerPosition, GunType.TOWER, impactDirection, weaponDirection);
                    break;
                case AttackTypeEnum.SWORD:
                    m_VFXController.PlaySwordSlashAttack(targetPosition, attackerPosition, impactDirection);
                    break;
                case AttackTypeEnum.CLAWS:
                    m_VFXController.PlayClawsSlashAttack(targetPosition, attackerPosition, impactDirection);
                    break;
                case AttackTypeEnum.CLUB:
                    m_VFXController.PlayClubSlashAttack(targetPosition, attackerPosition, impactDirection);
                    break;
            }
        }
        
        public void JoinIn()
        {
            m_VFXController.PlayJoinIn(m_UnitController.transform.position, m_UnitVFX);

            // The join sound is skipped while the game manager is deploying.
            if (!GameManager.Instance.m_IsDeploying)
            {
                MasterAudio.PlaySound($"{m_Role}_join");
            }
            
            m_Animator.SetTrigger("idle");
        }

        public void Eject()
        {
            MasterAudio.PlaySound($"{m_Role}_turnoff");
            m_VFXController.PlayJoinOut(m_UnitController.transform.position, m_UnitVFX);
            m_Animator.SetTrigger("off");
        }

        public void Idle()
        {
            m_Animator.SetTrigger("idle");
        }
        
        public void Tired()
        {
            MasterAudio.PlaySound($"{m_Role}_inactive");
            m_Animator.SetTrigger("inactive");
        }

        public void Heal(Vector3 patientPosition, Vector3 healerPosition)
        {
            MasterAudio.PlaySound($"{m_Role}_heal");
            m_Animator.SetTrigger("support");
            m_VFXController.PlayHeal(patientPosition, healerPosition);
        }

        public void ReceiveHeal()
        {
            m_UnitVFX.PlayEffect(m_VFXController.m_HealTrigger);
        }

        public void Repair(Vector3 autoPosition, Vector3 engineerPosition)
        {
            // Unlike the other sounds, this group name is fixed and not prefixed with the role.
            MasterAudio.PlaySound("engineer_repair");
            m_Animator.SetTrigger("support");
            m_VFXController.PlayRepair(autoPosition, engineerPosition);
        }

        public void ReceiveRepair()
        {
            m_UnitVFX.PlayEffect(m_VFXController.m_RepairTrigger);
        }

        public void TakeDamage(bool isAuto, bool isCritical)
        {
            MasterAudio.PlaySound($"{m_Role}_hit", 1, null, 0, null, null, false, false);
            m_UnitVFX.PlayEffect(m_VFXController.m_ShotTrigger);
            m_Animator.SetTrigger("hit");
        }
        
        public void UpdateUnitColor()
        {
        }
        
        public void Die()
        {
            m_Animator.SetTrigger("death");
        }

        public void FlipHorizontal(bool toRight)
        {
            if (toRight)
            {
                m_Animator.transform.localScale = FLIP_RIGHT;
            }
            else
            {
                m_Animator.transform.localScale = FLIP_LEFT;
            }
        }
    }
}
