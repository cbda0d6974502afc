// Stand-in for Amazon In-App Purchasing v2 Unity plugin: the request and response types and the listener delegates.
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
    public delegate void GetProductDataResponseDelegate(GetProductDataResponse eventName);

    public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse eventName);

    public delegate void GetUserDataResponseDelegate(GetUserDataResponse eventName);

    public delegate void PurchaseResponseDelegate(PurchaseResponse eventName);

    public sealed class SkuInput
    {
        public string Sku { get; set; }
    }

    public sealed class SkusInput
    {
        public List<string> Skus { get; set; }
    }

    public sealed class RequestOutput
    {
        public string RequestId { get; set; }
    }

    /// <summary>
    /// The plugin's ProductData also has title, description, product type and icon URL; here only
    /// Sku and Price exist.
    /// </summary>
    public sealed class ProductData
    {
        public string Sku { get; set; }
        public string Price { get; set; }
    }

    public sealed class PurchaseReceipt
    {
        public string Sku { get; set; }

        public override string ToString()
        {
            return "PurchaseReceipt(" + Sku + ")";
        }
    }

    public sealed class GetProductDataResponse
    {
        public Dictionary<string, ProductData> ProductDataMap { get; set; }
        public List<string> UnavailableSkus { get; set; }
    }

    public sealed class PurchaseResponse
    {
        public string Status { get; set; }
        public PurchaseReceipt PurchaseReceipt { get; set; }
    }

    public sealed class GetPurchaseUpdatesResponse
    {
    }

    public sealed class GetUserDataResponse
    {
    }
}
