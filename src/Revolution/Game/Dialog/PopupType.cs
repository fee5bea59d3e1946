/*
 * Selects whether popup entries list character names or localization keys.
 */
namespace Revolution.Game.Dialog
{
	public enum PopupType
	{
	  CharacterNames,
	  LocalizationKeys
	}
}
