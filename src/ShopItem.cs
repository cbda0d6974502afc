using System;
using PriveLio;

/// <summary>
/// One entry of the shop catalogue: what it costs (a store price ID for cash items) and the
/// packages of inventory items it grants.
/// </summary>
[Serializable]
public class ShopItem
{
    /// <summary>
    /// A number of one inventory item granted by a shop item; a negative count means infinite.
    /// </summary>
    [Serializable]
    public class Package
    {
        public string itemId;
        public int count;

        public bool IsInfinite
        {
            get { return count < 0; }
        }

        /// <summary>
        /// The wallet's entry for this package's item, or null when the wallet holds none.
        /// </summary>
        public InventoryItem GetItem()
        {
            return Wallet.Get(itemId);
        }
    }

    public string id;
    public PriceType priceType = PriceType.Cash;
    public Price[] prices = new Price[0];
    // price is the catalogue's display price; serverPrice is the one the store reported.
    public string price = "";
    public string serverPrice = "";
    public Package[] rewards = new Package[0];
    // Set when the store reports the price ID unavailable; such an item can't be bought.
    public bool disabled;

    public bool IsCashPrice()
    {
        return priceType == PriceType.Cash;
    }

    public string GetPriceID()
    {
        return (prices != null && prices.Length > 0) ? prices[0].priceID : null;
    }

    public void SetServerPrice(string value)
    {
        serverPrice = value;
    }
}
