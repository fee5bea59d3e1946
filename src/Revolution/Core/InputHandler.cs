/*
 * Turns the "Fire1" button and mouse position into touch and drag events. Each frame, CheckInput
 * runs first: it keeps the previous position, reads the new one, adds to the hold timer while the
 * button is down, and raises OnTouchDown or OnTouchUp on press and release. HandleInput then reads
 * that state. While the button is held long enough, it reports frame-to-frame movement through
 * OnDrag. Once the button is up, it raises OnUp when the press and release points were close, and
 * clears them. SimulateZoom and CalculateDirection are standalone helpers that read only their
 * inputs and Input.
 */
using System;
using UnityEngine;

namespace Revolution.Core
{
    public class InputHandler : MonoBehaviour
    {
        private const string _Horizontal = "Horizontal";
        private const string _Vertical = "Vertical";
        private const string _InputFire = "Fire1";
        
        /// <summary>Evento de click</summary>
        /// <param name="Vector2">Posição do click na tela</param>
        public event Action<Vector2> OnTouchDown;
        public event Action<Vector2> OnTouchUp;
        
        /// <summary>Evento de solta do drag</summary>
        /// <param name="vector">Posição na tela quando quando foi feito o drag</param>
        public event Action<Vector3> OnUp;
        public event Action<AxisDirection, Vector2> OnDrag;
        public event Action<float> OnZoom;
        
        public AxisDirection m_SwipeHoldDirection;

        /// <summary>
        /// Holds this frame's Input.GetButton result for "Fire1"; HandleInput branches on it to
        /// choose between the drag path and the release path.
        /// </summary>
        private bool m_IsButtonDown;

        /// <summary>
        /// Vector2.zero means "not recorded". HandleInput sets both positions back to zero after
        /// handling a release, so a press or release exactly at the screen origin counts as none.
        /// </summary>
        private Vector2 m_MouseDownPosition;
        private Vector2 m_MouseUpPosition;
        private Vector2 m_CurrentMousePosition;
        /// <summary>
        /// Screen position from the previous frame, with z = 0; together with
        /// m_CurrentMousePosition it gives the movement for this frame.
        /// </summary>
        private Vector3 m_LastMousePosition;

        /// <summary>
        /// Nothing in this class assigns it, so it stays 0. The OnDrag length test (&gt;= 0)
        /// therefore passes every frame once the hold timer is met.
        /// </summary>
        float m_DragMinWidth;
        /// <summary>
        /// Largest press-to-release distance, in pixels, that still counts as a click. Down at
        /// (100,100) and up at (110,115) is about 18 px, so OnUp fires.
        /// </summary>
        private float m_ClickMinWidth = 25;
        private float m_SwapMinWidth = 70;
        /// <summary>
        /// Seconds the button has been held. It grows by Time.deltaTime in CheckInput and returns
        /// to 0 on release. OnDrag is held back until it reaches m_DragTimer (0.08 s), so a quick
        /// tap never drags.
        /// </summary>
        private float m_DragTimerCount;
        private float m_DragTimer = 0.08f;

        public enum AxisDirection
        {
            NONE,
            UP,
            DOWN,
            LEFT,
            RIGHT
        }

        private void Update()
        {   
            // CheckInput must run first so that HandleInput sees this frame's positions and button
            // state.
            CheckInput();

            HandleInput();
        }


        /// <summary>
        /// Raises OnZoom with the scroll-wheel axis value, whose sign gives the direction. This
        /// happens only when the axis and mouseScrollDelta are both non-zero and someone is
        /// listening.
        /// </summary>
        private void SimulateZoom()
        {
            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                float thisValue = Input.mouseScrollDelta.magnitude;
                if (thisValue != 0 && OnZoom != null)
                {
                    OnZoom(Input.GetAxis("Mouse ScrollWheel"));
                }
            }
        }

        private void HandleInput()
        {
            if (m_IsButtonDown)
            {
                // The hold-time gate: during the first 0.08 s of a press, no movement is reported.
                if (m_DragTimerCount >= m_DragTimer)
                {
                    Vector2 currentWidth;
                    AxisDirection swipeDirection = DetectWidth(m_CurrentMousePosition, m_LastMousePosition, m_SwapMinWidth, out currentWidth);

                    // Detecta button down.
                    if (Input.touchCount == 1 || !Input.touchSupported)
                    {
                        // OnDrag fires only with a single touch or on a device without touch
                        // support. It receives this frame's raw movement, and its axis argument is
                        // always UP, because DetectWidth returns nothing else.
                        AxisDirection currentAxis = DetectWidth(m_CurrentMousePosition, m_LastMousePosition, m_DragMinWidth, out currentWidth);
                        if (currentAxis != AxisDirection.NONE)
                        {
                            if (OnDrag != null) OnDrag(currentAxis, currentWidth);
                        }
                    }
                }
            }
            else
            {
                // Detecta button up.
                if (m_MouseDownPosition != Vector2.zero && m_MouseUpPosition != Vector2.zero)
                {
                    // A release counts as a click only when the press and release points are under
                    // m_ClickMinWidth apart. OnUp then receives the current position, which is
                    // also the release position.
                    if ((m_MouseDownPosition - m_MouseUpPosition).magnitude < m_ClickMinWidth)
                    {
                        if (OnUp != null)
                            OnUp(m_CurrentMousePosition);
                    }

                    // Clearing both points means each release is handled once, not again on every
                    // later frame while the button stays up.
                    m_MouseDownPosition = Vector3.zero;
                    m_MouseUpPosition = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// Writes current minus last into width and returns UP when its length reaches minWidth,
        /// otherwise NONE. With a movement of (10,0), minWidth 70 gives NONE and minWidth 0 gives
        /// UP.
        /// </summary>
        private AxisDirection DetectWidth(Vector2 currentMousePosition, Vector2 lastMousePosition, float minWidth, out Vector2 width)
        {
            width = currentMousePosition - lastMousePosition;

            if (width.magnitude >= minWidth)
            {
                return AxisDirection.UP;
            }

            return AxisDirection.NONE;
        }

        /// <summary>
        /// Sets direction to the dominant axis and sign of dragDirection: (3,-5) gives DOWN and
        /// (4,1) gives RIGHT. When |x| equals |y|, including (0,0), both flags match and direction
        /// is left unchanged.
        /// </summary>
        private void CalculateDirection(Vector2 dragDirection, ref AxisDirection direction)
        {
            bool dirIsUpDown = Mathf.Abs(dragDirection.y) > Mathf.Abs(dragDirection.x);
            bool dirIsSides = Mathf.Abs(dragDirection.x) > Mathf.Abs(dragDirection.y);

            if (dirIsUpDown == dirIsSides) return;
            
            if (dirIsUpDown)
            {
                direction = dragDirection.y > 0 ? AxisDirection.UP : AxisDirection.DOWN;
            }
            else if (dirIsSides)
            {
                direction = dragDirection.x > 0 ? AxisDirection.RIGHT : AxisDirection.LEFT;
            }
        }

        private void CheckInput()
        {
            // The old position is saved before it is overwritten, so the pair always spans exactly
            // one frame.
            m_LastMousePosition = m_CurrentMousePosition;
            m_CurrentMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            m_IsButtonDown = Input.GetButton(_InputFire);

            if (m_IsButtonDown)
            {
                m_DragTimerCount += Time.deltaTime;
            }

            if (Input.GetButtonDown(_InputFire))
            {
                // The press point is recorded only on the frame the button goes down; HandleInput
                // compares it with the release point.
                m_MouseDownPosition = m_CurrentMousePosition;

                if (OnTouchDown != null)
                    OnTouchDown(m_CurrentMousePosition);
            }

            if (Input.GetButtonUp(_InputFire))
            {
                m_MouseUpPosition = m_CurrentMousePosition;
                // The hold timer resets on release, so the next press waits the full m_DragTimer
                // again.
                m_DragTimerCount = 0.0f;

                if (OnTouchUp != null)
                    OnTouchUp(m_CurrentMousePosition);
            }
        }
    }
}
