/*
 * Runs the chapter two purchase. Init must be called first: it creates the hidden purchase UI,
 * binds saved data under purchase_data and subscribes to the purchaser's result events. Success
 * stores the purchased flag with the current time, saves, then shows success; failure shows an
 * error. The UI's buy action goes to the purchaser, and its close event is forwarded to
 * OnCloseShop.
 */
using System;
using UnityEngine;

namespace Revolution.Game.Shop { 
    [RequireComponent (typeof(Purchaser))]
    public class ShopController:MonoBehaviour{
        public Action OnCloseShop;

        [Serializable]  
        public class PurchaseData{
            public DateTime m_LastUpdated;
            public bool m_Purchased = false;
            public PurchaseData() {
                m_Purchased = false;
                // A fresh record reads as not purchased, with a fixed default time.
                m_LastUpdated = new DateTime(year:1970, month:1, day:1);
            }
        }

        private Purchaser m_Purchaser;
        public UIPurchase m_UIPurchasePrefab;
        private UIPurchase m_UIPurchase;
        public PurchaseData m_PurchaseData;

        public bool HasChapterTwo
        {
            // False until Init binds purchase data; after that it follows the saved flag.
            get { return m_PurchaseData != null &&  m_PurchaseData.m_Purchased; }
        }

        public void Init() {
            InstantiateUI();

            m_PurchaseData = GameManager.Instance.SaveManager.BindData<PurchaseData>("purchase_data");
            m_Purchaser = GetComponent<Purchaser>();

            m_Purchaser.OnPurchaseSuccessful += PurchaserOnSuccessful;
            m_Purchaser.OnPurchaseFail += PurchaserOnPurchaseFail;
        }

        private void InstantiateUI() {
            m_UIPurchase = Instantiate(m_UIPurchasePrefab);
            // Assigning transform.parent keeps the UI's world position.
            m_UIPurchase.transform.parent = transform;
            m_UIPurchase.OnPurchase = BuyChapter2;
            m_UIPurchase.OnCloseShop+= CallCloseCallback;
            m_UIPurchase.gameObject.SetActive(false);
        }

 
        
        private void PurchaserOnPurchaseFail()
        {
            m_UIPurchase.ShowError(UIPurchase.ErrorType.PurchaseFail);
        }

        /// <summary>
        /// Local data is saved before the success message is shown.
        /// </summary>
        private void PurchaserOnSuccessful()
        {
            SaveLocalDataPurchaseSuccessful();
            m_UIPurchase.ShowSuccess();
        }

        private void SaveLocalDataPurchaseSuccessful()
        {
            m_PurchaseData.m_Purchased = true;
            m_PurchaseData.m_LastUpdated = DateTime.Now;
            GameManager.Instance.SaveManager.SaveData();
        }

        public void BuyChapter2() {
            m_Purchaser.BuyChapter2();
        }

        public void OpenShop() {
            // The UI opens with the saved purchase state; a price lookup that throws
            // NullReferenceException is shown as a connection error instead.
            m_UIPurchase.Open(m_PurchaseData.m_Purchased);
            try {
                m_UIPurchase.SetPrice(m_Purchaser.GetPrice());
            } catch (NullReferenceException) {
                m_UIPurchase.ShowError(UIPurchase.ErrorType.Connection);
            }
        }

        public void CloseShop() {
            m_UIPurchase.Close();
        }

        private void CallCloseCallback() {
            if(OnCloseShop!=null)
                OnCloseShop();
        }
    }
}
