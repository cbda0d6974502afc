/*
 * Shows progress toward a 20-star box. SetStarBox takes the stars counted by StarCount and
 * subtracts those already recorded as used. It writes that balance as text and fills the progress
 * bar with the remainder modulo 20.
 */
using UnityEngine;
using PriveLio.E2DForm;
using Holoville.HOTween;

public class StarBoxPopupHandler : MonoBehaviour, IPopupWnd
{
	public void DoDataExchange()
	{
	}

	[SerializeField]
	Camera cam;

	[SerializeField]
	private GameObject curtain;

	public tk2dProgress starProgress;
	public TMPro.TextMeshPro starText;

	// IPopupWnd implementation
	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");
		SetStarBox();
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}

	void SetStarBox()
	{
		int starbox = DataContainer<Data.Root>.Data.userdata.record.useStarCount;
		int starcount = DataContainer<Data.Root>.Data.StarCount() - starbox;
		starText.text = string.Format("{0:#,##0}/20", starcount);
		// For example, a balance of 47 shows the text "47/20" while the bar shows 47 % 20 = 7,
		// which is 35 percent.
		starProgress.Percent = ((starcount%20) / 20f) * 100f;
	}

	void OnClickClose() {
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("StarBoxPopup");
	}

	void OnEscape() {
		Scene.ClosePopup("StarBoxPopup");
	}
}
