/*
 * Plays dialogs one at a time through the SubtitleController and queues requests made while one is
 * playing. Init loads every DialogDescriptor under the Resources folder DialogDescriptors into a
 * dictionary keyed by m_DialogName, which the Next rule depends on. Each start raises
 * OnDialogStart. The finish callback handed to the subtitle controller applies the finished
 * descriptor's chaining rule, then starts the oldest queued request. isPLaying stays true while
 * anything remains queued.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Revolution.Game.Data;
using Revolution.UI;

namespace Revolution.Game.Dialog
{
    public class DialogManager : MonoBehaviour
    {

        [SerializeField]
        private SubtitleController m_SubtitleController;

        private Dictionary<string, DialogDescriptor> m_DialogsDescriptors = new Dictionary<string, DialogDescriptor>();

        Queue<DialogData> m_CurrentDialogs = new Queue<DialogData>();

        private bool isPLaying { get; set; }

        public Action OnDialogStart;

        public Action<DialogDescriptor> OnDialogFinished;

        internal void Init()
        {
            LoadDialogDescriptors();
        }

        void LoadDialogDescriptors()
        {
            var descriptors = Resources.LoadAll<DialogDescriptor>("DialogDescriptors");

            foreach (var descriptor in descriptors)
            {
                // Dictionary.Add throws on a repeated m_DialogName, which ends the load at that
                // asset.
                m_DialogsDescriptors.Add(descriptor.m_DialogName, descriptor);
            }
        }

        public void PlayDialog(DialogDescriptor dialog)
        {
            // Every dialog, queued or not, is paired with OnDialogFinishedCallback, which is what
            // advances the queue.
            var dData = new DialogData(dialog, OnDialogFinishedCallback);

            if (isPLaying)
            {
                m_CurrentDialogs.Enqueue(dData);
            }
            else
            {
                isPLaying = true;
                PlayDialogData(dData);
            }


        }

        void OnDialogFinishedCallback(DialogDescriptor dialogDescriptor)
        {
            // The finished dialog's chaining rule is applied before a queued dialog plays, so its
            // finish event is raised first, and a follow-up it chains waits behind the queue.
            bool hasQueued = m_CurrentDialogs.Count > 0;
            // With an empty queue isPLaying drops to false first, so a Next or Specific follow-up
            // starts at once through PlayDialog and nothing is dequeued.
            isPLaying = hasQueued;
            if (dialogDescriptor != null)
            {
                switch (dialogDescriptor.m_NextDialogType)
                {
                    // OnDialogFinished is raised for None and for a failed Next lookup, not for
                    // Specific or for a successful Next.
                    case NextDialogType.None:
                        if (OnDialogFinished != null)
                        {
                            OnDialogFinished(dialogDescriptor);
                        }
                        break;
                    case NextDialogType.Next:
                        PlayNextDialog(dialogDescriptor);
                        break;
                    case NextDialogType.Specific:
                        DialogDescriptor nextDialog = dialogDescriptor.m_NextDialog;
                        if (nextDialog == null)
                        {
                            Debug.LogError("You need to assing a next dialog in specific scenario");
                        }
                        else
                        {
                            PlayDialog(nextDialog);
                        }
                        break;
                }
            }

            if (hasQueued)
            {
                var queuedDialog = m_CurrentDialogs.Dequeue();
                PlayDialogData(queuedDialog);
            }

        }

        /// <summary>
        /// Next means the key after this one in the dictionary's key enumeration. With keys Intro,
        /// Tutorial, End, finishing Tutorial plays End, while finishing End logs an error and
        /// raises OnDialogFinished. A name absent from the dictionary, such as before Init, logs
        /// and returns without that event.
        /// </summary>
        void PlayNextDialog(DialogDescriptor dialogDescriptor)
        {

            var descriptors = m_DialogsDescriptors.Keys.ToArray();
            int currentDialogDescriptorIndex = Array.IndexOf(descriptors, dialogDescriptor.m_DialogName);
            if (currentDialogDescriptorIndex < 0 || currentDialogDescriptorIndex >= descriptors.Length)
            {
                Debug.LogError("current dialog index value is out of bounds");
                return;
            }
            currentDialogDescriptorIndex++;
            if (currentDialogDescriptorIndex < 0 || currentDialogDescriptorIndex >= descriptors.Length)
            {
                Debug.LogError("Next current index dialog value is out of bounds");
                if (OnDialogFinished != null)
                {
                    OnDialogFinished(dialogDescriptor);
                }
                return;
            }
            string key = descriptors[currentDialogDescriptorIndex];
            DialogDescriptor nextDialogDescriptor = m_DialogsDescriptors[key];
            if (nextDialogDescriptor != null)
            {
                PlayDialog(nextDialogDescriptor);
            }
            else
            {
                Debug.LogError("You need to assing a next dialog in specific scenario");
                if (OnDialogFinished != null)
                {
                    OnDialogFinished(dialogDescriptor);
                }
            }
        }

        private void PlayDialogData(DialogData dialogData)
        {
            if (OnDialogStart != null)
            {
                OnDialogStart();
            }
            m_SubtitleController.PlaySubtitle(dialogData.m_DialogDescriptor, dialogData.m_Callback);
        }

    }

    /// <summary>
    /// Pairs a descriptor with the callback to run when its subtitles finish, held in the queue
    /// until it is played.
    /// </summary>
    [System.Serializable]
    public class DialogData
    {
        public DialogDescriptor m_DialogDescriptor;

        public Action<DialogDescriptor> m_Callback;

        public DialogData(DialogDescriptor dialogDescriptor, Action<DialogDescriptor> callback = null)
        {
            m_DialogDescriptor = dialogDescriptor;
            m_Callback = callback;
        }

    }
}
