/*
 * Connects the game's shop to the Amazon in-app purchasing SDK. Initialize registers response
 * handlers on the shared AmazonIapV2Impl instance, then schedules a product-data request for the
 * cash-priced shop items through TaskManager.DoNextFrame. The product-data response sets server
 * prices, disables items Amazon cannot sell, updates the inventory and reports "success" to the
 * initialize callback. Purchase stores its callback and sends a purchase request, and the purchase
 * response reports either "success" or the raw status string. Dispose removes the same handlers
 * that Initialize added.
 */
using System;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using com.amazon.device.iap.cpt;
using UnityEngine;

namespace PriveLio.Store
{
    public class AmazonStoreAPI : IBillingMethod, IDisposable
    {
        /// <summary>
        /// Receives "success" from the empty-shop shortcut or the product-data response, or
        /// "itemDataRequestFailed" from the failure path.
        /// </summary>
        private Action<string> _initializeCallback;
        private Action<string[]> _restoreTransactionCallback;
        /// <summary>
        /// Each Purchase call overwrites this field, so if a second purchase starts before the
        /// first response arrives, both results go to the newer callback.
        /// </summary>
        private Action<string> _purchaseCallback;

        public void Initialize(Action<string> callback)
        {
            Debugger.Log("AmazonStoreAPI.Initialize");
            _initializeCallback = callback;

            // Handlers are attached before product data is requested, so the response always has a
            // receiver. Dispose removes them by the same method groups, which compare equal by
            // target and method.
            var iap = AmazonIapV2Impl.Instance;
            iap.AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseEvent);
            iap.AddGetUserDataResponseListener(GetUserDataResponseHandler);
            iap.AddGetProductDataResponseListener(GetProductDataResponseHandler);
            iap.AddPurchaseResponseListener(PurchaseResponseHandler);

            TaskManager.DoNextFrame(() =>
            {
                // 상점 목록이 없을 때
                if (Context.UncleBill.shopItems.Length == 0)
                {
                    Platform.SafeCallback(_initializeCallback, "success");
                    return;
                }

                var skus = new List<string>();
                foreach (var item in Context.UncleBill.shopItems)
                {
                    // Only cash-priced items with a non-empty price ID become SKUs. Items with an
                    // empty price ID are logged as errors and left out of the request.
                    if (item.IsCashPrice())
                    {
                        var priceID = item.GetPriceID();
                        if (!string.IsNullOrEmpty(priceID))
                        {
                            skus.Add(priceID);
                            Debugger.Log("SKU Request : " + item.id + " : " + item.GetPriceID());
                        }
                        else
                        {
                            Debug.LogError("PriceID for Item " + item.id + " is empty!");
                        }
                    }
                }

                var skusInput = new SkusInput();
                skusInput.Skus = skus;
                // The result arrives asynchronously in GetProductDataResponseHandler, which
                // finishes initialization.
                iap.GetProductData(skusInput);
            }, 1);
        }

        private void GetUserDataResponseHandler(GetUserDataResponse args)
        {
        }

        private void PurchaseResponseHandler(PurchaseResponse args)
        {
            // The status is compared as a string. Any value other than "SUCCESSFUL" is passed to
            // the purchase callback unchanged as the failure reason.
            if (args.Status == "SUCCESSFUL")
            {
                Debugger.Log("purchaseSuccessfulEvent: " + args.PurchaseReceipt);
                Platform.SafeCallback(_purchaseCallback, "success");
            }
            else
            {
                Debugger.LogError("purchaseFailedEvent: " + args.Status);
                Platform.SafeCallback(_purchaseCallback, args.Status);
            }
        }

        private void GetProductDataResponseHandler(GetProductDataResponse args)
        {
            var itemInfos = new List<ProductData>();
            // Null entries in the product map are dropped before the list reaches
            // itemDataRequestFinishedEvent.
            foreach (var item in args.ProductDataMap.Values)
            {
                if (item != null)
                {
                    itemInfos.Add(item);
                }
            }

            itemDataRequestFinishedEvent(args.UnavailableSkus, itemInfos);
        }

        private void GetPurchaseUpdatesResponseEvent(GetPurchaseUpdatesResponse args)
        {
        }

        public void Dispose()
        {
            Debugger.Log("AmazonStoreAPI.Dispose");

            var iap = AmazonIapV2Impl.Instance;
            iap.RemoveGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseEvent);
            iap.RemoveGetUserDataResponseListener(GetUserDataResponseHandler);
            iap.RemoveGetProductDataResponseListener(GetProductDataResponseHandler);
            iap.RemovePurchaseResponseListener(PurchaseResponseHandler);
        }

        public void Purchase(string productIdentifier, bool consumable, Action<string> callback)
        {
            _purchaseCallback = callback;

            var iap = AmazonIapV2Impl.Instance;
            var skuInput = new SkuInput();
            skuInput.Sku = productIdentifier;
            // The request id is only logged. Responses reach PurchaseResponseHandler without being
            // matched to it.
            string requestId = iap.Purchase(skuInput).RequestId;
            Debugger.Log("AmazonStoreAPI.Purchase - requestID : " + requestId);
        }

        public void RestoreAllTransactions(Action<string[]> callback)
        {
            Debug.LogWarning("AmazonStoreAPI.RestoreAllTransactions is unsupported on Amazon Store");

            // Restore is not supported, so the callback receives null in a deferred call rather
            // than synchronously.
            TaskManager.DoNextFrame(() =>
            {
                Platform.SafeCallback<string[]>(callback, null);
            }, 1);
        }

        public void OpenStore(string storeParam = null, bool reviewPage = false)
        {
            // Opens the Amazon app store page for this app's own bundle identifier; both
            // parameters are ignored.
            Application.OpenURL("amzn://apps/android?p=" + NativeInterface.GetBundleIdentifier());
        }

        public void SearchStore(string keyword)
        {
            Application.OpenURL("amzn://apps/android?s=" + keyword + "&showAll=1");
        }

        private void itemDataRequestFailedEvent()
        {
            Debugger.Log("itemDataRequestFailedEvent");

            UncleBill.DisableCashPurchase();
            // Disables every cash purchase before reporting failure to the initialize callback.
            Platform.SafeCallback(_initializeCallback, "itemDataRequestFailed");
        }

        private void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<ProductData> availableItems)
        {
            Debugger.Log("itemDataRequestFinishedEvent. unavailable skus: " + unavailableSkus.Count +
                        ", avaiable items: " + availableItems.Count);

            foreach (var sku in availableItems)
            {
                Debugger.Log(string.Format("avail product - ID: {0} Price: {1}", sku.Sku, sku.Price));
            }

            var context = Platform.Info.GetComponent<UncleBillContext>();
            List<string> availableSkuStrs = new List<string>();
            foreach (var item in availableItems)
            {
                // Maps each returned Amazon SKU back to its shop item through the price ID and
                // stores Amazon's price string as the server price.
                context.GetShopItemByPriceID(item.Sku).SetServerPrice(item.Price);
                availableSkuStrs.Add(item.Sku);
            }

            // Example: with 3 SKUs requested, 2 available and 1 unavailable, only that one item is
            // disabled and the inventory gets the 2 available SKUs. With 0 available, all cash
            // purchases are disabled instead, whatever the unavailable list holds.
            if (availableItems.Count == 0)
            {
                 UncleBill.DisableCashPurchase();
             }
            else
            {
                foreach (string sku in unavailableSkus)
                {
                    UncleBill.DisableShopItemByPriceID(sku);
                }
            }

            // This runs in both branches above, even with an empty array, before success is
            // reported.
            UncleBill.UpdateInventory(availableSkuStrs.ToArray());
            Platform.SafeCallback(_initializeCallback, "success");
        }

        private void purchaseFailedEvent(string reason)
        {
            Debugger.LogError("purchaseFailedEvent: " + reason);
            Platform.SafeCallback(_purchaseCallback, reason);
        }

        private void purchaseSuccessfulEvent(PurchaseReceipt receipt)
        {
            Debugger.Log("purchaseSuccessfulEvent: " + receipt);
            Platform.SafeCallback(_purchaseCallback, "success");
        }

        private void purchaseUpdatesRequestFailedEvent()
        {
            Debugger.Log("purchaseUpdatesRequestFailedEvent");
            // A failure of the purchase-updates request is reported through the purchase callback,
            // not the initialize callback.
            Platform.SafeCallback(_purchaseCallback, "purchaseUpdatesRequestFailed");
        }

        private void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<PurchaseReceipt> receipts)
        {
            // Revoked SKUs are only counted in the log; the inventory is rebuilt from the SKUs of
            // the receipts alone.
            Debugger.Log("purchaseUpdatesRequestSuccessfulEvent. revoked skus: " + revokedSkus.Count);
            foreach (var receipt in receipts)
            {
                Debugger.Log(receipt.ToString());
            }

            // This will update inventory.
            UncleBill.UpdateInventory(receipts.ConvertAll(item => item.Sku).ToArray());
        }

        private void onSdkAvailableEvent(bool isTestMode)
        {
            // Logs through UnityEngine.Debug, while the other handlers use Debugger.
            Debug.Log("AmazonStoreAPI.onSdkAvailableEvent. isTestMode: " + isTestMode);
        }

        private void onGetUserIdResponseEvent(string userId)
        {
            Debugger.Log("onGetUserIdResponseEvent: " + userId);
        }
    }
}
