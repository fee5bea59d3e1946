// Stand-in for Unity UI (UnityEngine.UI): the base of interactive UI elements (Button, Toggle, Slider).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// The target graphic as an Image. When none was assigned it is the Graphic on the same
        /// object, as the editor sets it when the component is added.
        /// </summary>
        public Image image
        {
            get
            {
                if (m_TargetGraphic == null)
                {
                    m_TargetGraphic = GetComponent<Graphic>();
                }
                return m_TargetGraphic as Image;
            }
            set
            {
                m_TargetGraphic = value;
            }
        }

        /// <summary>
        /// Makes this object the EventSystem's selected object.
        /// </summary>
        public virtual void Select()
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}
