/*
 * Offers more moves when a level runs out. Paying 150 coins closes with ADDFIVEMOVE, a watched
 * video closes with ADDTHREEMOVE, and No or escape closes with STOP. While open it subscribes to
 * Wallet.itemChangedCallback, so the coin label follows purchases made in the store popup.
 * OnLeavePopup removes that handler, and the two calls must stay paired.
 */
using UnityEngine;
using PriveLio;
using DataBuilder;
using TMPro;


public class ContinuePopupHandler : MonoBehaviour, IPopupWnd
{
    public enum CONTINUEPOPUP_RESULT
    {
        ADDFIVEMOVE,
        ADDTHREEMOVE,
        STOP
    }

    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;
    public TextMeshPro coinCount;
    public GameObject watchAndPlay;
    int itemPrice = 150;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_outofmoves");

        // param must be a boxed int. The video option is offered only when it is 0 and a video can
        // be shown.
        int playCount = (int)param;
        
        SetText();
        if (playCount == 0)
        {
            if (RewardVideoAd.IsPossibleToShowVideo())
            {
                watchAndPlay.gameObject.SetActive(true);
                DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Show");
            }
            else
            {
                watchAndPlay.gameObject.SetActive(false);
                DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Hide");
            }
            
        }
        else
        {
            watchAndPlay.gameObject.SetActive(false);

        }
        Wallet.itemChangedCallback += OnChangedItem;
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
        Wallet.itemChangedCallback -= OnChangedItem;
    }

    private void OnClickOK()
    {
        BMSoundHelper.Play("common_button");
        // With too few coins the store opens and this popup stays open, so the player can buy
        // coins and tap again.
        if (Wallet.GetItemCount("coin") >= itemPrice)
        {
            Wallet.Use("coin", itemPrice, null);
        }
        else
        {
            OnClickStore();
            return;

        }

        Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.ADDFIVEMOVE);
    }

    private void OnClickWatchAndPlay()
    {
        BMSoundHelper.Play("common_button");

        // A missing connection or a cancelled video leaves this popup open; only a watched video
        // closes it.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Scene.ShowPopup("AlertPopup");
            DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Fail");
        }
        else
        {
            Scene.Lock();
            DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Impression");
            RewardVideoAd.ShowVideo((result) =>
            {
                Scene.Unlock();
                if (result)
                {
                    DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Receive");
                    Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.ADDTHREEMOVE);
                }
                else
                {
                    DWATTHelper.logEvent("RewardAds", "ContinuePopup", "Cancel");
                }
            });
        }
    }

    private void OnClickNo()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.STOP);
    }

    private void OnClickStore()
    {
        BMSoundHelper.Play("common_button");
        Scene.ShowPopup("StorePopup", null, (close) =>
        {
        });
    }

    private void OnChangedItem(InventoryItem item, int count)
    {
        SetText();
    }

    /// <summary>
    /// Shrinks the font as the formatted number grows: 12,345 uses 4, 1,500 uses 4.7 and 999 uses
    /// 5.6.
    /// </summary>
    private void SetText()
    {
        int coin = Wallet.GetItemCount("coin");
        coinCount.text = string.Format("{0:#,##0}", coin);
        if (coin >= 10000)
        {
            coinCount.fontSize = 4f;
        }
        else if (coin >= 1000)
        {
            coinCount.fontSize = 4.7f;
        }
        else
            coinCount.fontSize = 5.6f;
    }

    private void OnEscape()
    {
        Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.STOP);
    }
}
