// Stand-in for Unity's UI event system (UnityEngine.EventSystems): the current EventSystem keeps
// the selected UI object and, set by the host or a test, the UI object under the pointer.

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        private GameObject m_CurrentSelected;

        static EventSystem()
        {
            EngineLoop.OnReset += () => s_Current = null;
        }

        /// <summary>
        /// The enabled EventSystem. A scene without one gets one on first use (an object named
        /// "EventSystem" in the current scene), so the game's unguarded reads always find it.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
            set
            {
                s_Current = value;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        /// <summary>
        /// Not Unity API: the UI object the host or a test says the pointer is over (null for none).
        /// </summary>
        public GameObject PointerOverGameObject { get; set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            m_CurrentSelected = selected;
        }

        /// <summary>
        /// True while the pointer is over an active UI object (see PointerOverGameObject).
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return PointerOverGameObject != null && PointerOverGameObject.activeInHierarchy;
        }

        private void OnEnable()
        {
            if (s_Current == null)
            {
                s_Current = this;
            }
        }

        private void OnDisable()
        {
            if (s_Current == this)
            {
                s_Current = null;
            }
        }
    }
}
