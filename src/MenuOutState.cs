/*
 * Reverses MenuInState when the animator leaves this state: it reactivates the pass-turn and menu
 * objects and turns on turns again on the HUD's combat controller.
 */
using Revolution.UI.GameCombat;
using UnityEngine;
using Revolution.Game.GameMenu;

public class MenuOutState : StateMachineBehaviour
{
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		CombatHUDController combatHUD = (CombatHUDController)animator.gameObject.GetComponent(typeof(CombatHUDController));
		if (combatHUD)
		{
            combatHUD.m_PassTurnGORef.SetActive(true);
            combatHUD.m_MenuGORef.SetActive(true);
            CombatController combatController = combatHUD.m_CombatController;
            // Turns stay as they are when the HUD has no combat controller.
            if (combatController)
			{
                combatController.IsTurnEnabled = true;
            }
		}
	}
}
