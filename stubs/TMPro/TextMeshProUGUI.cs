// Stand-in for TextMeshPro (TMPro): a UI text holds its string and colour; it draws nothing.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        /// <summary>
        /// Takes the builder's current contents; later changes to the builder do not show.
        /// </summary>
        public void SetText(StringBuilder sourceText)
        {
            text = sourceText.ToString();
        }
    }
}
