/*
 * Unit state that adds nothing to the shared enter and exit hooks.
 */
namespace Revolution.Game.Unit
{
    using TortaRia.Core.GenericStateMachine;
    using UnityEngine;

    public class CounterAttackState : UnitBaseState
    {
    }
}
