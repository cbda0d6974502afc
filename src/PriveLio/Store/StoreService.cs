using System;
using PriveLio.Diagnostics;

namespace PriveLio.Store
{
    /// <summary>
    /// Runs purchases and restores through the billing method of this build (Amazon). The wallet
    /// gains a shop item only when the store answers "success"; any other answer leaves it as it
    /// was and the caller hears false.
    /// </summary>
    public static class StoreService
    {
        private static IBillingMethod billing = null;

        public static IBillingMethod Billing
        {
            get
            {
                if (billing == null)
                    Initialize();
                return billing;
            }
        }

        /// <summary>
        /// Starts a fresh billing method; the one before stops listening to the store first.
        /// </summary>
        public static void Initialize()
        {
            var old = billing as IDisposable;
            if (old != null)
                old.Dispose();

            billing = new AmazonStoreAPI();
            billing.Initialize((result) => Debugger.Log("StoreService.Initialize : " + result));
        }

        public static void ProcessBuyItem(ShopItem item, Action<bool> callback)
        {
            if (item == null || !item.IsCashPrice() || item.disabled || Context.UncleBill.cashPurchaseDisabled)
            {
                Debugger.LogWarning("StoreService.ProcessBuyItem : not purchasable " + (item != null ? item.id : "null"));
                Platform.SafeCallback(callback, false);
                return;
            }

            Billing.Purchase(item.GetPriceID(), IsConsumable(item), (result) =>
            {
                bool success = (result == "success");
                Debugger.Log("StoreService.ProcessBuyItem : " + item.id + " " + result);
                if (success)
                {
                    Wallet.Gain(item, "iap");
                    Wallet.Save();
                }
                Platform.SafeCallback(callback, success);
            });
        }

        /// <summary>
        /// Gains each restored non-consumable shop item the wallet does not hold yet.
        /// </summary>
        public static void ProcessRestoreAllPurchases(Action<bool> callback)
        {
            Billing.RestoreAllTransactions((priceIDs) =>
            {
                if (priceIDs == null)
                {
                    Platform.SafeCallback(callback, false);
                    return;
                }

                foreach (string priceID in priceIDs)
                {
                    ShopItem item = Context.UncleBill.GetShopItemByPriceID(priceID);
                    if (item != null && !IsConsumable(item) && !IsHeld(item))
                    {
                        Wallet.Gain(item, "restore");
                    }
                }
                Wallet.Save();
                Platform.SafeCallback(callback, true);
            });
        }

        private static bool IsConsumable(ShopItem item)
        {
            foreach (ShopItem.Package package in item.rewards)
            {
                InventoryItem info = Context.UncleBill.GetInventoryItemByID(package.itemId);
                if (info != null && info.consumable == false)
                    return false;
            }
            return true;
        }

        private static bool IsHeld(ShopItem item)
        {
            foreach (ShopItem.Package package in item.rewards)
            {
                if (Wallet.GetItemCount(package.itemId) <= 0)
                    return false;
            }
            return true;
        }
    }
}
