/*
 * Static hook: Invoke hands a SimpleEvent action to whatever m_ActionCaller is assigned, and does
 * nothing while it is null.
 */
using UnityEngine;

public class MessagingExplorerHelper
{
    public delegate void ActionCaller(System.Action<TortaRia.Core.Messaging.EventSystem.SimpleEvent> action);

    public static ActionCaller m_ActionCaller;

    public static void Invoke(System.Action<TortaRia.Core.Messaging.EventSystem.SimpleEvent> action)
    {
        if(m_ActionCaller != null)
        {
            m_ActionCaller(action);
        }
    }
}
