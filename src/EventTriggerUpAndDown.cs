/*
 * Relays Unity EventSystem pointer-down and pointer-up callbacks on this object to two
 * inspector-assigned UnityEvents, skipping either event when it is null.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class EventTriggerUpAndDown : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public UnityEvent m_OnPointerDown;
    public UnityEvent m_OnPointerUp;

    public void OnPointerDown(PointerEventData eventData)
    {
        if(m_OnPointerDown!=null) m_OnPointerDown.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_OnPointerUp != null) m_OnPointerUp.Invoke();
    }
}
