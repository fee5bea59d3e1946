/*
 * Mission progress states; BLOCKED is the zero default, followed by AVAILABLE, DONE and RETAKE.
 */
namespace Revolution.Game.MissionSelection
{
	public enum MissionState
	{
	  BLOCKED,
	  AVAILABLE,
	  DONE,
	  RETAKE,
	}
}
