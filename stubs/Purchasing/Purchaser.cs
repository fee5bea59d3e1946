// Stand-in for the billing service behind the Purchaser component (Unity IAP): it always answers
// unpaid, so BuyChapter2 reports OnPurchaseFail. Only a test's own call to AnswerPaidForTests()
// makes purchases succeed, until EngineLoop.Reset.
using System;
using UnityEngine;

public class Purchaser : MonoBehaviour
{
    private static bool m_AnswerPaid;

    [SerializeField] private string m_Price = "$1.99";

    public Action OnPurchaseSuccessful;
    public Action OnPurchaseFail;

    static Purchaser()
    {
        EngineLoop.OnReset += () => m_AnswerPaid = false;
    }

    /// <summary>
    /// For tests only: from now until EngineLoop.Reset every purchase is answered paid.
    /// </summary>
    public static void AnswerPaidForTests()
    {
        m_AnswerPaid = true;
    }

    public void BuyChapter2()
    {
        if (m_AnswerPaid)
        {
            Debug.Log("Purchaser: chapter 2 paid");
            if (OnPurchaseSuccessful != null)
            {
                OnPurchaseSuccessful();
            }
        }
        else
        {
            Debug.Log("Purchaser: chapter 2 not paid");
            if (OnPurchaseFail != null)
            {
                OnPurchaseFail();
            }
        }
    }

    public string GetPrice()
    {
        return m_Price;
    }
}
