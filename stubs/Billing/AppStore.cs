// Stand-in for the app store's billing service: a purchase answers "not paid" on the next frame.
// Only a test's own call to AnswerPaidForTest makes it answer "paid".
using System;
using UnityEngine;

namespace Billing
{
    public static class AppStore
    {
        static bool answerPaid;

        /// <summary>For tests only: the purchases that follow answer paid (true) or not paid (false).</summary>
        public static void AnswerPaidForTest(bool paid) => answerPaid = paid;

        public static void Purchase(string productId, Action<string, bool> onResult)
        {
            bool paid = answerPaid;
            Debug.Log("AppStore purchase " + productId + ": " + (paid ? "paid" : "not paid"));
            Engine.Post(() => onResult(productId, paid));
        }
    }
}
