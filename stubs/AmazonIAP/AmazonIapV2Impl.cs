// Stand-in for Amazon In-App Purchasing v2 Unity plugin: the store (IAmazonIapV2); it takes no payment, so every purchase answers FAILED.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Services;
using UnityEngine;

namespace com.amazon.device.iap.cpt
{
    public interface IAmazonIapV2
    {
        RequestOutput GetProductData(SkusInput skusInput);
        RequestOutput Purchase(SkuInput skuInput);
        void AddGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate);
        void RemoveGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate);
        void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate);
        void RemoveGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate);
        void AddGetUserDataResponseListener(GetUserDataResponseDelegate responseDelegate);
        void RemoveGetUserDataResponseListener(GetUserDataResponseDelegate responseDelegate);
        void AddPurchaseResponseListener(PurchaseResponseDelegate responseDelegate);
        void RemovePurchaseResponseListener(PurchaseResponseDelegate responseDelegate);
    }

    public class AmazonIapV2Impl : IAmazonIapV2
    {
        static AmazonIapV2Impl instance;

        // TEST ONLY: the status the next purchase answers with (e.g. "SUCCESSFUL"); it is used once
        // and then cleared. Unset, a purchase answers "FAILED": this store takes no payment.
        public static string NextPurchaseStatus;

        readonly List<GetProductDataResponseDelegate> productDataListeners = new List<GetProductDataResponseDelegate>();
        readonly List<PurchaseResponseDelegate> purchaseListeners = new List<PurchaseResponseDelegate>();

        public static IAmazonIapV2 Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AmazonIapV2Impl();
                }
                return instance;
            }
        }

        AmazonIapV2Impl()
        {
        }

        // The store offers every SKU the app asks about, with no price of its own; offline it offers none.
        public RequestOutput GetProductData(SkusInput skusInput)
        {
            var output = NewRequest();
            var skus = skusInput.Skus ?? new List<string>();
            bool online = Application.internetReachability != NetworkReachability.NotReachable;
            Debug.Log("AmazonIAP: GetProductData(" + string.Join(",", skus) + ") request " + output.RequestId + (online ? "" : " failed: offline"));
            // Unlike the Amazon plugin's response, this one carries no RequestId or Status, so a
            // listener can't match it to its request, and offline it looks like an empty
            // successful answer rather than a failed one.
            var response = new GetProductDataResponse
            {
                ProductDataMap = online ? skus.Distinct().ToDictionary(sku => sku, sku => new ProductData { Sku = sku, Price = "" }) : new Dictionary<string, ProductData>(),
                UnavailableSkus = new List<string>()
            };
            ServiceCallbacks.Post(() =>
            {
                foreach (var listener in productDataListeners.ToArray()) listener(response);
            });
            return output;
        }

        public RequestOutput Purchase(SkuInput skuInput)
        {
            var output = NewRequest();
            string status = NextPurchaseStatus ?? "FAILED";
            NextPurchaseStatus = null;
            Debug.Log("AmazonIAP: Purchase(" + skuInput.Sku + ") request " + output.RequestId + " answers " + status);
            // This response also lacks the RequestId the plugin sets, and its receipt holds only
            // the SKU, without the receipt ID the plugin gives for fulfilment.
            var response = new PurchaseResponse
            {
                Status = status,
                PurchaseReceipt = status == "SUCCESSFUL" ? new PurchaseReceipt { Sku = skuInput.Sku } : null
            };
            ServiceCallbacks.Post(() =>
            {
                foreach (var listener in purchaseListeners.ToArray()) listener(response);
            });
            return output;
        }

        public void AddGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate) { productDataListeners.Add(responseDelegate); }
        public void RemoveGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate) { productDataListeners.Remove(responseDelegate); }
        // Nothing asks for purchase updates or user data, so these listeners are never called.
        public void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate) { }
        public void RemoveGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate) { }
        public void AddGetUserDataResponseListener(GetUserDataResponseDelegate responseDelegate) { }
        public void RemoveGetUserDataResponseListener(GetUserDataResponseDelegate responseDelegate) { }
        public void AddPurchaseResponseListener(PurchaseResponseDelegate responseDelegate) { purchaseListeners.Add(responseDelegate); }
        public void RemovePurchaseResponseListener(PurchaseResponseDelegate responseDelegate) { purchaseListeners.Remove(responseDelegate); }

        static RequestOutput NewRequest()
        {
            return new RequestOutput { RequestId = Guid.NewGuid().ToString() };
        }
    }
}
