/*
 * Brief ribbon at level start that shows the mission, its icon and the target count, then closes
 * itself after one second with no input handling. It expects a dictionary holding a Level under
 * "level" and an int under "target".
 */
using UnityEngine;
using PriveLio;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using Data;

public class ReadyRibbonPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    public TextMeshPro mission;
    public TextMeshPro count;
    public tk2dSprite icon;

    public GameObject spinner;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object _param)
    {
        // The casts and lookups throw if the parameter is not this dictionary, a key is missing,
        // or a value has another type; "target" must be a boxed int, not a long or a float.
        Dictionary<string, object> param = (Dictionary<string, object>)_param;
        Level level = (Level)param["level"];
        int targetCount = (int)param["target"];

        if (level.isSpinner)
        {
            mission.text = "Save a Mom Duck!";
            icon.spriteName = "icon_momduck";
            spinner.SetActive(true);
        }
        else if (level.rubberDuckCount > 0)
        {
            mission.text = "Save Rubber Ducks!";
            icon.spriteName = "icon_duck";
            spinner.SetActive(false);
        }
        else
        {
            mission.text = "Pop All Bubbles!";
            icon.spriteName = "icon_bubbles";
            spinner.SetActive(false);
        }

        count.text = targetCount.ToString();

        BMSoundHelper.Play("play_ready");

        StartCoroutine(CoReadyRibbonPopupAnimation());
    }

    public void OnLeavePopup()
    {

    }

    IEnumerator CoReadyRibbonPopupAnimation()
    {
        yield return new WaitForSeconds(1.0f);
        Scene.ClosePopup("ReadyRibbonPopup");
    }
}
