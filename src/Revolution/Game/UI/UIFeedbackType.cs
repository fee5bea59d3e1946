/*
 * UI feedback kinds with NONE as the zero default, then damage, counters, criticals, XP, heal and
 * repair.
 */
using UnityEngine;

namespace Revolution.Game.UI
{
  public enum UIFeedbackType
  {
    NONE, 
    DAMAGE,
    COUNTER,
    CRITICAL,
    CRITICAL_COUNTER,
    XP,
    HEAL,
    REPAIR,
  }
}
