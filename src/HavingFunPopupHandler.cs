/*
 * Asks whether the player enjoys the game and routes the answer: review leads to the rate popup,
 * mail to the feedback popup, and close or escape ends the flow. Each route closes this popup
 * before opening the next.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class HavingFunPopupHandler : MonoBehaviour, IPopupWnd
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

    private void OnClickReview()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("HavingFunPopup");
        Scene.ShowPopup("RatePopup");
    }

    private void OnClickMail()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("HavingFunPopup");
        Scene.ShowPopup("FeedBackPopup");
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("HavingFunPopup");
    }

    private void OnEscape()
    {
        Scene.ClosePopup("HavingFunPopup");
    }
}
