/*
 * Base class for pooled interactable objects, each of which configures itself from a
 * ScriptableObject through Setup.
 */
using UnityEngine;
using TortaRia.Core.ObjectPooling;

namespace Revolution.Game {
    public abstract class BaseInteractableController : PooledObject {

        public abstract void Setup(ScriptableObject data);
    }
}
