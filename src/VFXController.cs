using UnityEngine;
using Revolution.Game;

/// <summary>
/// Plays the shared visual effects of a battle: shots, slashes, heals, repairs, level and
/// experience gains and autos joined or left. Each effect is one VFXComponent in the scene that is
/// moved to where it plays, so a new play of the same effect takes over the last one. Unit
/// animations that go with an effect are played through the unit's UnitVFX with the trigger names
/// kept here.
/// </summary>
public class VFXController : MonoBehaviour
{
    public static VFXController Instance { get; private set; }

    /// <summary>
    /// Effect art is drawn facing left, like the units' art; mirroring X makes it face right.
    /// </summary>
    private static readonly Vector3 FACE_LEFT = new Vector3(1, 1, 1);
    private static readonly Vector3 FACE_RIGHT = new Vector3(-1, 1, 1);

    #region Unit Triggers

    /// <summary>
    /// Trigger names of the unit's UnitVFX animator. UnitFacade plays the heal, repair and shot
    /// triggers on the unit that receives them.
    /// </summary>
    public string m_HealTrigger = "heal";
    public string m_RepairTrigger = "repair";
    public string m_ShotTrigger = "shot";

    [SerializeField]
    private string m_LevelUpTrigger = "levelUp";
    [SerializeField]
    private string m_JoinInTrigger = "joinIn";
    [SerializeField]
    private string m_JoinOutTrigger = "joinOut";

    #endregion

    #region Effects

    [Header("Support")]
    [SerializeField]
    private VFXComponent m_HealEffect;
    [SerializeField]
    private VFXComponent m_HealCastEffect;
    [SerializeField]
    private VFXComponent m_RepairEffect;
    [SerializeField]
    private VFXComponent m_RepairCastEffect;

    /// <summary>
    /// One effect per GunType, in the enum's order: the muzzle at the shooter and the hit at the
    /// target.
    /// </summary>
    [Header("Guns")]
    [SerializeField]
    private VFXComponent[] m_ShotEffects;
    [SerializeField]
    private VFXComponent[] m_ImpactEffects;

    [Header("Melee")]
    [SerializeField]
    private VFXComponent m_SwordSlashEffect;
    [SerializeField]
    private VFXComponent m_ClawsSlashEffect;
    [SerializeField]
    private VFXComponent m_ClubSlashEffect;

    [Header("Progress")]
    [SerializeField]
    private VFXComponent m_LevelUpEffect;
    [SerializeField]
    private VFXComponent m_ExpUpEffect;
    [SerializeField]
    private VFXComponent m_JoinInEffect;
    [SerializeField]
    private VFXComponent m_JoinOutEffect;

    #endregion

    private void Awake()
    {
        Instance = this;
    }

    #region Support

    /// <summary>
    /// The heal plays on the patient and its cast on the healer.
    /// </summary>
    public void PlayHeal(Vector3 targetPosition, Vector3 originPosition)
    {
        Play(m_HealCastEffect, originPosition);
        Play(m_HealEffect, targetPosition);
    }

    /// <summary>
    /// The repair plays on the auto and its cast on the engineer.
    /// </summary>
    public void PlayRepair(Vector3 targetPosition, Vector3 originPosition)
    {
        Play(m_RepairCastEffect, originPosition);
        Play(m_RepairEffect, targetPosition);
    }

    #endregion

    #region Attacks

    /// <summary>
    /// The shot of the gun type plays at the attacker facing the weapon direction, and its hit at
    /// the target facing the impact direction.
    /// </summary>
    public void PlayGunAttack(Vector3 targetPosition, Vector3 attackerPosition, GunType gunType, DirectionEnum impactDirection, DirectionEnum weaponDirection)
    {
        PlayFacing(GunEffect(m_ShotEffects, gunType), attackerPosition, weaponDirection);
        PlayFacing(GunEffect(m_ImpactEffects, gunType), targetPosition, impactDirection);
    }

    /// <summary>
    /// Slashes play only on the target, facing the way the blow goes.
    /// </summary>
    public void PlaySwordSlashAttack(Vector3 targetPosition, Vector3 attackerPosition, DirectionEnum impactDirection)
    {
        PlayFacing(m_SwordSlashEffect, targetPosition, impactDirection);
    }

    public void PlayClawsSlashAttack(Vector3 targetPosition, Vector3 attackerPosition, DirectionEnum impactDirection)
    {
        PlayFacing(m_ClawsSlashEffect, targetPosition, impactDirection);
    }

    public void PlayClubSlashAttack(Vector3 targetPosition, Vector3 attackerPosition, DirectionEnum impactDirection)
    {
        PlayFacing(m_ClubSlashEffect, targetPosition, impactDirection);
    }

    #endregion

    #region Progress

    public void PlayLevelUp(Vector3 position, UnitVFX unitVFX)
    {
        Play(m_LevelUpEffect, position);
        unitVFX.PlayEffect(m_LevelUpTrigger);
    }

    public void PlayExpUp(Vector3 position)
    {
        Play(m_ExpUpEffect, position);
    }

    /// <summary>
    /// A pilot getting into an auto.
    /// </summary>
    public void PlayJoinIn(Vector3 position, UnitVFX unitVFX)
    {
        Play(m_JoinInEffect, position);
        unitVFX.PlayEffect(m_JoinInTrigger);
    }

    /// <summary>
    /// A pilot leaving an auto.
    /// </summary>
    public void PlayJoinOut(Vector3 position, UnitVFX unitVFX)
    {
        Play(m_JoinOutEffect, position);
        unitVFX.PlayEffect(m_JoinOutTrigger);
    }

    #endregion

    /// <summary>
    /// The gun type's entry, or none when the list is shorter than the enum.
    /// </summary>
    private VFXComponent GunEffect(VFXComponent[] effects, GunType gunType)
    {
        int index = (int)gunType;
        if (effects == null || index >= effects.Length)
        {
            return null;
        }

        return effects[index];
    }

    /// <summary>
    /// An effect slot left empty in the scene plays nothing.
    /// </summary>
    private void Play(VFXComponent effect, Vector3 position)
    {
        if (effect != null)
        {
            effect.PlayEffect(position);
        }
    }

    /// <summary>
    /// Left keeps the art as drawn and right mirrors it. Up and down turn it a quarter turn in its
    /// own plane, starting from this object's rotation, so the scene sets how effects lie on the
    /// map.
    /// </summary>
    private void PlayFacing(VFXComponent effect, Vector3 position, DirectionEnum direction)
    {
        if (effect == null)
        {
            return;
        }

        Vector3 scale = FACE_LEFT;
        float angle = 0f;
        switch (direction)
        {
            case DirectionEnum.RIGHT:
                scale = FACE_RIGHT;
                break;
            case DirectionEnum.UP:
                angle = -90f;
                break;
            case DirectionEnum.DOWN:
                angle = 90f;
                break;
        }

        effect.PlayEffect(position, transform.rotation * Quaternion.Euler(0f, 0f, angle), scale);
    }
}
