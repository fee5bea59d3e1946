/*
 * Maps where target lies relative to origin to a DirectionEnum. Equal z gives RIGHT when target x
 * is greater and LEFT otherwise, so two equal points give LEFT. A smaller target z gives DOWN, and
 * a larger one gives UP.
 */
using UnityEngine;

public static class DirectionHelper
{
    public static DirectionEnum GetEnum(Vector3 target, Vector3 origin)
    {
        DirectionEnum dir = DirectionEnum.UP;

        if (origin.z == target.z)
        {
            if (origin.x < target.x)
            {
                dir = DirectionEnum.RIGHT;
            }
            else
            {
                dir = DirectionEnum.LEFT;
            }
        }
        else if (origin.z > target.z)
        {
            dir = DirectionEnum.DOWN;
        }

        return dir;
    }
}
