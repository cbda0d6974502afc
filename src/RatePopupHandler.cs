/*
 * Asks for a store rating. OK calls UncleBill.OpenStore, then closes this popup and shows the
 * thank-you popup, which marks the review as done. Close and escape dismiss it without that mark.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Store;
using TMPro;

public class RatePopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private tk2dCamera cam;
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

    private void OnClickOk()
    {
        BMSoundHelper.Play("common_button");
        UncleBill.OpenStore(null, true);
        Scene.ClosePopup("RatePopup");
        Scene.ShowPopup("HavingFunCompletePopup");
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("common_button");

        Scene.ClosePopup("RatePopup");
    }

    private void OnEscape()
    {
        Scene.ClosePopup("RatePopup");
    }
}
