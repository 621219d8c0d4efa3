// Stand-in for EasyMobile's IAPManager (headless, for this project): the store answers unpaid on the
// next frame, unless a test set TestAnswersPaid; a restore completes with nothing restored.
using System;
using UnityEngine;

namespace EasyMobile
{
    public class IAPProduct { }

    public static class IAPManager
    {
        public static event Action<IAPProduct> PurchaseCompleted;
        public static event Action<IAPProduct> PurchaseFailed;
        public static event Action RestoreCompleted;
        public static event Action RestoreFailed;

        /// <summary>Only a test sets this: the store then answers paid (Engine.Reset clears it).</summary>
        public static bool TestAnswersPaid;

        static IAPManager()
        {
            Engine.Resetting += () => { PurchaseCompleted = PurchaseFailed = null; RestoreCompleted = RestoreFailed = null; TestAnswersPaid = false; };
        }

        public static void Purchase(string productName)
        {
            bool l_paid = TestAnswersPaid;
            Engine.Print("Store: purchase " + productName + (l_paid ? " paid" : " unpaid"));
            IAPProduct l_product = new IAPProduct();
            NextFrame.Run(() => (l_paid ? PurchaseCompleted : PurchaseFailed)?.Invoke(l_product));
        }

        public static void RestorePurchases()
        {
            Engine.Print("Store: restore purchases, nothing to restore");
            NextFrame.Run(() => RestoreCompleted?.Invoke());
        }
    }
}
