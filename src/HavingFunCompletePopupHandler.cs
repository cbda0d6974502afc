/*
 * Final thank-you popup, reached after rating or sending feedback. Opening it records in the saved
 * user data that the review prompt has been used; it closes on button or escape.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class HavingFunCompletePopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
        // Saved immediately, so the flag is stored even if the popup is never closed.
        DataContainer<Data.Root>.Data.userdata.record.isOpendReview = true;
        DataContainer<Data.Root>.Data.userdata.SaveContext();
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("HavingFunCompletePopup");
    }

    private void OnEscape()
    {
        Scene.ClosePopup("HavingFunCompletePopup");
    }
}
