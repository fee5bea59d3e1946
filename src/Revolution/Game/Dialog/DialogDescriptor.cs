/*
 * Named dialog assets: an ordered list of localization keys, each tagged for the LocalizationKeys
 * popup, plus the rule for what plays next, with m_NextDialog read by DialogManager in the
 * Specific case.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Revolution.Game.Dialog
{
    public class DialogDescriptor : ScriptableObject
    {
        public string m_DialogName;
        public NextDialogType m_NextDialogType;
        [HideInInspector]
        public DialogDescriptor m_NextDialog;
        public List<DialogInfo> m_Dialogs;
    }

    [System.Serializable]
    public class DialogInfo
    {
        [PopUpNames(PopupType.LocalizationKeys)]
        public string m_Key;

    }
}
