using System;
using JsonFx.Json;
using PriveLio;
using PriveLio.Store;
using UnityEngine;

/// <summary>
/// The shop catalogue on the platform object. On Awake it reads the catalogue from Resources
/// "ShopCatalogue" when none is set, becomes Context.UncleBill, creates and loads the wallet and
/// starts the store, so the wallet is ready before any screen reads it.
/// </summary>
public class UncleBillContext : MonoBehaviour
{
    private class Catalogue
    {
        public InventoryItem[] inventoryItems;
        public ShopItem[] shopItems;
    }

    public InventoryItem[] inventoryItems = new InventoryItem[0];
    public ShopItem[] shopItems = new ShopItem[0];

    // Set when the store reports no purchasable product; cash purchases are then refused.
    [NonSerialized]
    public bool cashPurchaseDisabled = false;

    void Awake()
    {
        if (inventoryItems.Length == 0 && shopItems.Length == 0)
        {
            LoadCatalogue();
        }

        Context.UncleBill = this;

        // current is assigned before Load so the events raised while loading reach listeners.
        Wallet.current = new WalletInstance(this);
        Wallet.current.Load();

        StoreService.Initialize();
    }

    void LoadCatalogue()
    {
        var asset = Resources.Load("ShopCatalogue") as TextAsset;
        if (asset == null)
        {
            Debug.LogError("UncleBillContext : ShopCatalogue not found");
            return;
        }

        var catalogue = JsonReader.Deserialize<Catalogue>(asset.text);
        inventoryItems = catalogue.inventoryItems ?? new InventoryItem[0];
        shopItems = catalogue.shopItems ?? new ShopItem[0];
    }

    // Items bought with coins are not saved by their popups, so the wallet is saved when the
    // application pauses or quits and when this context goes away.
    void OnApplicationPause(bool pause)
    {
        if (pause && Wallet.IsValid())
            Wallet.Save();
    }

    void OnApplicationQuit()
    {
        if (Wallet.IsValid())
            Wallet.Save();
    }

    void OnDestroy()
    {
        if (Context.UncleBill == this)
        {
            Wallet.current = null;
            Context.UncleBill = null;
        }
    }

    public ShopItem GetShopItemByID(string id)
    {
        return Array.Find(shopItems, item => item.id == id);
    }

    public ShopItem GetShopItemByPriceID(string priceID)
    {
        return Array.Find(shopItems, item => item.GetPriceID() == priceID);
    }

    public InventoryItem GetInventoryItemByID(string id)
    {
        return Array.Find(inventoryItems, item => item.id == id);
    }
}
