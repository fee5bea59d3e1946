/*
 * Base for unit states that act toward a target point from an origin point.
 */
namespace Revolution.Game.Unit
{
    using UnityEngine;

    public abstract class CastState : UnitBaseState
    {
        public abstract void Cast(Vector3 target, Vector3 origin);
    }
}
