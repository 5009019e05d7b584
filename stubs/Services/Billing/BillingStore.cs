// Stands in for the platform's billing store behind GameSDK.IAPModule: knows the products and their prices; purchases are answered unpaid.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Billing
{
    public static class BillingStore
    {
        static Dictionary<string, string> m_prices = new Dictionary<string, string>();

        /// <summary>
        /// Set only by a test's own call: while true a purchase is answered paid. Default: unpaid.
        /// </summary>
        public static bool AnswerPaid = false;

        /// <summary>
        /// Adds a product; each new product costs a dollar more than the one before (0.99, 1.99, ...).
        /// </summary>
        public static void AddProduct(string id)
        {
            if (!m_prices.ContainsKey(id))
                m_prices.Add(id, "$" + (m_prices.Count + 0.99).ToString(CultureInfo.InvariantCulture));
        }

        public static void LoadProducts(Action onLoaded)
        {
            onLoaded();
        }

        public static string GetPrice(string id)
        {
            return m_prices[id];
        }

        public static void Purchase(string id, Action<bool> onAnswer)
        {
            onAnswer(AnswerPaid && m_prices.ContainsKey(id));
        }
    }
}
