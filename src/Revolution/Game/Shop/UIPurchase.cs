using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.Game.Shop
{
    /// <summary>
    /// Shop panel for the chapter 2 purchase. The buy button calls OnPurchase; the result comes
    /// back through ShowSuccess or ShowError. Closing the panel calls OnCloseShop.
    /// </summary>
    public class UIPurchase : MonoBehaviour
    {
        public enum ErrorType
        {
            PurchaseFail,
            Connection
        }

        public Action OnPurchase;
        public event Action OnCloseShop;

        [SerializeField]
        private Button m_BuyButton;
        [SerializeField]
        private Button m_CloseButton;
        [SerializeField]
        private TextMeshProUGUI m_PriceText;

        [Header("Panels")]
        [SerializeField]
        private GameObject m_BuyPanel;
        [SerializeField]
        private GameObject m_SuccessPanel;
        [SerializeField]
        private GameObject m_PurchaseFailError;
        [SerializeField]
        private GameObject m_ConnectionError;

        private void Awake()
        {
            m_BuyButton.onClick.AddListener(Buy);
            m_CloseButton.onClick.AddListener(Close);
        }

        /// <summary>
        /// Shows the panel: the success panel when chapter 2 is already bought, the buy panel
        /// otherwise. Errors from an earlier visit are hidden.
        /// </summary>
        public void Open(bool purchased)
        {
            gameObject.SetActive(true);
            m_BuyPanel.SetActive(!purchased);
            m_SuccessPanel.SetActive(purchased);
            HideErrors();
        }

        public void SetPrice(string price)
        {
            m_PriceText.text = price;
        }

        /// <summary>
        /// Shows the message of the given error; the buy panel stays, so the player can try again.
        /// </summary>
        public void ShowError(ErrorType errorType)
        {
            m_PurchaseFailError.SetActive(errorType == ErrorType.PurchaseFail);
            m_ConnectionError.SetActive(errorType == ErrorType.Connection);
        }

        public void ShowSuccess()
        {
            HideErrors();
            m_BuyPanel.SetActive(false);
            m_SuccessPanel.SetActive(true);
        }

        /// <summary>
        /// Hides the panel and tells the listeners, whether the close button or code closed it.
        /// </summary>
        public void Close()
        {
            gameObject.SetActive(false);
            if (OnCloseShop != null)
            {
                OnCloseShop();
            }
        }

        private void Buy()
        {
            HideErrors();
            if (OnPurchase != null)
            {
                OnPurchase();
            }
        }

        private void HideErrors()
        {
            m_PurchaseFailError.SetActive(false);
            m_ConnectionError.SetActive(false);
        }
    }
}
