/*
 * Scene harness whose public methods play each VFXController effect between the two assigned
 * UnitVFX objects. Some methods also fire the matching Animator trigger on a unit. Shot methods
 * take a direction where 1 means RIGHT and anything else means LEFT. Melee methods map 1, 2 and 3
 * to RIGHT, UP and DOWN, and anything else to LEFT.
 */
using UnityEngine;
using Revolution.Game;

public class VFXControllerTester : MonoBehaviour
{
    /// <summary>
    /// Both units must be assigned before any test runs; every method reads their transforms.
    /// </summary>
    public UnitVFX originUnit;
    public UnitVFX targetUnit;
    
    /// <summary>
    /// Heal and repair pass the target position first and the origin second, then play the effect's
    /// trigger on the target.
    /// </summary>
    public void TestHeal()
    {
        VFXController.Instance.PlayHeal(targetUnit.transform.position, originUnit.transform.position);
        targetUnit.PlayEffect(VFXController.Instance.m_HealTrigger);
    }
    
    public void TestRepair()
    {
        VFXController.Instance.PlayRepair(targetUnit.transform.position, originUnit.transform.position);
        targetUnit.PlayEffect(VFXController.Instance.m_RepairTrigger);
    }
    
    /// <summary>
    /// With direction 1, the shot goes from origin to target facing RIGHT and the origin plays the
    /// shot trigger. Any other value, such as 0, reverses it: from target to origin, facing LEFT,
    /// with the target as shooter.
    /// </summary>
    public void TestShot(int direction)
    {
        DirectionEnum dir = DirectionEnum.LEFT;
        GunType g = GunType.WEAK;
      
        if (direction == 1)
        {
            dir = DirectionEnum.RIGHT;
            // The same direction is passed for both direction arguments.
            VFXController.Instance.PlayGunAttack(originUnit.transform.position, targetUnit.transform.position, g, dir, dir);
            originUnit.PlayEffect(VFXController.Instance.m_ShotTrigger);
           
        }
        
        else
        {
            VFXController.Instance.PlayGunAttack(targetUnit.transform.position, originUnit.transform.position, g, dir, dir);
            targetUnit.PlayEffect(VFXController.Instance.m_ShotTrigger);
        }
    }
    
    /// <summary>
    /// Same flow as TestShot, using GunType.MEDIUM.
    /// </summary>
    public void TestMediumShot(int direction)
    {
        DirectionEnum dir = DirectionEnum.LEFT;
        GunType g = GunType.MEDIUM;
      
        if (direction == 1)
        {
            dir = DirectionEnum.RIGHT;
            VFXController.Instance.PlayGunAttack(originUnit.transform.position, targetUnit.transform.position, g, dir, dir);
            originUnit.PlayEffect(VFXController.Instance.m_ShotTrigger);
           
        }
        
        else
        {
            VFXController.Instance.PlayGunAttack(targetUnit.transform.position, originUnit.transform.position, g, dir, dir);
            targetUnit.PlayEffect(VFXController.Instance.m_ShotTrigger);
        }
    }
    
    /// <summary>
    /// Same flow as TestShot, using GunType.STRONG.
    /// </summary>
    public void TestStrongShot(int direction)
    {
        DirectionEnum dir = DirectionEnum.LEFT;
        GunType g = GunType.STRONG;
       
        if (direction == 1)
        {
            dir = DirectionEnum.RIGHT;
            VFXController.Instance.PlayGunAttack(originUnit.transform.position, targetUnit.transform.position, g, dir, dir);
            originUnit.PlayEffect(VFXController.Instance.m_ShotTrigger);
           
        }
        
        else
        {
            VFXController.Instance.PlayGunAttack(targetUnit.transform.position, originUnit.transform.position, g, dir, dir);
            targetUnit.PlayEffect(VFXController.Instance.m_ShotTrigger);
        }
    }
    
    /// <summary>
    /// Same positions as the other shots, with GunType.STRONGEST, but no unit plays an Animator
    /// trigger.
    /// </summary>
    public void TestStrongestShot(int direction)
    {
        DirectionEnum dir = DirectionEnum.LEFT;
        GunType g = GunType.STRONGEST;
      
        if (direction == 1)
        {
            dir = DirectionEnum.RIGHT;
            VFXController.Instance.PlayGunAttack(originUnit.transform.position, targetUnit.transform.position, g, dir, dir);
        }
        
        else
        {
            VFXController.Instance.PlayGunAttack(targetUnit.transform.position, originUnit.transform.position, g, dir, dir);
        }
    }
    
    /// <summary>
    /// Direction 2 gives UP and 3 gives DOWN; the effect is played with the target position first
    /// and the origin second.
    /// </summary>
    public void TestSwordAttack(int direction)
    {
        DirectionEnum dir = DirectionEnum.LEFT;
        
        if (direction == 1)
        {
            dir = DirectionEnum.RIGHT;
        }
        
        else if (direction == 2)
        {
            dir = DirectionEnum.UP;
        }

        else if (direction == 3)
        {
            dir = DirectionEnum.DOWN;
        }
        
        VFXController.Instance.PlaySwordSlashAttack(targetUnit.transform.position, originUnit.transform.position, dir);
    }
    
    /// <summary>
    /// Same direction mapping and argument order as TestSwordAttack, for the claw effect.
    /// </summary>
    public void TestClawAttack(int direction)
    {
        DirectionEnum dir = DirectionEnum.LEFT;
        
        if (direction == 1)
        {
            dir = DirectionEnum.RIGHT;
        }
        
        else if (direction == 2)
        {
            dir = DirectionEnum.UP;
        }

        else if (direction == 3)
        {
            dir = DirectionEnum.DOWN;
        }
        
        VFXController.Instance.PlayClawsSlashAttack(targetUnit.transform.position, originUnit.transform.position, dir);
    }
    
    /// <summary>
    /// Same direction mapping and argument order as TestSwordAttack, for the club effect.
    /// </summary>
    public void TestClubAttack(int direction)
    {
        DirectionEnum dir = DirectionEnum.LEFT;
        
        if (direction == 1)
        {
            dir = DirectionEnum.RIGHT;
        }
        
        else if (direction == 2)
        {
            dir = DirectionEnum.UP;
        }

        else if (direction == 3)
        {
            dir = DirectionEnum.DOWN;
        }
        
        VFXController.Instance.PlayClubSlashAttack(targetUnit.transform.position, originUnit.transform.position, dir);
    }
    
    /// <summary>
    /// Plays the level-up effect at the target, passing the target's UnitVFX as well.
    /// </summary>
    public void TestLevelUp()
    {
        VFXController.Instance.PlayLevelUp(targetUnit.transform.position, targetUnit);
    }
}
