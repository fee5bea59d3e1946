/*
 * Moves the camera rig's swivel toward target transforms with DOTween. Start caches the sibling
 * CameraController and its first child as the swivel, so calls must come after Start. MoveTo
 * replaces any move in progress and runs its callback only on completion. DoInitialPath steps
 * through the path container's points with pauses, and GetInitialTransform gives
 * CameraController.SetBorder its start point.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Video;

namespace Revolution.Game.Map
{
    [RequireComponent(typeof(CameraController))]
    public class CameraEffectController : MonoBehaviour
    {
        private CameraController m_CameraController;
        private Transform m_Swivel;
        private bool m_IsMoving;
        private Tweener m_currentMoveTeener;

        [SerializeField]
        private CameraPathContainer m_Path;

        [SerializeField]
        private float m_TimeToMoveToEnemyTile = 1f;

        [SerializeField]
        private float m_TimeToWaitBetweenMovements = 1f;

        void Start()
        {
            m_CameraController = GetComponent<CameraController>();
            m_Swivel = m_CameraController.transform.GetChild(0);
        }

        public void DoInitialPath(Action callback)
        {
            // An unset or empty path runs the callback at once.
            if (m_Path == null || m_Path.m_InitialPath.Length == 0)
            {
                if (callback != null)
                {
                    callback();
                }

                return;
            }

            StartCoroutine(DoInitialPathRoutine(callback));
        }

        public Transform GetInitialTransform()
        {
            // Path entry 0 is the camera start point. Without it the container's own transform,
            // or with no container this rig's own, is used and a warning is logged.
            if (m_Path != null && m_Path.m_InitialPath.Length > 0 && m_Path.m_InitialPath[0] != null)
            {
                return m_Path.m_InitialPath[0];
            }
            else
            {
                Debug.LogWarning("TODO: Bypassing a bad configuration in Camera Path, but you need to select transforms to animate camera");
                return m_Path != null ? m_Path.transform : transform;
            }
        }

        private IEnumerator DoInitialPathRoutine(Action callback)
        {
            for (int i = 0; i < m_Path.m_InitialPath.Length; i++)
            {
                if (i > 0)
                {
                    // Moves start m_TimeToWaitBetweenMovements + 0.1 s apart, with no wait before
                    // the first: three points and a 1 s wait start at 0, 1.1 and 2.2 s, and the
                    // callback runs right after the last move starts, not when it ends.
                    yield return new WaitForSeconds(m_TimeToWaitBetweenMovements + 0.1f);
                }
                MoveTo(m_Path.m_InitialPath[i]);
            }

            if (callback != null)
            {
                callback();
            }
        }

        public void MoveTo(Transform trans, Action callback = null)
        {
            if (trans == null)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            if (m_IsMoving && m_currentMoveTeener != null)
            {
                // OnKill is set before Kill so that m_IsMoving is cleared for the replaced tween.
                m_currentMoveTeener.OnKill(() => { m_IsMoving = false; });
                m_currentMoveTeener.Kill();
            }
            // The target's local position becomes the swivel's local destination.
            Vector3 targetPosition = trans.localPosition;

            m_currentMoveTeener = m_Swivel.DOLocalMove(targetPosition, m_TimeToMoveToEnemyTile);
            if (m_currentMoveTeener != null)
            {
                // The callback is hooked only to OnComplete, so a move killed by a later MoveTo or
                // by StopCameraMotion never runs it.
                m_currentMoveTeener
               .OnStart(() => { m_IsMoving = true; })
               .OnComplete(() =>
               {
                   m_IsMoving = false;
                   if (callback != null)
                   {
                       callback();
                   }
               });
            }

        }

        internal void StopCameraMotion()
        {
            if (m_currentMoveTeener != null)
            {
                m_currentMoveTeener.Kill();
            }
        }
    }
}
