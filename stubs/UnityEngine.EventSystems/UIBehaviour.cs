// Stand-in for Unity's UI event system (UnityEngine.EventSystems): the base class of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
