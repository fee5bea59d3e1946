using UnityEngine;

namespace TortaRia.UI
{
    /// <summary>
    /// A short notice for the player. A phone shows it as a system toast; there is none here, so
    /// the text goes to the log and is kept in LastMessage.
    /// </summary>
    public static class ToastMessage
    {
        /// <summary>
        /// The text of the last toast shown, or null before the first one.
        /// </summary>
        public static string LastMessage { get; private set; }

        public static void ShowToast(string message)
        {
            LastMessage = message;
            Debug.Log("[Toast] " + message);
        }
    }
}
