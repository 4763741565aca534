// Stand-in for the app store's billing service: every product answers unpaid unless a test's own call marks it bought.
using System.Collections.Generic;

namespace Billing
{
    public static class Store
    {
        static readonly HashSet<string> bought = new HashSet<string>();

        public static bool IsBought(string productId) => bought.Contains(productId);

        /// <summary>For tests only: nothing in the game or in play/ calls it.</summary>
        public static void MarkBoughtForTest(string productId) => bought.Add(productId);

        internal static void Clear() => bought.Clear();
    }
}
