/*
 * Stores a spawn point's grid position and places the object on the ground plane, mapping grid x
 * to world x and grid y to world z at height 0.
 */
using UnityEngine;

namespace Revolution.Game.Map
{
    public class TileSpawnController : MonoBehaviour {

        public Vector2 m_Position;

        public void SetPosition(IntVector2 position)
        {
            m_Position.x = position.x;
            m_Position.y = position.y;

            transform.position = new Vector3(position.x, 0, position.y);
        }

        public void SetPosition(Vector2 position)
        {
            m_Position = position;
            transform.position = new Vector3(position.x, 0, position.y);
        }
    }
}
