/*
 * Turn phases in declared order BEGIN, GAMEPLAY, END, plus a leading NONE value.
 */
namespace Revolution.Game.GameCombat.Turns
{
  public enum TurnType
  {
    NONE,
    BEGIN,
    GAMEPLAY,
    END,
  }
}
