/*
 * Lets the player pay 150 coins for the option offered here. It closes with true once paid and
 * false on close or escape; this handler only takes the coins, so the caller acts on the result.
 * With too few coins, the coin store opens on top, and a wallet callback refreshes the coin label
 * meanwhile.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class MoreBubblesPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    public TextMeshPro coinCount;

    int itemPrice = 150;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
        SetText();

        // Paired with the removal in OnLeavePopup, so only one handler is registered per opening.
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
        if (Wallet.GetItemCount("coin") < itemPrice)
        {
            Scene.ShowPopup("StorePopup", null, (close) => { });
        }
        else
        {
            Wallet.Use("coin", itemPrice);

            Scene.ClosePopup("MoreBubblesPopup", true);
        }
    }

    void OnClickClose()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("MoreBubblesPopup", false);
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

        // Same thresholds as the item store: 10,000 and up uses 4.0, 1,000 and up uses 4.7, and
        // anything lower uses 5.6.
        if (count >= 10000)
            coinCount.fontSize = 4.0f;
        else if (count >= 1000)
            coinCount.fontSize = 4.7f;
        else
            coinCount.fontSize = 5.6f;
    }

    void OnEscape()
    {
        Scene.ClosePopup("MoreBubblesPopup", false);
    }
}
