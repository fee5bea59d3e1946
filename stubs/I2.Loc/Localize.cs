// Stand-in for I2 Localization (I2.Loc): a Localize component writes its term's translation into
// the TextMeshProUGUI on its object.
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        [SerializeField]
        private string m_Term;

        public string Term
        {
            get { return m_Term; }
            set { SetTerm(value); }
        }

        /// <summary>
        /// Sets the term and writes its translation at once, even while disabled. A term with no
        /// translation leaves the text as it is.
        /// </summary>
        public void SetTerm(string primary)
        {
            m_Term = primary;
            Apply();
        }

        internal void Apply()
        {
            if (string.IsNullOrEmpty(m_Term))
            {
                return;
            }
            string translation = LocalizationManager.GetTermTranslation(m_Term);
            TextMeshProUGUI target = GetComponent<TextMeshProUGUI>();
            if (translation != null && target != null)
            {
                target.text = translation;
            }
        }

        private void OnEnable()
        {
            LocalizationManager.Register(this);
            Apply();
        }

        private void OnDisable()
        {
            LocalizationManager.Unregister(this);
        }
    }
}
