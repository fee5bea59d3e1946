namespace Revolution.Game.Messaging
{
	/// <summary>
	/// These strings are channel keys; senders and listeners must use the same value, so renaming a
	/// value splits them.
	/// </summary>
	public static class GameChannel
	{
	  public const string MENU = "Menu";  // menu stuff: settings, pause
	  public const string GAME_MANAGER = "GameManager"; //load scenes, pause and etc
	  /// <summary>
	  /// Named COMBAT but its value is "GamePlay"; match on the value.
	  /// </summary>
	  public const string COMBAT = "GamePlay";        // combat visuals, input, state
	  public const string MISSION_SELECTION = "MissionSelection";
	  public const string UI = "UI";          // UI
	  public const string DATA = "Data";        // Load From Resources
	}
}
