/*
 * Adds nothing to TileSpawnController; only its type tells deploy spawns apart.
 */
using UnityEngine;
using TortaRia.Core;
using Revolution.Game.Unit;
using Revolution.Game.Messaging.Event;

namespace Revolution.Game.Map {
    public class DeploySpawnController : TileSpawnController {
    }
}
