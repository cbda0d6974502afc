/*
 * Shows the level-failed popup for the Data.Level passed in, titled with the one-based level
 * number and a mission line chosen by level type. From the rocket unlock level on, it swaps in an
 * ad-backed retry button when a reward video can be shown, and logs whether that button was
 * offered. Every exit closes with a FAILPOPUP_RESULT: STOP, RETRY, or ADDROCKET after a watched
 * video.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Localize;
using TMPro;

public class FailPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    public TextMeshPro title;
    public TextMeshPro mission;
    public GameObject btnRetry;
    public GameObject btnRetry2;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
        Data.Level level = (Data.Level)param;
        title.text = "Level " + (level.levelNumber + 1);
        
        // The checks run in order, so a spinner level shows the mom duck mission even if it also
        // has rubber ducks.
        if (level.isSpinner)
        {
            mission.text = "Save a Mom Duck";
            mission.fontSize = 7.4f;
        }
            
        else if (level.rubberDuckCount > 0)
        {
            mission.text = "Save Rubber Ducks";
            mission.fontSize = 6.8f;
        }
        else
        {
            mission.text = "Pop All Bubbles";
            mission.fontSize = 8f;
        }

        // Levels are zero-based: an unlock value of 5 gives 4 here, so the ad option appears from
        // the level titled "Level 5" on.
        int rocketUnlockStage = Director.unlockRocketItem - 1;

        if (level.levelNumber >= rocketUnlockStage)
        {
            if (RewardVideoAd.IsPossibleToShowVideo())
            {
                btnRetry.SetActive(false);
                btnRetry2.SetActive(true);
                DWATTHelper.logEvent("RewardAds", "FailPopup", "Show");
            }
            else
            {
                btnRetry.SetActive(true);
                btnRetry2.SetActive(false);
                DWATTHelper.logEvent("RewardAds", "FailPopup", "Hide");
            }
            
        }
        else
        {
            btnRetry.SetActive(true);
            btnRetry2.SetActive(false);
        }
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    private void OnClickRetry()
    {
        BMSoundHelper.Play("common_button");

        if (Scene.IsPopupOpen("FailPopup"))
            Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.RETRY);
    }

    private void OnClickRetry2()
    {
        BMSoundHelper.Play("common_button");
        
        // With no connection, the ad is skipped and the player gets an ordinary retry, logged as a
        // failure.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DWATTHelper.logEvent("RewardAds", "FailPopup", "Fail");

            if (Scene.IsPopupOpen("FailPopup"))
                Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.RETRY);
        }
        else
        {
            // The scene stays locked while the video plays and is unlocked first thing in the
            // callback, whatever the result.
            Scene.Lock();
            DWATTHelper.logEvent("RewardAds", "FailPopup", "Impression");

            RewardVideoAd.ShowVideo((result) =>
            {
                Scene.Unlock();

                // Only a completed video gives ADDROCKET; a cancelled or failed one falls back to
                // a plain retry. The open check stops a late callback from closing a popup that is
                // already closed.
                if (result)
                {
                    DWATTHelper.logEvent("RewardAds", "FailPopup", "Receive");
                    if (Scene.IsPopupOpen("FailPopup"))
                        Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.ADDROCKET);
                }
                else
                {
                    DWATTHelper.logEvent("RewardAds", "FailPopup", "Cancel");
                    if (Scene.IsPopupOpen("FailPopup"))
                        Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.RETRY);
                }
            });
        }

    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("common_button");

        if (Scene.IsPopupOpen("FailPopup"))
            Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.STOP);
    }

    private void OnEscape()
    {
        if (Scene.IsPopupOpen("FailPopup"))
            Scene.ClosePopup("FailPopup", FAILPOPUP_RESULT.STOP);
    }
}
