/*
 * Plays an opening sound when the popup appears and a closing sound when it leaves. The close
 * button, the OK button and escape each close the popup by its registered name "AlertPopup"; only
 * the two buttons also play the click sound.
 */
using UnityEngine;
using PriveLio;
using DataBuilder;


public class AlertPopupHandler : MonoBehaviour, IPopupWnd
{
    public enum EXIT_RESULT
    {
        STAY,
        RETRY,
        QUIT
    };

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

    private void OnClickClose()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("AlertPopup");
    }

    private void OnClickOk()
    {
        BMSoundHelper.Play("common_button");
        Scene.ClosePopup("AlertPopup");
    }

    private void OnEscape()
    {
        Scene.ClosePopup("AlertPopup");
    }
}
