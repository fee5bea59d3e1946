/*
 * Pops up an info button each time an encyclopedia entry is unlocked and, on click, opens the
 * encyclopedia at that entry. Unlock events are queued, and a single coroutine shows them one at a
 * time. RegisterMessages must run before any event arrives, and UnregisterMessages undoes its two
 * registrations.
 */
using System.Collections;
using System.Collections.Generic;
using TortaRia.Core;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using DG.Tweening;
using Revolution.UI.GameCombat;
using UnityEngine;
using UnityEngine.UI;
using Revolution.Game.Messaging;
using Revolution.Game;

namespace Revolution.UI
{
    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(Image))]
    public class InfoButton : MonoBehaviour
    {
        private Queue<EncyclopediaManager.Entries> m_EntryQueue;

        private Button m_Button;
        private Image m_Image;


        private Coroutine m_Routine;
        private CombatHUDController m_Controller;

        private EncyclopediaManager.Entries m_CurrentEntry;
        /// <summary>
        /// Hides Component.transform with a field cached in RegisterMessages; it is null until
        /// then.
        /// </summary>
        [HideInInspector]
        public new Transform transform;
        public void RegisterMessages(CombatHUDController controller)
        {
            m_Controller = controller; 

            transform = GetComponent<Transform>();
            m_Button = GetComponent<Button>();
            m_Image = GetComponent<Image>();
            m_EntryQueue = new Queue<EncyclopediaManager.Entries>();

            m_Routine = null;

            MessagingManager.Instance.RegisterEvent("GameManager", EncyclopediaEvent.ENTRY_UNLOCKED, ShowInfoIcon);
            m_Button.onClick.AddListener(Click);
        }

        public void UnregisterMessages()
        {
            MessagingManager.Instance.UnregisterEvent("GameManager", EncyclopediaEvent.ENTRY_UNLOCKED, ShowInfoIcon);
            m_Button.onClick.RemoveListener(Click);
        }

        private void ShowInfoIcon(SimpleEvent simpleEvent)
        {
            EncyclopediaEvent entryEvent = simpleEvent as EncyclopediaEvent;
            if (entryEvent != null) m_EntryQueue.Enqueue(entryEvent.m_EntryId);

            // Only one routine runs at a time, and entries arriving meanwhile wait in the queue.
            // It runs on the HUD controller because this GameObject is deactivated between
            // entries, which would stop a coroutine hosted here.
            if (m_Routine == null) m_Routine = m_Controller.StartCoroutine(ButtonRoutine());
        }

        private void Click()
        {
            // Opens the entry last dequeued by the routine, which stays set after the button
            // hides.
            GameManager.Instance.EncyclopediaManager.Show((int)m_CurrentEntry);
        }

        IEnumerator ButtonRoutine()
        {
            while (m_EntryQueue.Count > 0)
            {
                m_CurrentEntry = m_EntryQueue.Dequeue();
                transform.localScale = Vector3.zero;
                gameObject.SetActive(true);
                m_Image.DOFade(1.0f, 0.2f).SetEase(Ease.OutCubic);
                transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutElastic);
                // Each entry pops in, stays 5 s, fades for 2 s, hides, then waits 5 s before the
                // queue is checked again, about 12 s per entry.
                yield return new WaitForSeconds(5.0f);
                m_Image.DOFade(0.0f, 2.0f).SetEase(Ease.InCubic);
                yield return new WaitForSeconds(2.0f);
                gameObject.SetActive(false);
                yield return new WaitForSeconds(5.0f);
            }

            // Cleared so the next unlock event starts a new routine.
            m_Routine = null;
        }
    }
}
