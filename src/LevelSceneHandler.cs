/*
 * Shows the level map as a vertical scroll of markers laid out in cycles of 18 fixed positions,
 * each cycle 20 units higher. Entering flattens every package's levels into one list, selects a
 * current package and level if none is set, centres the scroll on that level and places markers. A
 * pool of marker objects is reassigned to a window of up to 30 levels around the view, both on
 * entry and as the scroll moves. The background cross-fades per block of 40 levels, and clicking a
 * level unlocks it, makes it current and queues a popup that can start play.
 */
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using JsonFx.Json;
using P31RestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LevelSceneHandler : MonoBehaviour , IGameScene, IHandlerBase
{

    [SerializeField]
    private Camera cam;
    [SerializeField]
    private UnityEngine.GameObject curtain;

    /// <summary>
    /// Marker objects set in the inspector; their count is the pool CoUpdateLevel draws from when
    /// filling its window.
    /// </summary>
    public List<GameObject> objLevels = new List<GameObject>();
    public List<GameObject> levelLines = new List<GameObject>();
    private List<Data.Level> levels = new List<Data.Level>();
    /// <summary>
    /// Maps a level index to the marker showing it; keys outside the current window are taken back
    /// by Recycle.
    /// </summary>
    private Dictionary<int, LevelHandler> levelItems = new Dictionary<int, LevelHandler>();
    /// <summary>
    /// One cycle of marker positions: level i uses entry i % 18 raised by padY × (i / 18), so level
    /// 20 sits at the third entry, 20 units higher.
    /// </summary>
    private readonly Vector3[] levelPositions = new Vector3[]
    {
        new Vector3(-2.47f , 3.13f , -2f),
        new Vector3(0.1f , 4.36f , -2f),
        new Vector3(3.04f , 5.09f , -2f),
        new Vector3(3.64f , 7.36f , -2f),
        new Vector3(0.73f , 7.85f , -2f),
        new Vector3(-2.47f , 7.57f , -2f),
        new Vector3(-3.78f , 9.52f , -2f),
        new Vector3(-1.19f , 10.65f , -2f),
        new Vector3(1.95f , 10.93f , -2f),
        new Vector3(3.36f , 12.65f , -2f),
        new Vector3(0.4f , 13.51f , -2f),
        new Vector3(-2.68f , 14.24f , -2f),
        new Vector3(-3.88f , 16.32f , -2f),
        new Vector3(-0.93f , 16.67f , -2f),
        new Vector3(2.16f , 16f , -2f),
        new Vector3(3.94f , 17.6f , -2f),
        new Vector3(1.68f , 19.15f , -2f),
        new Vector3(-1.37f , 20.07f , -2f)
    };

    public void Awake()
    {
        for(int i = 0, count = objLevels.Count; i < count; ++i)
        {
            // Keys -1, -2, … lie below any window start, so the first CoUpdateLevel hands every
            // marker to the recycler.
            levelItems.Add((i + 1) * (-1), objLevels[i].GetComponent<LevelHandler>());
        }
    }

    /// <summary>
    /// True while entering or refreshing; OnScroll ignores changes until CoUpdateLevel clears it.
    /// </summary>
    private bool isEnter = true;
    public void DoDataExchange()
    {

    }

    public void OnEnterScene(object param)
    {
        Scene.ClearHistory();
        levelCurtain.SetActive(false);

        SetLevels();

        // Selection runs only when no package is set; an already chosen package keeps its current
        // level.
        if (DataContainer<Data.Root>.Data.currentPackage == null)
        {
            SetCurrentPackage();

            if (DataContainer<Data.Root>.Data.currentLevel == null)
            {
                SetCurrentLevel();
            }
        }

        // -1 matches no pack index, so ChangeBG sets the background at once without a fade.
        prevPackIndex = -1;
        isEnter = true;

        int viewLevel = DataContainer<Data.Root>.Data.currentLevel.levelNumber;
        ChangeBG(viewLevel);

        // World height of the level lowered by 10; the next line turns it into a 0–1 scroll value
        // that places the level near the middle of the visible area.
        float p = levelPositions[viewLevel % countForCycle].y + (padY * (viewLevel / countForCycle) - 10);
        scroll.Value = (p - (scroll.VisibleAreaLength - padY) * 0.5f) / (scroll.ContentLength - scroll.VisibleAreaLength);
        StartCoroutine(CoUpdateLevel(viewLevel, true));

        ShowDailyPopup();

        Scene.ShowOverlay("SettingOverlay", null);
    }

    public void OnLeaveScene()
    {
        levelCurtain.SetActive(false);
        Scene.CloseOverlay("SettingOverlay");
    }

    private void ShowDailyPopup()
    {
        // No daily popup until the fifth level of the first package is cleared.
        if (!DataContainer<Data.Root>.Data.packages[0].levels[4].record.isClear)
            return;

        // Stops for good once the stored seven-value string is all ones.
        string rewardInfo = PlayerPrefs.GetString("REWARD", "0,0,0,0,0,0,0");
        if (rewardInfo == "1,1,1,1,1,1,1")
            return;

        string savedDate = PlayerPrefs.GetString("REWARD_TIME", "NONE");
        if(savedDate.Equals("NONE"))
        {
            Scene.QueuePopup("DailyPopup", null, (result) => { });
        } else
        {
            // Formatting to a date string and parsing again drops the time of day, so the gap
            // counts calendar days; any saved day before today queues the popup.
            savedDate = DateTime.Parse(savedDate).ToString("yyyy/MM/dd");
            TimeSpan gap = DateTime.Today - DateTime.Parse(savedDate);

            if (gap.Days > 0)
            {
                Scene.QueuePopup("DailyPopup", null, (result) => { });
            }
        }
    }

    private void SetCurrentPackage()
    {
        Data.Package package = null;
        // Keeps the last unlocked package found, not the first.
        for (int i = 0, count = DataContainer<Data.Root>.Data.packages.Length ; i < count ; ++i)
        {
            if (!DataContainer<Data.Root>.Data.packages[i].record.locked)
                package = DataContainer<Data.Root>.Data.packages[i];
        }
        Debugger.Assert(package != null);
        DataContainer<Data.Root>.Data.currentPackage = package;
    }

    private void SetCurrentLevel()
    {
        if (DataContainer<Data.Root>.Data.currentPackage == null)
        {
            SetCurrentPackage();
        }

        // The last unlocked level wins, and its num field is used as the index into levels; with
        // none unlocked the index stays 0.
        int levelNumber = 0;
        for (int i = 0  ; i < DataContainer<Data.Root>.Data.currentPackage.levels.Length ; ++i)
        {
            if (!DataContainer<Data.Root>.Data.currentPackage.levels[i].record.locked)
                levelNumber = DataContainer<Data.Root>.Data.currentPackage.levels[i].num;
        }
        DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.currentPackage.levels[levelNumber];
        Debugger.Assert(DataContainer<Data.Root>.Data.currentLevel != null);
    }

    private void SetLevels()
    {
        // Built once; Refresh clears the list to force a rebuild.
        if(levels.Count > 0)
        {
            return;
        }
        int count = 0;
        for (int i = 0; i < DataContainer<Data.Root>.Data.packages.Length; i++)
        {
            // A cleared package unlocks the next one and its first level, saving both, before that
            // package's levels are appended.
            if(i > 0 && DataContainer<Data.Root>.Data.packages[i-1].record.isClear &&
                    DataContainer<Data.Root>.Data.packages[i].record.locked)
            {
                DataContainer<Data.Root>.Data.packages[i].record.locked = false;
                DataContainer<Data.Root>.Data.packages[i].SaveContext();
                
                DataContainer<Data.Root>.Data.packages[i].levels[0].record.locked = false;
                DataContainer<Data.Root>.Data.packages[i].levels[0].SaveContext();
            }
            levels.AddRange(DataContainer<Data.Root>.Data.packages[i].levels);
            count += DataContainer<Data.Root>.Data.packages[i].levels.Length;

        }

        scroll.VisibleAreaLength = BunnyBannerAnchor.GetScreenSize().y;
        // Content ends 9 units above the last marker's height; with 100 levels the last uses entry
        // 99 % 18 = 9 raised by 20 × 5 = 100.
        scroll.ContentLength = levelPositions[(levels.Count - 1) % countForCycle].y 
            + padY * ((levels.Count - 1) / countForCycle) + 9;

        comingsoon.transform.localPosition =
            new Vector3(0, scroll.ContentLength - 4, -5);
    }

    /// <summary>
    /// Pulls out every marker whose key lies outside [start, end) so it can be reused for a level now
    /// in range.
    /// </summary>
    private List<LevelHandler> Recycle(int start, int end)
    {
        List<LevelHandler> recycler = new List<LevelHandler>();
        List<int> keys = new List<int>(levelItems.Keys);
        for (int i = 0, count = keys.Count; i < count; ++i)
        {
            // Half-open test: keys below start or at or beyond end leave the window, matching
            // CoUpdateLevel's loop.
            if (keys[i] < start || end <= keys[i])
            {
                recycler.Add(levelItems[keys[i]]);
                levelItems.Remove(keys[i]);
            }
        }
        return recycler;
    }

    const int countForCycle = 18;
    const float padY = 20;
    private IEnumerator CoUpdateLevel(int viewLevel, bool isRefresh)
    {
        // With 100 levels and viewLevel 5, start 0 and end 20 widen to end 30; with viewLevel 95,
        // start 80 and end 110 overflow by 10, so start moves to 70 and end clamps to 100.
        int start = Mathf.Max(viewLevel - 15, 0);
        int end = Mathf.Min(viewLevel + 15, levels.Count);
        end = (end - start) < 30 ? end + (30 - (end - start)) : end;
        if (0 < end - levels.Count)
        {
            start = (start - (end - levels.Count) > 0) ? start - (end - levels.Count) : 0;
            end = levels.Count;
        }

        int count = 0;
        int totalCount = levels.Count;
        List<LevelHandler> recycler = Recycle(start, end);
        for (int i = start; i < end; ++i)
        {
            // A missing level takes the front recycled marker, its cycle position and fresh data;
            // markers already in place are reloaded only when isRefresh is set.
            if (!levelItems.ContainsKey(i))
            {
                recycler[0].transform.localPosition =
                    levelPositions[i % countForCycle]
                    + new Vector3(0, padY * (i / countForCycle), 0);
                recycler[0].transform.localScale = new Vector3(1, 1, 1);
                // Package index is (i + 10) / 20: levels 0–9 map to package 0, levels 10–29 to
                // package 1.
                recycler[0].SetData(DataContainer<Data.Root>.Data.packages[(i + 10) / 20], levels[i], totalCount);
                levelItems.Add(i, recycler[0]);
                recycler.RemoveAt(0);
            }
            else if (isRefresh)
            {
                levelItems[i].SetData(DataContainer<Data.Root>.Data.packages[(i + 10) / 20], levels[i], totalCount);
            }
            count++;
        }

        // The three path-line objects stack one cycle apart from the cycle holding start; a
        // 30-level window never spans more than three cycles of 18.
        int cycleCount = start / countForCycle;
        Vector3 linePosition = levelPositions[0];
        linePosition.x = 0;
        linePosition.y = 2.5f + padY * cycleCount;
        linePosition.z = linePosition.z + 0.2f;
        for (int i = 0; i < 3; i++)
        {
            levelLines[i].transform.localPosition = linePosition;
            linePosition.y += padY;
        }
        // Cleared before the yield, so it is already false when StartCoroutine returns.
        isEnter = false;
        yield return new WaitForEndOfFrame();
    }

    private void OnScroll()
    {
        if (isEnter == true)
            return;

        // Any change updates the markers, but only a change above 0.0001 hides the setting
        // overlay.
        float gap = Math.Abs(prevScrollValue - scroll.Value);
        if (prevScrollValue != scroll.Value)
        {
            if (gap > 0.0001f)
            {
                Scene.SendMessage<SettingOverlayHandler>("HideOverlay");
            }
            // Estimates the level at mid-screen from the content offset as a fraction of
            // ContentLength - 6, scaled to the level count and capped at it.
            int viewLevel = Mathf.Min( (int)((scroll.contentContainer.transform.localPosition.y + scroll.VisibleAreaLength * 0.5f) / (scroll.ContentLength - 6) * levels.Count), levels.Count);

            ChangeBG(viewLevel);

            StartCoroutine(CoUpdateLevel(viewLevel, false));
            prevScrollValue = scroll.Value;
        }
    }
    private float prevScrollValue;
    private int prevPackIndex;

    private void ChangeBG(int viewLevel)
    {
        // Levels 0–29 give index 0, 30–69 give 1, and so on; the sprite is this index modulo the
        // number of Director sprite names.
        int packIndex = (viewLevel + 10) / 40;
        if (prevPackIndex == packIndex)
        {
            return;
        }

        // Stops any fade still running on bg2 before its colour is reset.
        HOTween.Kill(bg2);

        if (prevPackIndex == -1)
        {
            bg1.color = new Color(1, 1, 1, 0);
            bg2.spriteName = Director.spriteNames[packIndex % Director.spriteNames.Length];
            bg2.color = new Color(1, 1, 1, 1);
        }
        else
        {
            // bg1 shows the previous background fully while bg2 takes the new sprite and fades in
            // over one second on top.
            bg1.spriteName = Director.spriteNames[prevPackIndex % Director.spriteNames.Length];
            bg1.color = new Color(1, 1, 1, 1);
            bg2.spriteName = Director.spriteNames[packIndex % Director.spriteNames.Length];
            bg2.color = new Color(1, 1, 1, 0);
            HOTween.To(bg2, 1, "color", new Color(1, 1, 1, 1));
        }

        prevPackIndex = packIndex;
    }
    public tk2dUIScrollableArea scroll;
    public GameObject levelCurtain;
    public GameObject comingsoon;
    public GameObject curScrollPos;
    public tk2dSprite bg1;
    public tk2dSprite bg2;
    /// <summary>
    /// Unlocks and saves the package and level if locked, then makes both current and queues the
    /// ready popup.
    /// </summary>
    public void OnClickLevel(Data.Package clickpackage, Data.Level clicklevel)
    {
        if (clickpackage.record.locked)
        {
            clickpackage.record.locked = false;
            clickpackage.SaveContext();
        }

        if (clicklevel.record.locked)
        {
            clicklevel.record.locked = false;
            clicklevel.SaveContext();
        }

        DataContainer<Data.Root>.Data.currentPackage = clickpackage;
        DataContainer<Data.Root>.Data.currentLevel = clicklevel;
        ReadyPopup(clicklevel);
    }

    public void Refresh()
    {
        // Rebuilds the level list and chooses the current package and level anew from lock state,
        // replacing any previous selection.
        Director.InitLevelNumber();
        levels.Clear();
        SetLevels();
        SetCurrentPackage();
        SetCurrentLevel();

        isEnter = true;

        int viewLevel = DataContainer<Data.Root>.Data.currentLevel.levelNumber;
        float p = levelPositions[viewLevel % countForCycle].y + (padY * (viewLevel / countForCycle) - 10);
        scroll.Value = (p - (scroll.VisibleAreaLength - padY) * 0.5f) / (scroll.ContentLength - scroll.VisibleAreaLength);
        StartCoroutine(CoUpdateLevel(DataContainer<Data.Root>.Data.currentLevel.levelNumber, true));
    }

    private void ReadyPopup(Data.Level currentLevel)
    {
        Scene.QueuePopup("ReadyPopup", currentLevel, (_parm) =>
        {
            Dictionary<string, object> param = (Dictionary<string,object>)_parm;

            // The popup result is a dictionary; when isPlay is true the same dictionary is cleared
            // and reused as the PlayScene parameter.
            if((bool)param["isPlay"])
            {
                param.Clear();
                param.Add("isEdit", false);
                Scene.ChangeTo("PlayScene", param);
            }

            // The map re-centres on the level and reloads markers after the popup closes, whether
            // or not play started.
            int viewLevel = currentLevel.levelNumber;
            float p = levelPositions[viewLevel % countForCycle].y + (padY * (viewLevel / countForCycle) - 10);
            scroll.Value = (p - (scroll.VisibleAreaLength - padY) * 0.5f) / (scroll.ContentLength - scroll.VisibleAreaLength);
            StartCoroutine(CoUpdateLevel(currentLevel.levelNumber, true));
        });
    }

    private void OnEscape()
    {
        // While the level curtain shows, escape does nothing; otherwise an exit popup is queued
        // and a QUIT result closes the application.
        if (levelCurtain.activeSelf)
        {
            return;
        }
        Scene.QueuePopup("ExitPopup", null, result =>
        {
            if ((ExitPopupHandler.EXIT_RESULT)result == ExitPopupHandler.EXIT_RESULT.QUIT)
            {
                NativeInterface.ApplicationQuit();
            }
        });
    }
}
