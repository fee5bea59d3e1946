/*
 * Scrolls a credits panel up through its canvas over a set duration while the menu playlist plays
 * the credits track. Enabling the object starts the music. A separate EnableMoviment call starts
 * the scroll coroutine, which places the panel one canvas height below its anchor and interpolates
 * its y up to the panel's own height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

namespace Revolution.Game.GameMenu
{
    public class MoveCredits : MonoBehaviour
    {
        [SerializeField]
        private RectTransform m_RectTransform;

        [SerializeField]
        private RectTransform m_Canvas;

        [SerializeField]
        private float m_Duration;

        /// <summary>
        /// Cached yield instruction, reused for both of the first frame waits.
        /// </summary>
        private WaitForEndOfFrame m_WaitForFrame = new WaitForEndOfFrame();

        private void OnEnable()
        {
            MasterAudio.StartPlaylist("Menu");
            MasterAudio.TriggerPlaylistClip("MenuPlaylistController", "credits_music");
        }

        public void EnableMoviment()
        {
            StartCoroutine(MoveRoutine());
        }

        private IEnumerator MoveRoutine()
        {
            // The waits let two frames end before any size is read or the panel is moved.
            yield return m_WaitForFrame;
            yield return m_WaitForFrame;

            var pos = m_RectTransform.anchoredPosition;
            // Example: a canvas 1080 high and a panel 3000 high give a start of -1080 and an end
            // of 3000, so halfway through the duration y is 960.
            var initialPos = -m_Canvas.sizeDelta.y;
            Debug.Log(initialPos, this);
            pos.y = initialPos;
            m_RectTransform.anchoredPosition = pos;

            yield return new WaitForEndOfFrame();

            var timer = 0.0f;
            var finalPos = m_RectTransform.sizeDelta.y;

            // If the duration is zero or negative, the loop never runs and the panel stays at its
            // start position.
            while(timer < m_Duration)
            {
                pos.y = Mathf.Lerp(initialPos, finalPos, timer/m_Duration);
                m_RectTransform.anchoredPosition = pos;

                timer += Time.deltaTime;
                yield return null;
            }
        }
    }
}
