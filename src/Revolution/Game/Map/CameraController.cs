/*
 * Controls the map camera rig, built from this object, its first child (the swivel, panned in X
 * and Z and pitched for zoom) and the swivel's first child (the stick, pushed along local Z for
 * zoom distance). Init fetches the CameraEffectController, which Setup then needs for the start
 * point. Setup also enables the scene's cameras, resets the rig, sets pan bounds and starts the
 * entrance zoom. Touch down, drag and touch up feed a pan with a threshold, bounds and decaying
 * inertia, all gated by m_CanMove, which stays false until UnlockNavigation. Tile moves and the
 * opening path are handed to the effect controller.
 */
using UnityEngine;
using System;
using DG.Tweening;
using Revolution.Core;
using static Revolution.Core.InputHandler;

namespace Revolution.Game.Map
{
    public class CameraController : MonoBehaviour
    {
        [Tooltip("Configure x for zoom and y for rotation")]
        [SerializeField]
        private PinchZoom m_ZoomConfig;
        /// <summary>
        /// x is the stick's local Z distance and y the swivel's pitch angle for the current zoom
        /// level; x also scales pan speed.
        /// </summary>
        private Vector2 m_CurrentZoomVal;
        private Transform m_Swivel;
        private Transform m_Stick;
        private bool m_CanMove = false;
        /// <summary>
        /// Sum of drag deltas since the last touch up, compared against m_DragTreshold.
        /// </summary>
        private Vector2 m_DragMoving = Vector2.zero;
        /// <summary>
        /// Inertia velocity per frame, seeded from the last drag delta on touch up and decayed by
        /// ApplyDesacc.
        /// </summary>
        private Vector2 m_MovingSpeed;
        /// <summary>
        /// Touch-down position, compared with the touch-up position to tell a tap from a fling.
        /// </summary>
        private Vector3 m_InitialPosition;
        private Vector2 m_LastMovingVector;
        private int m_BorderHeight;

        /// <summary>
        /// Pan bounds on the swivel's local X and Z; a zero value is treated as unset and filled in
        /// by SetBorder.
        /// </summary>
        public float m_xMin, m_xMax, m_zMin, m_zMax;

        [Tooltip("Time to zoom execute moving and rotation")]
        [SerializeField]
        private float m_ZoomTimeCount = 0.5f;
        /// <summary>
        /// Compared squared: drag deltas of (20,0) and (20,0) sum to 1600, below 2500, so there is
        /// no pan; a third (20,0) brings the sum to 3600 and pans.
        /// </summary>
        private float m_DragTreshold = 50f;
        public float m_moveSpeedMin = 0.1f;
        public float m_moveSpeedMax = 0.5f;
        /// <summary>
        /// Inset from the map edges, used for unset bounds.
        /// </summary>
        public Vector2 m_borderOffset = new Vector2(3f, 3f);
        private Camera m_MainCamera;
        private ZoomType m_ZoomType;
        private Tweener m_StickTweener;
        private Tweener m_Swivelweener;
        public Camera[] m_DefaultCameras;
        /// <summary>
        /// Blocks dragging until the entrance zoom time has passed.
        /// </summary>
        private bool m_NeedToInitialize = true;
        private CameraEffectController m_CameraEffectController;
        private Coroutine m_DesAccCoroutine;
        /// <summary>
        /// One cached instance is reused every inertia frame rather than allocating a new one.
        /// </summary>
        WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();

        /// <summary>
        /// Must run before Setup, since SetBorder reads the start point from the effect controller
        /// cached here.
        /// </summary>
        public void Init(Game.GameMenu.CombatController combatController)
        {
            m_CameraEffectController = GetComponent<CameraEffectController>();
        }

        public void DoInitialPath(Action callback)
        {
            if (m_CameraEffectController != null)
            {
                m_CameraEffectController.DoInitialPath(callback);
            }
        }

        /// <summary>
        /// A null tile runs the callback at once, so callers chained on it still proceed.
        /// </summary>
        public void MoveTo(TileController tile, Action callback = null)
        {
            if (tile == null)
            {
                if (callback != null)
                {
                    callback();
                }

                return;
            }

            if (m_CameraEffectController)
            {
                m_CameraEffectController.MoveTo(tile.transform, callback);
            }
        }

        public void LockNavigation()
        {
            m_CanMove = false;
        }

        public void UnlockNavigation()
        {
            m_CanMove = true;
        }

        /// <summary>
        /// Unset bounds come from the map size minus m_borderOffset: width 40 and offset 3 give
        /// xMin 3 and xMax 37; nonzero inspector values are kept.
        /// </summary>
        private void SetBorder(int width, int height)
        {
            m_BorderHeight = height;
            m_xMin = m_xMin == 0 ? m_borderOffset.x : m_xMin;
            m_xMax = m_xMax == 0 ? width - m_borderOffset.x : m_xMax;
            m_zMin = m_zMin == 0 ? m_borderOffset.y : m_zMin;
            m_zMax = m_zMax == 0 ? height - m_borderOffset.y : m_zMax;

            // The swivel starts at the world position of the path's first point.
            m_Swivel.position = m_CameraEffectController.GetInitialTransform().position;
        }

        //set in which camera zoom will continue
        private bool VerifyZoom(float zoomFactor)
        {
            // Positive zoom steps toward Near and negative toward Far, clamped to the ends of the
            // enum; returns true only when the level changed.
            ZoomType oldZoomType = m_ZoomType;
            if (zoomFactor > 0)
            {
                m_ZoomType--;
                m_ZoomType = (ZoomType)Mathf.Clamp((int)m_ZoomType, (int)ZoomType.Near, (int)ZoomType.Far);
            }
            else if (zoomFactor < 0)
            {
                m_ZoomType++;
                m_ZoomType = (ZoomType)Mathf.Clamp((int)m_ZoomType, (int)ZoomType.Near, (int)ZoomType.Far);
            }

            // The target changes only when the level moves, so a request past either end returns
            // false and the caller starts no new tween.
            if (oldZoomType != m_ZoomType)
            {
                switch (m_ZoomType)
                {
                    case ZoomType.Far:
                        m_CurrentZoomVal = m_ZoomConfig.m_FarZoom;
                        break;
                    case ZoomType.Middle:
                        m_CurrentZoomVal = m_ZoomConfig.m_MiddleZoom;
                        break;
                    case ZoomType.Near:
                        m_CurrentZoomVal = m_ZoomConfig.m_NearZoom;
                        break;
                }
                return true;
            }

            return false;
        }

        internal void Setup(int width, int height, UnityEngine.SceneManagement.Scene mainScene, Material actionTranstionMaterial)
        {
            //Get all cameras in the scene
            GetCamerasInScene(mainScene, ref m_DefaultCameras);
            //Set cameras enabled property with true
            SetDefaultCameras();
            //Initialize camera variable
            m_MainCamera = Camera.main;
            //Get the swivel transform, is it the first node of camera controller
            m_Swivel = transform.GetChild(0);
            //pen the swivel node and get the first child, which is the stick node
            m_Stick = m_Swivel.GetChild(0);
            //Leave the local position of both transform with zero value
            m_Stick.localPosition = m_Swivel.localPosition = Vector3.zero;
            //Leave the local rotation of both transform with zero value
            m_Stick.localRotation = m_Swivel.localRotation = Quaternion.identity;

            SetBorder(width, height);

            // A small negative factor steps one level from the starting Near to Middle, which
            // starts the entrance zoom.
            if (VerifyZoom(-0.1f))
            {
                // Running zoom tweens are stopped so the new ones don't compete for the same
                // transforms.
                KillTweeners();
                m_StickTweener = m_Stick.DOLocalMoveZ(m_CurrentZoomVal.x, m_ZoomTimeCount);
                m_Swivelweener = m_Swivel.DOLocalRotate(new Vector3(m_CurrentZoomVal.y, 0f, 0f), m_ZoomTimeCount, RotateMode.Fast);

                // Drags stay blocked until the tweens have had time to finish.
                Invoke("ConfirmCameraEntranceComplete", m_ZoomTimeCount);
            }
        }

        private void ConfirmCameraEntranceComplete()
        {
            m_NeedToInitialize = false;
        }

        /// <summary>
        /// Stops both zoom tweens; a drag calls this too, so panning interrupts an unfinished zoom.
        /// </summary>
        private void KillTweeners()
        {
            if (m_StickTweener != null)
            {
                m_StickTweener.Kill();
            }

            if (m_Swivelweener != null)
            {
                m_Swivelweener.Kill();
            }
        }


        /// <summary>
        /// Drag gesture handler
        /// </summary>
        /// <param name="direction">finger/mouse direction</param>
        /// <param name="value">vector with the change of the touch finger</param>
        public void HandleDrag(AxisDirection direction, Vector2 value)
        {
            if (!m_CanMove)
            {
                return;
            }

            if (m_NeedToInitialize)
            {
                return;
            }

            m_DragMoving += value;
            // Small jitter accumulates here without moving the camera; past the threshold, each
            // further delta pans directly, whatever was summed.
            if (m_DragMoving.sqrMagnitude < m_DragTreshold * m_DragTreshold)
            {
                return;
            }

            // Only a drag past the threshold leaves a delta for the inertia on touch up.
            m_LastMovingVector = value;

            KillTweeners();
            // Deltas are negated so the rig moves opposite to the finger.
            AdjustPosition(-value.x, -value.y);
        }

        internal void HandleOnTouchDown(Vector3 mousePosition)
        {
            if (!m_CanMove)
            {
                return;
            }

            // Clearing the speed and stopping the coroutine halts any inertia glide the moment the
            // finger lands.
            m_MovingSpeed = Vector2.zero;

            m_InitialPosition = mousePosition;

            if (m_DesAccCoroutine != null)
            {
                StopCoroutine(m_DesAccCoroutine);
            }
        }

        internal void HandleOnTouchUp(Vector3 mousePosition)
        {
            if (!m_CanMove)
            {
                return;
            }

            m_DragMoving = Vector2.zero;

            if (m_DesAccCoroutine != null)
            {
                StopCoroutine(m_DesAccCoroutine);
            }

            // Less than 0.15 units of travel between down and up, or no delta past the drag
            // threshold, leaves no inertia.
            if ((m_InitialPosition - mousePosition).magnitude <= 0.15f || m_LastMovingVector == Vector2.zero)
            {
                m_MovingSpeed = Vector2.zero;
            }
            else
            {
                m_MovingSpeed = m_LastMovingVector;
                // Cleared so a later tap without a qualifying drag can't reuse this delta.
                m_LastMovingVector = Vector2.zero;
                m_DesAccCoroutine = StartCoroutine(ApplyDesacc());
            }

        }

        /// <summary>
        /// Decays speed by 0.87 each frame before moving and stops once sqrMagnitude is 0.03 or
        /// less: a (10,0) fling, sqrMagnitude 100, glides for 30 frames.
        /// </summary>
        private System.Collections.IEnumerator ApplyDesacc()
        {
            while (m_MovingSpeed.sqrMagnitude > 0.03f)
            {
                m_MovingSpeed *= 0.87f;
                AdjustPosition(-m_MovingSpeed.x, -m_MovingSpeed.y);
                yield return m_WaitForEndOfFrame;
            }
        }

        internal void HandleOnUp(Vector3 mousePosition)
        {

        }

        /// <summary>
        /// Adjust camera position based on x, y from drag gesture
        /// </summary>
        /// <param name="xDelta">finger/mouse position delta in axis x</param>
        /// <param name="zDelta">finger/mouse position delta in axis z</param>
        private void AdjustPosition(float xDelta, float zDelta)
        {
            //set a direcion vector to normalize a lenght
            Vector3 direction = new Vector3(xDelta, 0f, zDelta).normalized;
            //find max delta value
            float distance = Mathf.Max(Mathf.Abs(xDelta), Mathf.Abs(zDelta));
            //find correct value to operate
            float damping = Mathf.Lerp(m_moveSpeedMin, m_moveSpeedMax, Mathf.Abs(m_CurrentZoomVal.x));
            //calculate speed with Time.deltaTime to manter all devicer with same move speed independent of framerate
            float speed = damping * distance * Time.deltaTime;
            Vector3 position = m_Swivel.transform.localPosition;
            position += (direction * speed);
            // Lerp clamps both t values to [0,1]. With zoom x at -150 the damping t clamps to 1,
            // giving 0.5. A (-30,10) delta at 60 fps gives speed 0.5*30/60 = 0.25 and t = 30/60 =
            // 0.5, so the swivel covers half that step, about 0.125 units, toward the clamped
            // target.
            m_Swivel.transform.localPosition =
                Vector3.Lerp(m_Swivel.transform.localPosition, ClampPosition(position), Time.deltaTime * distance);
        }

        private Vector3 ClampPosition(Vector3 position)
        {
            // Only X and Z are bounded; height is left as is.
            position.x = Mathf.Clamp(position.x, m_xMin, m_xMax);
            position.z = Mathf.Clamp(position.z, m_zMin, m_zMax);
            return position;
        }

        /// <summary>
        /// Method to set defauts values to handle camera manipulation values, call this on Editor Inspector on camera tab
        /// </summary>
        public void SetDefaultsValues()
        {
            if (m_Swivel == null)
            {
                m_Swivel = transform.GetChild(0);
                if (m_Swivel == null)
                {
                    m_Swivel = new GameObject("Swivel").transform;
                }
            }

            if (m_Stick == null)
            {
                m_Stick = m_Swivel.GetChild(0);
                if (m_Stick == null)
                {
                    m_Stick = new GameObject("Stick").transform;
                }
            }
            m_Swivel.SetParent(transform);
            m_Stick.SetParent(m_Swivel);

            if (m_MainCamera == null)
            {
                m_MainCamera = Camera.main;
            }
            // The main camera becomes the stick's child, placed at the world origin with no
            // rotation.
            m_MainCamera.transform.SetParent(m_Stick);
            m_MainCamera.transform.position = Vector3.zero;
            m_MainCamera.transform.rotation = Quaternion.identity;

            // Presets: x is the stick's local Z distance, larger in magnitude when farther, and y
            // is a 60-degree swivel pitch.
            m_ZoomConfig.m_NearZoom = new Vector2(-120f, 60f);
            m_ZoomConfig.m_MiddleZoom = new Vector2(-150f, 60f);
            m_ZoomConfig.m_FarZoom = new Vector2(-180f, 60f);
            m_ZoomTimeCount = 1f;
            m_moveSpeedMin = 0.1f;
            m_moveSpeedMax = 0.5f;
        }

        internal void SetDefaultCameras()
        {
            SetCameras(false);
        }

        /// <summary>
        /// False enables every collected camera and true disables them.
        /// </summary>
        private void SetCameras(bool activateCombatCameras)
        {
            for (int i = 0; i < m_DefaultCameras.Length; i++)
            {
                m_DefaultCameras[i].enabled = !activateCombatCameras;
            }
        }

        internal void GetCamerasInScene(UnityEngine.SceneManagement.Scene scene, ref Camera[] cameras)
        {
            // Only the given scene's roots are searched; GetComponentsInChildren without
            // includeInactive skips inactive objects, and the result replaces the caller's array.
            var gameObjects = scene.GetRootGameObjects();
            var cams = new System.Collections.Generic.List<Camera>();

            for (int i = 0; i < gameObjects.Length; i++)
            {
                cams.AddRange(gameObjects[i].GetComponentsInChildren<Camera>());
            }

            cameras = cams.ToArray();
        }

        /// <summary>
        /// Kills the effect controller's current move tween, whose callback then does not run.
        /// </summary>
        internal void StopCameraMotion()
        {
            if (m_CameraEffectController)
            {
                m_CameraEffectController.StopCameraMotion();
            }
        }
    }

}
