/*
 * Plays one dialog descriptor through GameManager's DialogManager after a delay and re-raises the
 * manager's events as its own. Start subscribes, and OnDestroy unsubscribes while the manager
 * still exists. OnSubtitleStart fires whenever the manager starts any dialog, while
 * OnSubtitleFinished fires only for finish events naming this component's descriptor.
 * PopUpNamesAttribute only stores a PopupType on string fields such as dialog keys and character
 * names.
 */
using System;
using UnityEngine;

namespace Revolution.Game.Dialog
{
    [System.Serializable]
    public class DialogTriggerCustomEvent : MonoBehaviour
    {
        public DialogDescriptor m_DialogDescriptor;
        public float m_Time;

        public event Action OnSubtitleStart;
        public event Action OnSubtitleFinished;

        void Start()
        {
            GameManager.Instance.DialogManager.OnDialogFinished += OnDialogFinished;
            GameManager.Instance.DialogManager.OnDialogStart += OnSubtitleStartMethod;
        }

        void OnDialogFinished(DialogDescriptor descriptor)
        {
            if (descriptor == m_DialogDescriptor)
            {
                if (OnSubtitleFinished != null)
                {
                    OnSubtitleFinished();
                }
            }
        }

        void OnDestroy()
        {
            if (GameManager.Instance && GameManager.Instance.DialogManager)
            {
                GameManager.Instance.DialogManager.OnDialogFinished -= OnDialogFinished;
                GameManager.Instance.DialogManager.OnDialogStart -= OnSubtitleStartMethod;
            }
        }

        void OnSubtitleStartMethod()
        {
            if (OnSubtitleStart != null)
            {
                OnSubtitleStart();
            }
        }

        public void PlayDialog(float timeToStart = 0)
        {
            if (GameManager.Instance.DialogManager == null)
            {
                Debug.Log("DialogManager.Instance is null");
            }

            // A positive delay overrides m_Time: PlayDialog(2) waits 2 s, while PlayDialog() or a
            // negative value waits m_Time.
            if (timeToStart > 0)
            {
                // Invoke finds the method by this name string, so renaming Play breaks the
                // scheduling.
                Invoke("Play", timeToStart);
            }
            else
            {
                Invoke("Play", m_Time);
            }
        }

        void Play()
        {
            GameManager.Instance.DialogManager.PlayDialog(m_DialogDescriptor);
        }

    }

    public class PopUpNamesAttribute : PropertyAttribute
    {
        public PopupType m_PopupType;

        public PopUpNamesAttribute(PopupType type)
        {
            m_PopupType = type;
        }
    }
}
