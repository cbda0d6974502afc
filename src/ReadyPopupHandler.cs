/*
 * Pre-level popup showing the level number, mission and earned stars for the Data.Level passed in.
 * It closes with a dictionary whose "isPlay" entry tells the caller whether to start the level.
 * Play is ignored until OnDidEnterPopup has run; close and escape work at once.
 */
using UnityEngine;
using PriveLio;
using TMPro;
using System.Collections.Generic;
using Data;

public class ReadyPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    public GameObject[] stars;
    public TextMeshPro mission;
    public TextMeshPro levelNumber;

    private bool isClickable;

    Level level;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
        level = (Level)param;
        // Reset on each opening, so pressing play before OnDidEnterPopup cannot start the level.
        isClickable = false;
        levelNumber.text = "Level " + (level.levelNumber + 1);

        if (level.isSpinner)
        {
            mission.text = "Save a Mom Duck";
            mission.fontSize = 8.0f;
        }
        else if (level.rubberDuckCount > 0)
        {
            mission.text = "Save Rubber Ducks";
            mission.fontSize = 6.8f;
        }
        else
        {
            mission.text = "Pop All Bubbles";
            mission.fontSize = 8.0f;
        }

        // The first starCount stars are lit. With three star objects and a record of 2, stars 0
        // and 1 show and star 2 is hidden; a count above the array length lights them all.
        for (int i = 0; i < stars.Length; i++)
        {
            if (i < level.record.starCount)
                stars[i].SetActive(true);
            else
                stars[i].SetActive(false);
        }
    }

    public void OnDidEnterPopup()
    {
        isClickable = true;
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    private void OnClickPlay()
    {
        if (isClickable == false)
            return;

        BMSoundHelper.Play("common_button");

        // The results are keyed by string, so callers must read "isPlay" with the same spelling.
        var results = new Dictionary<string, object>();
        results.Add("isPlay", true);

        Scene.ClosePopup("ReadyPopup", results);
        
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("common_button");

        var results = new Dictionary<string, object>();
        results.Add("isPlay", false);

        Scene.ClosePopup("ReadyPopup", results);
    }

    private void OnEscape()
    {
        var results = new Dictionary<string, object>();
        results.Add("isPlay", false);

        Scene.ClosePopup("ReadyPopup", results);
    }
}
