/*
 * When the animator enters this state, it deactivates the combat HUD's pass-turn and menu objects
 * and turns off turns on the combat controller that the HUD links to.
 */
using Revolution.Game.GameMenu;
using Revolution.UI.GameCombat;
using UnityEngine;

public class MenuInState : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		CombatHUDController combatHUD = (CombatHUDController)animator.gameObject.GetComponent(typeof(CombatHUDController));
		// Nothing happens if the animator's object has no CombatHUDController.
		if (combatHUD)
		{
            combatHUD.m_PassTurnGORef.SetActive(false);
            combatHUD.m_MenuGORef.SetActive(false);
            CombatController combatController = combatHUD.m_CombatController;
            if (combatController)
			{
                combatController.IsTurnEnabled = false;
            }
		}
    }
}
