/*
 * Names how a dialog continues: no continuation, the next one, or a specific one.
 */
namespace Revolution.Game.Dialog
{
	public enum NextDialogType
	{
	  None,
	  Next,
	  Specific,
	}
}
