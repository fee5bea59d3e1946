// Stand-in for the Facebook SDK's example menu base (Facebook.Unity.Example.MenuBase): there is no
// GUI, so Press(label) runs one pass of the menu with that button pressed.
using UnityEngine;

namespace Facebook.Unity.Example
{
    public abstract class MenuBase : MonoBehaviour
    {
        private string m_PressedLabel;

        public string Status { get; protected set; }

        /// <summary>
        /// Runs GetGui once with the button of this label pressed (the only pressed one).
        /// </summary>
        public void Press(string label)
        {
            m_PressedLabel = label;
            try
            {
                GetGui();
            }
            finally
            {
                m_PressedLabel = null;
            }
        }

        protected abstract void GetGui();

        protected bool Button(string label)
        {
            return m_PressedLabel != null && m_PressedLabel == label;
        }

        protected void HandleResult(IResult result)
        {
            if (result == null)
            {
                Status = "Null Response";
                LogView.AddLog(Status);
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                Status = "Error - Check log for details";
                LogView.AddLog("Error Response:\n" + result.Error);
            }
            else
            {
                Status = "Success - Check log for details";
                LogView.AddLog("Success Response:\n" + result.RawResult);
            }
        }
    }
}
