/*
 * Sells a three-pack of one booster item for coins. The BubbleItems value passed in picks the
 * name, description, icon, price and wallet key. Buying takes the price, adds three of the item
 * and closes with true; closing or escape returns false. With too few coins, the coin store opens
 * on top, and a wallet change callback keeps the coin label current while the player tops up.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class ItemStorePopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    public TextMeshPro itemName;
    public TextMeshPro text;
    public TextMeshPro coinCount;
    public TextMeshPro price;
    public tk2dSprite icon;

    /// <summary>
    /// The item, price and wallet key persist between openings; a BubbleItems value that matches no
    /// branch keeps the values from the previous opening.
    /// </summary>
    BubbleItems item;
    int itemPrice;
    string storeItemName = "rainbow";
    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
        item = (BubbleItems)param;
        SetText();

        if (item == BubbleItems.Bomb)
        {
            itemName.text= "Bomb";
            text.text = "Removes everything\nin a radius of 2!";
            itemPrice = 150;
            icon.spriteName = "img_bomb";
            storeItemName = "bomb";
        }
        else if (item == BubbleItems.Rainbow)
        {
            itemName.text = "Rainbow";
            text.text = "Can be matched\nwith any bubbles!";
            itemPrice = 100;
            icon.spriteName = "img_rainbow";
            storeItemName = "rainbow";
        }
        else if (item == BubbleItems.Lightning)
        {
            itemName.text = "Lightning";
            text.text = "Removes a row of\neverything!";
            itemPrice = 150;
            icon.spriteName = "img_lightning";
            storeItemName = "lightning";
        }
        else if (item == BubbleItems.Rocket)
        {
            itemName.text = "Rocket";
            text.text = "Removes everything\nin its way!";
            itemPrice = 200;
            icon.spriteName = "img_rocket";
            storeItemName = "rocket";
        }
        price.text = "" + itemPrice;
        // Subscribed here and removed in OnLeavePopup; the two must stay paired, or each opening
        // adds another handler.
        PriveLio.Wallet.itemChangedCallback += OnChangedItem;
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
        PriveLio.Wallet.itemChangedCallback -= OnChangedItem;
    }

    void OnClickItem()
    {
        BMSoundHelper.Play("common_button");
        // With too few coins, this popup stays open and the coin store opens above it, so the
        // player can buy again here after topping up.
        if (Wallet.GetItemCount("coin") < itemPrice)
        {
            Scene.ShowPopup("StorePopup", null, (close) => { });
        }
        else
        {
            // Prices: rainbow 100, bomb and lightning 150, rocket 200, each for three items.
            Wallet.Gain(storeItemName, 3);
            Wallet.Use("coin", itemPrice);
            DWATTHelper.logEvent("Buy_Item", storeItemName, "3");
            Scene.ClosePopup("ItemStorePopup", true);
        }
    }

    void OnClickClose()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("ItemStorePopup", false);
    }

    void OnClickStore()
    {
        BMSoundHelper.Play("common_button");
        Scene.ShowPopup("StorePopup", null, (close) => { });
    }

    void OnChangedItem(PriveLio.InventoryItem item, int count)
    {
        SetText();
    }

    void SetText()
    {
        int count = Wallet.GetItemCount("coin");
        coinCount.text = string.Format("{0:#,##0}", count);
        
        // The font shrinks as the number grows: 9,999 uses 4.7, and 10,000 drops to 4.0.
        if (count >= 10000)
            coinCount.fontSize = 4.0f;
        else if (count >= 1000)
            coinCount.fontSize = 4.7f;
        else
            coinCount.fontSize = 5.6f;


    }

    void OnEscape()
    {
        Scene.ClosePopup("ItemStorePopup", false);
    }
}
