/*
 * Offers to send feedback by mail. Sending calls Director.SendFeedback and replaces this popup
 * with the thank-you popup; close and escape just dismiss it.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class FeedBackPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    private void OnClickMail()
    {
        BMSoundHelper.Play("common_button");
        Director.SendFeedback();
        
        // Closed before the next popup is shown, so the completion popup opens in its place.
        Scene.ClosePopup("FeedBackPopup");
        Scene.ShowPopup("HavingFunCompletePopup");
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("FeedBackPopup");
    }

    private void OnEscape()
    {
        Scene.ClosePopup("FeedBackPopup");
    }
}
