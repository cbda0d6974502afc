/*
 * Asks the player to confirm quitting and closes with an EXIT_RESULT for the caller: QUIT from the
 * OK button, STAY from the close button or escape.
 */
using UnityEngine;
using PriveLio;
using TMPro;

public class ExitPopupHandler : MonoBehaviour, IPopupWnd
{
	public enum EXIT_RESULT
	{
		STAY,
		QUIT,
	}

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

        Scene.ClosePopup( "ExitPopup", EXIT_RESULT.STAY );
	}
	private void OnClickOk()
	{
        BMSoundHelper.Play("common_button");

        Scene.ClosePopup( "ExitPopup", EXIT_RESULT.QUIT );
	}
	private void OnEscape()
	{
        // Escape closes without the button sound and always means stay.
        Scene.ClosePopup( "ExitPopup", EXIT_RESULT.STAY );
	}
}
