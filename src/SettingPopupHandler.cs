/*
 * Drives the settings popup and its pause variant. OnEnterPopup picks one of two layouts from the
 * string form of its param, moves the BGM and SFX toggles, sets the title, refreshes the icons,
 * and shows the privacy policy entry only when PriveLio.Platform.IsEU() returns true. The BGM, SFX
 * and notice handlers flip a flag and end with SetBtn, so the icons always match the new state.
 * Retry, back, close and escape close the popup and pass a PAUSE_RESULT that tells the caller what
 * to do next.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class SettingPopupHandler : MonoBehaviour, IPopupWnd
{
	public void DoDataExchange()
	{
	}

	[SerializeField]
	Camera cam;

	[SerializeField]
	private GameObject curtain;

	public GameObject pauseContents;
	public GameObject settingContents;

	public GameObject bgm;
	public GameObject sfx;
	public GameObject privacypolicy;

	public tk2dSprite bgmIcon;
	public tk2dSprite sfxIcon;
	public tk2dSprite noticeIcon;

	public TMPro.TextMeshPro title;

	List<GameObject> items = new List<GameObject>();

	// IPopupWnd implementation
	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");

		// Only a param whose ToString gives exactly "Pause" selects the pause layout; anything
		// else gets the settings layout, and a null param throws here.
		if(param.ToString() == "Pause")
		{
			// In the pause layout the two toggles sit mirrored at x = ±1.91; the settings layout
			// moves them to 0 and -2.7.
			bgm.transform.localPosition = new Vector3(1.91f, 2.28f, -1);
			sfx.transform.localPosition = new Vector3(-1.91f, 2.28f, -1);
			pauseContents.SetActive(true);
			settingContents.SetActive(false);

			title.text = "Pause";
		}
		else
		{
			bgm.transform.localPosition = new Vector3(0f, 2.28f, -1);
			sfx.transform.localPosition = new Vector3(-2.7f, 2.28f, -1);
			pauseContents.SetActive(false);
			settingContents.SetActive(true);

			title.text = "Settings";
		}

		SetBtn();
		privacypolicy.SetActive(PriveLio.Platform.IsEU());
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}

	void OnClickSettingBgm() {
		BMSoundHelper.EnableBGM = !BMSoundHelper.EnableBGM;
		// The Director call comes after the flag is flipped, so it runs with the new value.
		SingletonMonoBehaviour<Director>.Instance.BGMSetting();
		BMSoundHelper.Play("common_button");
		SetBtn();
	}

	void OnClickSettingSfx() {
		BMSoundHelper.EnableSFX = !BMSoundHelper.EnableSFX;
		BMSoundHelper.Play("common_button");
		SetBtn();
	}

	void OnClickSettingNotice() {
		BMSoundHelper.Play("common_button");
		// The notice flag is flipped and saved first, so the alarm branch below acts on the stored
		// value.
		DataContainer<Data.Root>.Data.userdata.record.notice = !DataContainer<Data.Root>.Data.userdata.record.notice;
		DataContainer<Data.Root>.Data.userdata.SaveContext();

		if(DataContainer<Data.Root>.Data.userdata.record.notice)
		{
			BunnyPopAlarm.RegisterAlarm();
		}
		else
		{
			BunnyPopAlarm.AllUnRegister();
		}
	
		SetBtn();
	}

	void OnClickRetry() {
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("SettingPopup", PAUSE_RESULT.RETRY);
	}

	void OnClickBack() {
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("SettingPopup", PAUSE_RESULT.QUIT);
	}

	void OnClickRate()
	{
		BMSoundHelper.Play("common_button");
		DataContainer<Data.Root>.Data.userdata.record.isOpendReview = true;
		DataContainer<Data.Root>.Data.userdata.SaveContext();
		PriveLio.Store.UncleBill.OpenStore(null, true);
	}

	void OnClickFeedBack()
	{
		BMSoundHelper.Play("common_button");
		Director.SendFeedback();
	}

	void OnClickPrivacyPolice()
	{
		Director.ShowPrivacyPolicyNotice();
	}

	void OnClickClose() {
		BMSoundHelper.Play("common_button");
		Scene.ClosePopup("SettingPopup", PAUSE_RESULT.STAY);
	}

	/// <summary>
	/// Reads only the current flags, so it can be called after any change to resync all three
	/// icons.
	/// </summary>
	void SetBtn()
	{
		bgmIcon.spriteName = BMSoundHelper.EnableBGM? "icon_bgm_on" : "icon_bgm_off";
		sfxIcon.spriteName = BMSoundHelper.EnableSFX? "icon_sfx_on" : "icon_sfx_off";
		noticeIcon.spriteName = DataContainer<Data.Root>.Data.userdata.record.notice? "icon_noti_on" : "icon_noti_off";
	}

	void OnEscape() {
		Scene.ClosePopup("SettingPopup", PAUSE_RESULT.STAY);
	}

	/// <summary>
	/// Close and escape pass STAY, retry passes RETRY, and back passes QUIT.
	/// </summary>
	public enum PAUSE_RESULT { STAY, RETRY, QUIT }
}
