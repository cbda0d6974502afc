namespace PriveLio.Store
{
    /// <summary>
    /// The store's state as the game sees it: whether ads are removed, and which catalogue items
    /// the store offers.
    /// </summary>
    public static class UncleBill
    {
        /// <summary>
        /// True only while the wallet holds "adfree".
        /// </summary>
        public static bool IsRich
        {
            get { return Wallet.GetItemCount("adfree") > 0; }
        }

        public static void OpenStore(object storeParam, bool reviewPage)
        {
            StoreService.Billing.OpenStore(storeParam as string, reviewPage);
        }

        /// <summary>
        /// Takes the price IDs the store currently offers: their shop items can be bought again.
        /// Nothing is granted here; the wallet changes only through StoreService.
        /// </summary>
        public static void UpdateInventory(string[] priceIDs)
        {
            foreach (string priceID in priceIDs)
            {
                ShopItem item = Context.UncleBill.GetShopItemByPriceID(priceID);
                if (item != null)
                {
                    item.disabled = false;
                    Context.UncleBill.cashPurchaseDisabled = false;
                }
            }
            Diagnostics.Debugger.Log("UncleBill.UpdateInventory : " + string.Join(",", priceIDs));
        }

        public static void DisableCashPurchase()
        {
            Diagnostics.Debugger.Log("UncleBill.DisableCashPurchase");
            Context.UncleBill.cashPurchaseDisabled = true;
        }

        public static void DisableShopItemByPriceID(string priceID)
        {
            ShopItem item = Context.UncleBill.GetShopItemByPriceID(priceID);
            if (item != null)
            {
                Diagnostics.Debugger.Log("UncleBill.DisableShopItemByPriceID : " + priceID);
                item.disabled = true;
            }
        }
    }
}
