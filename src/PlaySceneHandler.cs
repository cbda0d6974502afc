/*
 * Runs the play scene around a PuzzleCtrl. On entry it subscribes to the controller's events and
 * the static Wallet item callback, loads the current level from the shared data root, and places
 * the walls, board, top and bottom bars from the screen size before handing the resulting bounds
 * to the controller. The item buttons check unlock and game state, then either use an owned item
 * or open a store popup and act on a purchase. Clear and fail events update and save level
 * records, log through DWATTHelper, and queue clear, continue or fail popups whose results replay
 * the level, advance to the next level or package, or change scene. A static flag pairs each stage
 * start event with at most one end event.
 */
using PriveLio;
using Data;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Scene handler whose public fields are wired in the Unity inspector. Every handler added in
/// OnEnterScene is removed in OnLeaveScene.
/// </summary>
public class PlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    [SerializeField]
    private Camera cam;

    [SerializeField]
    private GameObject curtain;

    /// <summary>
    /// Static, so it is shared by every instance and outlives the scene object. DwattStart sets it
    /// and DwattEnd clears it, so endStageEvent is sent at most once per startStageEvent.
    /// </summary>
    private static bool isProgressLevel = false;

    public PuzzleCtrl puzzleCtrl;
    public tk2dBaseSprite[] uiSprites;
    public TextMeshPro[] uiTexts;

    public GameObject leftLine;
    public GameObject rightLine;
    public GameObject topLine;
    public GameObject bottomLine;
    public GameObject boardLine;

    public TextMeshPro remainCount;
    public AnimateRemain aniRemainCount;

    public Item bomb;
    public Item lightning;
    public Item rainbow;
    public Item rocket;
    public GameObject bottom;
    public GameObject button;
    public GameObject buttonBG;
    public TextMeshPro tapToSkip;
    public tk2dSprite moveLeft;
    public Animator bubbleDropAnimator;
    public Animator rocketAnimator;
    public Animator clearAnimator;
    public GameObject firework;

    public GameObject board;
    public GameObject top;
    public AnchorPosition emptyArea;
    public GameObject boxTutorialPosition;

    public BoxCollider playTouchArea;

    public tk2dSprite bg;

    public tk2dBaseSprite leftLineBg;
    public tk2dBaseSprite rightLineBg;

    /// <summary>
    /// LoadLevel resets this to true, so after each load the first ShowUI call fades the UI in.
    /// HideUI and ShowUI only act when the state actually flips.
    /// </summary>
    private bool isHideUI = true;

    private bool isVaildOpenExitPopup = true;

    Level currentlevel;
    /// <summary>
    /// Set from the scene parameters. In edit mode every item is unlocked, records and tutorials
    /// are skipped, and exits return to EditScene.
    /// </summary>
    bool isEdit;

    bool isPlay;
    float playTime;

    /// <summary>
    /// Counts OnClickBallChange calls since the last LoadLevel. DwattEnd logs it.
    /// </summary>
    int ballChangeCount;

    /// <summary>
    /// GameStart sets all four flags. CoShowTutorial clears a step's flag the first time that step
    /// runs, so steps 1 to 4 show at most once per GameStart.
    /// </summary>
    private bool isShowTutorialStep1;
    private bool isShowTutorialStep2;
    private bool isShowTutorialStep3;
    private bool isShowTutorialStep4;

    /// <summary>
    /// The UI fade currently running. AnimateUI kills it before building a new one, so two fades
    /// never tween the same colors at once.
    /// </summary>
    Sequence seq;

    /// <summary>
    /// Step numbers passed to ShowTutorial. Only steps 1 to 4 are gated by the flags above; any
    /// other step, such as Item_Rainbow or the 5 used after an unlock, can show again each time it
    /// is requested.
    /// </summary>
    public static class TutorialType
    {
        public const int Match_Drop = 1;
        public const int Bomb_Bomb = 2;
        public const int Rocket_Combo = 3;
        public const int Rocket_Rocket = 4;
        public const int Item_Rainbow = 6;
    }

    private void Update()
    {
        if (isPlay)
        {
            playTime += Time.deltaTime;
        }
    }

    public void DoDataExchange()
    {
        // Picks a cell scale that fits the screen. The scale starts from the width; if 16 rows of
        // 0.866 × scale would exceed the screen height minus 4, it is recomputed from the height
        // using Coordinate.height. Example: a screen 9 wide and 14 tall with Coordinate.width 9
        // gives scale 1. Since 13.856 > 10, the height branch runs, and with Coordinate.height 16
        // the scale becomes 10 / 13.856 ≈ 0.72.
        Vector2 screenSize = BunnyBannerAnchor.GetScreenSize();

        float scale = screenSize.x / (Coordinate.width);
        if (scale * 0.866f * 16 > screenSize.y - 4)
        {
            scale = (screenSize.y - 4) / (0.866f * Coordinate.height);
        }
        // LoadLevel reads sizeX and sizeY for every bound and offset, so they must be set before a
        // level is laid out.
        Coordinate.sizeX = 1 * scale;
        Coordinate.sizeY = 0.866f * scale;

        // The side walls sit half the grid width either side of their parent's origin.
        leftLine.transform.localPosition = Vector3.left * (Coordinate.sizeX * Coordinate.width / 2);
        rightLine.transform.localPosition = Vector3.right * (Coordinate.sizeX * Coordinate.width / 2);

        // Width-to-height ratio bands. A 3:4 screen (0.75) takes the first branch, which shrinks
        // the bomb's parent to 0.8 and lowers the button. A 9:16 screen (0.5625) takes the last
        // branch, with the largest background offset.
        float ratio = screenSize.x / screenSize.y;

        if (ratio >= 0.65f)
        {
            button.transform.localPosition = new Vector3(0, -0.4f, 0);
            bomb.transform.parent.localScale = 0.8f * Vector3.one;
            buttonBG.transform.localPosition = new Vector3(0, 1.98f, 2f);
        }
        else if (ratio >= 0.6f)
        {
            button.transform.localPosition = new Vector3(0, -0.3f, 0);
            bomb.transform.parent.localScale = Vector3.one;
            buttonBG.transform.localPosition = new Vector3(0, 2.28f, 2f);
        }
        else
        {
            button.transform.localPosition = new Vector3(0, 0, 0);
            bomb.transform.parent.localScale = Vector3.one;
            buttonBG.transform.localPosition = new Vector3(0, 2.88f, 2f);
        }
    }

    public void Init()
    {
        // Init always reads the level from the data root, so callers that move to another level
        // assign Data.currentLevel first and then call Init.
        currentlevel = DataContainer<Data.Root>.Data.currentLevel;

        // The background changes every 40 levels, shifted by 10. levelNumber 29 gives 39 / 40 = 0
        // and levelNumber 30 gives 1. The index wraps modulo the sprite name count.
        var backId = (currentlevel.levelNumber + 10) / 40;
        bg.spriteName = Director.spriteNames[backId % Director.spriteNames.Length];

        // LoadLevel does not set the move text, so it is filled in here from the level's move
        // count.
        LoadLevel(false);

        remainCount.text = "" + currentlevel.boardCondition.moveCount;
    }

    public void OnEnterScene(object param)
    {
        // The parameter must be a Dictionary holding a bool under "isEdit", or the casts throw.
        Dictionary<string, object> parameters = (Dictionary<string, object>)param;

        isEdit = (bool)parameters["isEdit"];

        // In edit mode the unlock flags are set before Init. CheckUnlockItem's edit branch returns
        // before it reads currentlevel, which Init has not assigned yet.
        if (isEdit)
        {
            CheckUnlockItem();
        }

        // Each subscription here has a matching removal in OnLeaveScene. A handler added without
        // its removal would keep the controller, or the static Wallet callback, calling this
        // handler after the scene is left.
        puzzleCtrl.onPuzzleClearStart += OnClearStart;
        puzzleCtrl.onPuzzleClear += OnClear;
        puzzleCtrl.onPuzzleFail += OnFail;
        puzzleCtrl.onRemainCount += OnRemainCount;
        puzzleCtrl.onMoveLeft += OnMoveLeft;
        puzzleCtrl.onClearRemainCount += OnClearRemainCount;
        puzzleCtrl.onPuzzleReady += OnPuzzleReady;
        puzzleCtrl.onItemReset += SetItemActive;
        puzzleCtrl.onBombReset += SetBombActive;
        puzzleCtrl.onUseItem += OnUseItem;
        puzzleCtrl.onBoosterBomb += OnBoosterBomb;
        puzzleCtrl.onBoosterRocket += OnBoosterRocket;
        puzzleCtrl.onClearAnimation += OnClearAnimation;

        Wallet.itemChangedCallback += OnChangedItem;

        // Init runs after the subscriptions, so anything puzzleCtrl raises while loading reaches
        // these handlers.
        Init();
    }

    public void OnLeaveScene()
    {
        puzzleCtrl.onPuzzleClearStart -= OnClearStart;
        puzzleCtrl.onPuzzleClear -= OnClear;
        puzzleCtrl.onPuzzleFail -= OnFail;
        puzzleCtrl.onRemainCount -= OnRemainCount;
        puzzleCtrl.onMoveLeft -= OnMoveLeft;
        puzzleCtrl.onClearRemainCount -= OnClearRemainCount;
        puzzleCtrl.onPuzzleReady -= OnPuzzleReady;
        puzzleCtrl.onItemReset -= SetItemActive;
        puzzleCtrl.onBombReset -= SetBombActive;
        puzzleCtrl.onUseItem -= OnUseItem;
        puzzleCtrl.onBoosterBomb -= OnBoosterBomb;
        puzzleCtrl.onBoosterRocket -= OnBoosterRocket;
        puzzleCtrl.onClearAnimation -= OnClearAnimation;

        Wallet.itemChangedCallback -= OnChangedItem;

        Director.Instance.BGMSetting();
    }

    private Bounds GetRenderBound(GameObject go)
    {
        Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
        {
            bounds.Encapsulate(r.bounds);
        }

        return bounds;
    }

    private void OnClickItemCancel()
    {
        BMSoundHelper.Play("common_button");

        puzzleCtrl.ItemCancel();
    }

    private void OnClickBallChange()
    {
        // Counted here, so ball changes triggered by the "switch" tutorial are included too.
        ballChangeCount++;

        puzzleCtrl.BallChange();
    }

    /// <summary>
    /// The guards run in order: bomb unlocked, game in PLAY, shooter idle. A bomb bubble already on
    /// the board is fired with BallBomb(false), and the first such use clears the one-time record
    /// flag and saves it. Otherwise a wallet bomb is used, or the store opens. The store callback
    /// casts its result to bool and does not recheck the guards when the popup closes.
    /// </summary>
    private void OnClickBomb()
    {
        if (!puzzleCtrl.isUnlockBomb)
        {
            return;
        }
        else if (puzzleCtrl.State != GAMESTATE.PLAY)
        {
            return;
        }
        else if (puzzleCtrl.shooterState != ShooterState.Stay)
        {
            return;
        }
        else
        {
            BMSoundHelper.Play("item_bomb");

            // The first-use record is cleared and saved before the Bomb_Bomb tutorial, which is
            // step 2 and gated by its own flag.
            if (puzzleCtrl.hasBombBubble)
            {
                puzzleCtrl.BallBomb(false);

                if (DataContainer<Data.Root>.Data.userdata.record.isFirstBombBooster)
                {
                    DataContainer<Data.Root>.Data.userdata.record.isFirstBombBooster = false;
                    DataContainer<Data.Root>.Data.userdata.SaveContext();
                }
                ShowTutorial(TutorialType.Bomb_Bomb);
            }
            else if (Wallet.GetItemCount("bomb") > 0)
            {
                puzzleCtrl.BallBomb(true);
            }
            else
            {
                Scene.QueuePopup("ItemStorePopup", BubbleItems.Bomb, new Action<object>((object isBuy) =>
                {
                    if ((bool)isBuy)
                    {
                        puzzleCtrl.BallBomb(true);
                    }
                }));
            }
        }
    }

    private void OnClickLightning()
    {
        // Same guards as the bomb, plus the click is ignored while lightning is already the
        // current item.
        if (!puzzleCtrl.isUnlockLightning)
        {
            return;
        }
        else if (puzzleCtrl.State != GAMESTATE.PLAY)
        {
            return;
        }
        else if (puzzleCtrl.shooterState != ShooterState.Stay)
        {
            return;
        }
        else if (IsActive(BubbleType.Lightning))
        {
            return;
        }
        else
        {
            BMSoundHelper.Play("item_lightning");

            // levelNumber 18 takes the BallLightning(true) path even with no lightning in the
            // wallet.
            if (currentlevel.levelNumber == 18 || Wallet.GetItemCount("lightning") > 0)
            {
                puzzleCtrl.BallLightning(true);
            }
            else
            {
                Scene.QueuePopup("ItemStorePopup", BubbleItems.Lightning, new Action<object>((object isBuy) =>
                {
                    if ((bool)isBuy)
                    {
                        puzzleCtrl.BallLightning(true);
                    }
                }));
            }
        }
    }

    private void OnClickRainbow()
    {
        // Same guards as lightning, but for the rainbow item.
        if (!puzzleCtrl.isUnlockRainbow)
        {
            return;
        }
        else if (puzzleCtrl.State != GAMESTATE.PLAY)
        {
            return;
        }
        else if (puzzleCtrl.shooterState != ShooterState.Stay)
        {
            return;
        }
        else if (IsActive(BubbleType.Rainbow))
        {
            return;
        }
        else
        {
            BMSoundHelper.Play("item_rainbow");

            // levelNumber is zero-based while unlock thresholds are compared with levelNumber + 1.
            // With unlockRainbowItem 30 this matches levelNumber 29, the level where the rainbow
            // unlocks, and there it needs no wallet item.
            if (currentlevel.levelNumber == Director.unlockRainbowItem - 1 || Wallet.GetItemCount("rainbow") > 0)
            {
                puzzleCtrl.BallRainbow(true);

            }
            else
            {
                Scene.QueuePopup("ItemStorePopup", BubbleItems.Rainbow, new Action<object>((object isBuy) =>
                {
                    if ((bool)isBuy)
                    {
                        puzzleCtrl.BallRainbow(true);
                    }
                }));
            }
        }
    }

    private void OnClickRocket()
    {
        // Mirrors OnClickBomb: a rocket bubble on the board is used first and clears the one-time
        // rocket record flag, then a wallet rocket is tried, then the store.
        if (!puzzleCtrl.isUnlockRocket)
        {
            return;
        }
        else if (puzzleCtrl.State != GAMESTATE.PLAY)
        {
            return;
        }
        else if (puzzleCtrl.shooterState != ShooterState.Stay)
        {
            return;
        }
        else
        {
            BMSoundHelper.Play("item_rocket");

            if (puzzleCtrl.hasRocketBubble)
            {
                puzzleCtrl.BallRocket(false);

                if (DataContainer<Data.Root>.Data.userdata.record.isFirstRocketBooster)
                {
                    DataContainer<Data.Root>.Data.userdata.record.isFirstRocketBooster = false;
                    DataContainer<Data.Root>.Data.userdata.SaveContext();
                }
                ShowTutorial(TutorialType.Rocket_Rocket);
            }
            else if (Wallet.GetItemCount("rocket") > 0)
            {
                puzzleCtrl.BallRocket(true);
            }
            else
            {
                Scene.QueuePopup("ItemStorePopup", BubbleItems.Rocket, new Action<object>((object isBuy) =>
                {
                    if ((bool)isBuy)
                    {
                        puzzleCtrl.BallRocket(true);
                    }
                }));
            }
        }
    }

    private void OnClickPause()
    {
        // Pause opens only when the shooter is idle, the game is in PLAY and the pump equals
        // idlePump.
        if (puzzleCtrl.shooterState != ShooterState.Stay)
        {
            return;
        }
        else if (puzzleCtrl.State != GAMESTATE.PLAY)
        {
            return;
        }
        else if (puzzleCtrl.Pump != puzzleCtrl.idlePump)
        {
            return;
        }

        BMSoundHelper.Play("common_button");

        ShowPausePopup();
    }

    /// <summary>
    /// Only the four item types can be active, and only when the controller's current item type
    /// equals the enum's integer value. Every other type returns false.
    /// </summary>
    bool IsActive(BubbleType type)
    {
        switch (type)
        {
            case BubbleType.Bomb:
            case BubbleType.Lightning:
            case BubbleType.Rainbow:
            case BubbleType.Rocket:
                if (puzzleCtrl.CurrentItemType() == (int)type)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            default:
                return false;
        }
    }

    /// <summary>
    /// An item unlocks once the displayed level (levelNumber + 1) reaches its Director threshold.
    /// With unlockBombItem 5, levelNumber 3 gives 4 &lt; 5, so locked, and levelNumber 4 gives 5,
    /// so unlocked. Lightning is locked on spinner levels whatever the level number.
    /// </summary>
    void CheckUnlockItem()
    {
        if (isEdit)
        {
            puzzleCtrl.isUnlockBomb = true;
            puzzleCtrl.isUnlockLightning = true;
            puzzleCtrl.isUnlockRainbow = true;
            puzzleCtrl.isUnlockRocket = true;
            return;
        }

        if (currentlevel.levelNumber + 1 < Director.unlockBombItem)
        {
            puzzleCtrl.isUnlockBomb = false;
        }
        else
        {
            puzzleCtrl.isUnlockBomb = true;
        }

        if (currentlevel.isSpinner)
        {
            puzzleCtrl.isUnlockLightning = false;
        }
        else if (currentlevel.levelNumber + 1 < Director.unlockLightningItem)
        {
            puzzleCtrl.isUnlockLightning = false;
        }
        else
        {
            puzzleCtrl.isUnlockLightning = true;
        }

        if (currentlevel.levelNumber + 1 < Director.unlockRainbowItem)
        {
            puzzleCtrl.isUnlockRainbow = false;
        }
        else
        {
            puzzleCtrl.isUnlockRainbow = true;
        }

        if (currentlevel.levelNumber + 1 < Director.unlockRocketItem)
        {
            puzzleCtrl.isUnlockRocket = false;
        }
        else
        {
            puzzleCtrl.isUnlockRocket = true;
        }
    }

    /// <summary>
    /// Handles onBombReset. The controller supplies the active state, and the unlock flag and
    /// wallet count come from current state.
    /// </summary>
    void SetBombActive(bool isActive)
    {
        bomb.SetItemActive(isActive, puzzleCtrl.isUnlockBomb, false, Wallet.GetItemCount("bomb"));
    }

    /// <summary>
    /// Rebuilds all four buttons from the controller and the wallet. LoadLevel, onItemReset and
    /// every wallet change call it. The arguments are active, unlocked, a flag true only on that
    /// item's unlock level, and the owned count. The currently selected item shows as inactive, and
    /// a bomb or rocket bubble on the board switches that button to its booster look.
    /// </summary>
    void SetItemActive()
    {
        if (puzzleCtrl.isUnlockBomb)
        {
            if (IsActive(BubbleType.Bomb))
            {
                bomb.SetItemActive(false, true, false, Wallet.GetItemCount("bomb"));
            }
            else if (puzzleCtrl.hasBombBubble)
            {
                bomb.SetBooster();
            }
            else
            {
                bomb.SetItemActive(true, true, false, Wallet.GetItemCount("bomb"));
            }
        }
        else
        {
            bomb.SetItemActive(false, false, false, Wallet.GetItemCount("bomb"));
        }

        // Spinner levels hide lightning, so rainbow moves to a different x. The else branch
        // restores both, because the same objects carry over between levels.
        if (puzzleCtrl.isSpinner)
        {
            rainbow.transform.localPosition = new Vector3(0.685f, 0.04f, 0);
            lightning.gameObject.SetActive(false);
        }
        else
        {
            lightning.gameObject.SetActive(true);
            rainbow.transform.localPosition = new Vector3(-0.37f, 0.04f, 0);

            if (puzzleCtrl.isUnlockLightning)
            {
                if (IsActive(BubbleType.Lightning))
                {
                    lightning.SetItemActive(false, true, currentlevel.levelNumber == Director.unlockLightningItem - 1, Wallet.GetItemCount("lightning"));
                }
                else
                {
                    lightning.SetItemActive(true, true, currentlevel.levelNumber == Director.unlockLightningItem - 1, Wallet.GetItemCount("lightning"));
                }
            }
            else
            {
                lightning.SetItemActive(false, false, currentlevel.levelNumber == Director.unlockLightningItem - 1, Wallet.GetItemCount("lightning"));
            }
        }



        if (puzzleCtrl.isUnlockRainbow)
        {
            if (IsActive(BubbleType.Rainbow))
            {
                rainbow.SetItemActive(false, true, currentlevel.levelNumber == Director.unlockRainbowItem - 1, Wallet.GetItemCount("rainbow"));
            }
            else
            {
                rainbow.SetItemActive(true, true, currentlevel.levelNumber == Director.unlockRainbowItem - 1, Wallet.GetItemCount("rainbow"));
            }
        }
        else
        {
            rainbow.SetItemActive(false, false, currentlevel.levelNumber == Director.unlockRainbowItem - 1, Wallet.GetItemCount("rainbow"));
        }

        if (puzzleCtrl.isUnlockRocket)
        {
            if (IsActive(BubbleType.Rocket))
            {
                rocket.SetItemActive(false, true, false, Wallet.GetItemCount("rocket"));
            }
            else if (puzzleCtrl.hasRocketBubble)
            {
                rocket.SetBooster();
            }
            else
            {
                rocket.SetItemActive(true, true, false, Wallet.GetItemCount("rocket"));
            }
        }
        else
        {
            rocket.SetItemActive(false, false, false, Wallet.GetItemCount("rocket"));
        }
    }

    /// <summary>
    /// Handles onPuzzleClearStart: the controller hands over a continuation, and this coroutine
    /// calls it after the clear effects.
    /// </summary>
    void OnClearStart(Action callback)
    {
        StartCoroutine(CoClearStart(callback));
    }

    IEnumerator CoClearStart(Action callback)
    {
        clearAnimator.gameObject.SetActive(true);
        clearAnimator.Play("play");
        BMSoundHelper.Play("clear_bonustime");

        // The clear animation starts, the firework follows 0.4 s later, and the callback runs
        // after another 0.4 s, 0.8 s in all. A null callback is allowed.
        yield return new WaitForSeconds(0.4f); //대충 시간 맞춰주는 숫자

        firework.SetActive(true);

        yield return new WaitForSeconds(0.4f);

        if (callback != null)
        {
            callback.Invoke();
        }
    }

    void OnClear(ScoreInfo scoreInfo)
    {
        if (tapToSkip.gameObject.activeSelf)
        {
            Color color = new Color(1, 1, 1, 0);
            HOTween.To(tapToSkip, 0.5f, "color", color);
        }

        BMSoundHelper.StopBGM(0, true, 0.5f);

        // Read before isClear is set below, so this is true only on the level's first clear. It
        // controls the clear-popup flag, the analytics, and where MoveLevel sends the player.
        bool showRibbon = !currentlevel.record.isClear;

        if (!isEdit)
        {
            currentlevel.record.tryCount++;
            currentlevel.record.isClear = true;
            // Stars and best score only ever rise. With 2 stars stored, a 3-star clear stores 3
            // and a 1-star clear keeps 2.
            currentlevel.record.starCount = currentlevel.record.starCount < scoreInfo.star ? scoreInfo.star : currentlevel.record.starCount;
            currentlevel.record.bestScore = currentlevel.record.bestScore < scoreInfo.score ? scoreInfo.score : currentlevel.record.bestScore;
            currentlevel.SaveContext();

            // Unlocks the next level in the same package. Moving into another package is handled
            // in MoveLevel.
            Level nextLevel = LevelInfo.NextLevel(DataContainer<Data.Root>.Data.currentPackage, currentlevel);

            if (nextLevel != null)
            {
                nextLevel.record.locked = false;
                nextLevel.SaveContext();
            }
        }

        // The package counts as cleared when this is its last level. With 20 levels, num 19 gives
        // 20 >= 20.
        if (DataContainer<Data.Root>.Data.currentLevel.num + 1 >= DataContainer<Data.Root>.Data.currentPackage.levels.Length)
        {
            if (!DataContainer<Data.Root>.Data.currentPackage.record.isClear)
            {
                DataContainer<Data.Root>.Data.currentPackage.record.isClear = true;
                DataContainer<Data.Root>.Data.currentPackage.SaveContext();
            }
        }

        BMSoundHelper.Play("play_clear");

        // The clear popup is queued before the analytics below run.
        OnCloseClearRibbonPopup(showRibbon, scoreInfo);

        if (showRibbon)
        {
            string PlayCount = "";

            // The ratio of tries to good tries, left empty when there are no good tries to avoid
            // dividing by zero. 6 tries and 2 good tries give "3".
            if (currentlevel.record.goodTryCount > 0)
            {
                PlayCount = (((float)currentlevel.record.tryCount) / ((float)(currentlevel.record.goodTryCount))).ToString();
            }

            DWATTHelper.logEvent("ClearState", string.Format("{0}", currentlevel.levelNumber + 1), PlayCount, puzzleCtrl.RemainCount.ToString(), puzzleCtrl.MoveCount.ToString(), scoreInfo.score.ToString());

            if (currentlevel.record.continueImpCount > 0)
            {
                // Clicks divided by impressions, logged only when there was at least one
                // impression.
                float ContinueRate = ((currentlevel.record.continueClickCount * 1f) / (currentlevel.record.continueImpCount * 1f));
                DWATTHelper.logEvent("ContinueRate", string.Format("{0}", currentlevel.levelNumber + 1), ContinueRate);
            }
        }

        // Logged only when no continue was taken this run. With MoveCount 12 and a move budget of
        // 30: 12 / 30 × 100 = 40, so the value is 101 - 40 = 61.
        if (puzzleCtrl.tryCount == 0)
        {
            float clearRatio = 101f - (puzzleCtrl.MoveCount * 1f / currentlevel.boardCondition.moveCount * 1f * 100f);

            DWATTHelper.logEvent("LevelQuality", string.Format("{0}", currentlevel.levelNumber + 1), 1, clearRatio);
        }

        DwattEnd(true, scoreInfo.star);
    }

    void OnFail()
    {
        // The record updates and analytics run only while no continue has been taken, so a run
        // that fails again after continuing is counted once.
        BMSoundHelper.StopBGM(0, true, 0.5f);
        if (puzzleCtrl.tryCount == 0)
        {
            currentlevel.record.tryCount++;
            // A try counts as good when under 25% of the level's bubbles remain. 20 left of 100 is
            // 20%, which counts, and 30 left is not.
            if (puzzleCtrl.grid.GetRemainBubbles().Count * 1f / (currentlevel.bubbles.Length * 1f) * 100f < 25)
            {
                currentlevel.record.goodTryCount++;
            }

            currentlevel.SaveContext();

            int bundleCount = currentlevel.bubbles.Length;
            // Capped at the level's bubble count, so more remaining bubbles than the level started
            // with never show in bundleInfo, for example "100_20".
            int remainCount = Mathf.Min(puzzleCtrl.grid.GetRemainBubbles().Count, bundleCount);
            string bundleInfo = string.Format("{0}_{1}", bundleCount, remainCount);
            string missionInfo;

            // Spinner and rubber duck levels report their remaining missions. Other levels reuse
            // the bubble counts.
            if (currentlevel.isSpinner)
            {
                missionInfo = puzzleCtrl.missionCtrl.RemainMissionInfo();
            }
            else if (currentlevel.rubberDuckCount > 0)
            {
                missionInfo = puzzleCtrl.missionCtrl.RemainMissionInfo();
            }
            else
            {
                missionInfo = bundleInfo;
            }

            // The cleared percentage subtracted from 101, then negated. Clearing 80 of 100 bubbles
            // gives (101 - 80) × -1 = -21.
            float clearRatio = (101f - ((bundleCount - remainCount) * 1f / bundleCount * 1f * 100f))*-1;

            DWATTHelper.logEvent("FailState", string.Format("{0}", currentlevel.levelNumber + 1), bundleInfo, missionInfo, "MOVE");
            DWATTHelper.logEvent("LevelQuality", string.Format("{0}", currentlevel.levelNumber + 1), 0, clearRatio);
        }

        // The continue popup follows every failure, including failures after earlier continues.
        ShowContinuePopup();
    }

    void ShowContinuePopup()
    {
        // Counted when the popup is queued and saved at the end of this method. The click counts
        // raised inside the callback are stored only by a later SaveContext on this level, such as
        // the next failure's.
        currentlevel.record.continueImpCount++;

        Scene.QueuePopup("ContinuePopup", puzzleCtrl.tryCount,
            new Action<object>((object result) =>
        {
            // STOP ends the run. ADDFIVEMOVE grants 5 moves, and any other result grants 3. Each
            // accepted continue raises puzzleCtrl.tryCount, which the popup receives next time.
            if ((ContinuePopupHandler.CONTINUEPOPUP_RESULT)result == ContinuePopupHandler.CONTINUEPOPUP_RESULT.STOP)
            {
                NoContinue();
            }
            else if ((ContinuePopupHandler.CONTINUEPOPUP_RESULT)result == ContinuePopupHandler.CONTINUEPOPUP_RESULT.ADDFIVEMOVE)
            {
                currentlevel.record.continueClickCount++;

                puzzleCtrl.tryCount++;
                Continue(5, true);
            }
            else
            {
                currentlevel.record.continueClickCount++;

                puzzleCtrl.tryCount++;
                Continue(3, false);
            }
        }));

        currentlevel.SaveContext();
    }

    void Continue(int addMoveCount, bool isBuy)
    {
        // Music is restored here because OnFail stopped it.
        Director.Instance.BGMSetting();

        if (addMoveCount == 10)
        {
            DWATTHelper.logEvent("Use_Item", "MoreBubbles", string.Format("Level_{0}", currentlevel.levelNumber + 1));
        }
        else if (isBuy)
        {
            // Continues bought through ADDFIVEMOVE log as "Continue" and the others as
            // "Continue_RewardAds".
            DWATTHelper.logEvent("Use_Item", "Continue", string.Format("Level_{0}", currentlevel.levelNumber + 1));
        }
        else
        {
            DWATTHelper.logEvent("Use_Item", "Continue_RewardAds", string.Format("Level_{0}", currentlevel.levelNumber + 1));
        }

        // The game resumes first, then the granted moves are added.
        puzzleCtrl.ContinueGame();
        puzzleCtrl.AddMove(addMoveCount);
    }

    void NoContinue()
    {
        // The fail popup's callback closes the stage event before it acts. ADDROCKET replays with
        // an extra rocket, RETRY replays plainly, and any other result leaves the scene.
        BMSoundHelper.Play("play_fail");

        isVaildOpenExitPopup = false;

        Scene.QueuePopup("FailPopup", currentlevel, new Action<object>((object result) =>
        {
            DwattEnd(false);

            FAILPOPUP_RESULT resultPopup = (FAILPOPUP_RESULT)result;

            if (resultPopup == FAILPOPUP_RESULT.ADDROCKET)
            {
                RePlay(true);
            }
            else if (resultPopup == FAILPOPUP_RESULT.RETRY)
            {
                RePlay(false);
            }
            else
            {
                if (isEdit)
                {
                    Scene.ChangeTo("EditScene", null);
                }
                else
                {
                    object[] param = new object[] { false, false };
                    Scene.ChangeTo("LevelScene", param);
                }
            }
        }));
    }

    /// <summary>
    /// Reloads the same currentlevel. The move text is reset here because LoadLevel does not write
    /// it.
    /// </summary>
    void RePlay(bool isAddRocket)
    {
        LoadLevel(isAddRocket);
        remainCount.text = "" + currentlevel.boardCondition.moveCount;
    }

    void LoadLevel(bool isAddRocket)
    {
        // Resets per-run state and the layout, and places the top, bottom and empty area 4 units
        // off position so OnPuzzleReady can slide them in.
        Director.Instance.BGMSetting();

        ballChangeCount = 0;

        isVaildOpenExitPopup = true;

        isHideUI = true;
        tapToSkip.gameObject.SetActive(false);

        emptyArea.gameObject.SetActive(true);
        // Caps the hidden strip above the board at 0.8. With emptyArea at y = -1.5 the strip is
        // 0.8 and the top sits 0.8 above the empty area. With y = -0.5 the strip is 0.5 and the
        // top stays at zero.
        if (Mathf.Abs(emptyArea.transform.localPosition.y) - 0.8f > 0)
        {
            puzzleCtrl.invisiableAreaY = 0.8f;
            top.transform.localPosition = emptyArea.transform.localPosition + Vector3.up * 0.8f;
        }
        else
        {
            puzzleCtrl.invisiableAreaY = -emptyArea.transform.localPosition.y;

            top.transform.localPosition = Vector3.zero;
        }

        Vector3 topPos = topLine.transform.position;
        // The board's first row is placed half a row below the top line.
        topPos.y = topPos.y - Coordinate.sizeY * (0.5f);

        board.transform.position = topPos;

        // Resetting the bottom bar here undoes the extra 4-unit drop from OnClearAnimation and the
        // offsets of earlier loads.
        bottom.transform.localPosition = Vector3.zero;

        // The bottom line is 14.7 rows below the origin, plus the hidden strip. With sizeY 0.866
        // and a 0.8 strip: -12.73 - 0.8 ≈ -13.53.
        Vector3 bottomPos = new Vector3(0, -Coordinate.sizeY * 14.7f - puzzleCtrl.invisiableAreaY, 0);
        bottomLine.transform.localPosition = bottomPos;

        boardLine.SetActive(false);

        // The side and top limits are inset half a cell from the walls. The bottom limit is the
        // bottom line itself.
        puzzleCtrl.minX = leftLine.transform.position.x + Coordinate.sizeX * (0.5f);
        puzzleCtrl.maxX = rightLine.transform.position.x - Coordinate.sizeX * (0.5f);

        puzzleCtrl.maxY = topLine.transform.position.y - Coordinate.sizeY * (0.5f);
        puzzleCtrl.minY = bottomLine.transform.position.y;

        // These 4-unit offsets must match the 4-unit tweens in OnPuzzleReady, or the bars end up
        // out of place after the intro.
        Vector3 tempVec = bottom.transform.position;
        tempVec.y -= 4f;
        bottom.transform.position = tempVec;

        tempVec = top.transform.position;
        tempVec.y += 4f;
        top.transform.position = tempVec;

        tempVec = emptyArea.transform.position;
        tempVec.y += 4f;
        emptyArea.transform.position = tempVec;

        // The controller loads only after every bound above has been assigned.
        puzzleCtrl.LoadLevel(currentlevel, isAddRocket);

        aniRemainCount.StopAnimation();
        remainCount.color = Color.white;
        remainCount.transform.localScale = Vector3.one;

        moveLeft.gameObject.SetActive(false);
        bubbleDropAnimator.gameObject.SetActive(false);
        rocketAnimator.gameObject.SetActive(false);
        clearAnimator.gameObject.SetActive(false);
        firework.SetActive(false);

        // Unlock flags come first because SetItemActive reads them.
        CheckUnlockItem();
        SetItemActive();

        // A stage start is logged on every load, replays included.
        DwattStart();
    }

    /// <summary>
    /// Runs when the ready ribbon popup closes. It arms steps 1 to 4 again and requests step 0,
    /// which has no flag.
    /// </summary>
    public void GameStart()
    {
        puzzleCtrl.GameStart();

        isShowTutorialStep1 = true;
        isShowTutorialStep2 = true;
        isShowTutorialStep3 = true;
        isShowTutorialStep4 = true;

        ShowTutorial(0);

        // The touch box is 20 units wide and spans from the top line down to the bottom line. Its
        // origin is at the top line with z zeroed, and its center is moved half its height
        // downward.
        float height = topLine.transform.position.y - bottomLine.transform.position.y;

        Vector3 tempVec = topLine.transform.position;
        tempVec.z = 0;

        playTouchArea.transform.position = tempVec;

        playTouchArea.size = new Vector3(20, height, 1);
        playTouchArea.center = new Vector3(0, -height * (0.5f), 0);
    }

    void OnPuzzleReady()
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("level", currentlevel);
        param.Add("target", puzzleCtrl.missionCtrl.targetCount);

        // Uses ShowPopup, not QueuePopup. Its close starts the game, while the three tweens bring
        // the bars back from LoadLevel's 4-unit offsets.
        Scene.ShowPopup("ReadyRibbonPopup", param, new Action<object>((object isClose) =>
        {
            GameStart();
        }));

        HOTween.To(emptyArea.transform, 0.5f, new TweenParms().Prop("position", emptyArea.transform.position + Vector3.down * 4));
        HOTween.To(top.transform, 0.5f, new TweenParms().Prop("position", top.transform.position + Vector3.down * 4));
        HOTween.To(bottom.transform, 0.5f, new TweenParms().Prop("position", bottom.transform.position + Vector3.up * 4));

        if (!currentlevel.isSpinner)
        {
            boardLine.SetActive(true);
        }
    }

    public void ShowTutorial(int step)
    {
        // A request made while a tutorial popup is open is dropped, not queued.
        if (Scene.IsPopupOpen("TutorialPopup"))
        {
            return;
        }

        StartCoroutine(CoShowTutorial(step));
    }

    IEnumerator CoShowTutorial(int step)
    {
        // The shooter state saved here is restored when the popup closes. For steps 1 to 4 the
        // first showing sets the shooter to None to block shooting. Later requests force Stay and
        // end without a popup.
        ShooterState tempShooterState = puzzleCtrl.shooterState;

        if (step == 1)
        {
            if (isShowTutorialStep1)
            {
                isShowTutorialStep1 = false;
                puzzleCtrl.shooterState = ShooterState.None;
            }
            else
            {
                puzzleCtrl.shooterState = ShooterState.Stay;
                yield break;
            }
        }
        else if (step == 2)
        {
            if (isShowTutorialStep2)
            {
                isShowTutorialStep2 = false;
                puzzleCtrl.shooterState = ShooterState.None;
            }
            else
            {
                puzzleCtrl.shooterState = ShooterState.Stay;
                yield break;
            }
        }
        else if (step == 3)
        {
            if (isShowTutorialStep3)
            {
                isShowTutorialStep3 = false;
                puzzleCtrl.shooterState = ShooterState.None;
            }
            else
            {
                puzzleCtrl.shooterState = ShooterState.Stay;
                yield break;
            }
        }
        else if (step == 4)
        {
            if (isShowTutorialStep4)
            {
                isShowTutorialStep4 = false;
                puzzleCtrl.shooterState = ShooterState.None;
            }
            else
            {
                puzzleCtrl.shooterState = ShooterState.Stay;
                yield break;
            }
        }

        // Looked up by displayed level and step. When there is no tutorial, or in edit mode, the
        // shooter is set to Stay.
        TutorialInfo.Tutorial tutorial = TutorialInfo.GetTutorial(currentlevel.levelNumber + 1, step);

        if (tutorial != null && !isEdit)
        {
            if (step == 1)
            {
                // The first-step tutorial waits 3 s while the shooter is still blocked.
                yield return new WaitForSeconds(3f);
            }

            // arrowType picks the objects the popup highlights. An unmatched type leaves targets
            // null.
            GameObject[] targets = null;

            if (tutorial.arrowType.Equals("guide"))
            {
                targets = new GameObject[1];

                targets[0] = puzzleCtrl.currentPosition;
            }
            else if (tutorial.arrowType.Equals("guide2"))
            {
                targets = new GameObject[1];

                targets[0] = leftLine.gameObject;
            }
            else if (tutorial.arrowType.Equals("shooter"))
            {
                targets = new GameObject[1];

                targets[0] = puzzleCtrl.currentPosition;
            }
            else if (tutorial.arrowType.Equals("point"))
            {
                targets = puzzleCtrl.GetGridPointsGameObject(tutorial.points).ToArray();
            }
            else if (tutorial.arrowType.Equals("switch"))
            {
                targets = new GameObject[1];

                targets[0] = boxTutorialPosition;
            }
            else if (tutorial.arrowType.Equals("bomb"))
            {
                targets = new GameObject[1];

                targets[0] = bomb.gameObject;
            }
            else if (tutorial.arrowType.Equals("lightning"))
            {
                targets = new GameObject[1];

                targets[0] = lightning.gameObject;
            }
            else if (tutorial.arrowType.Equals("rainbow"))
            {
                targets = new GameObject[1];

                targets[0] = rainbow.gameObject;
            }
            else if (tutorial.arrowType.Equals("rocket"))
            {
                targets = new GameObject[1];

                targets[0] = rocket.gameObject;
            }

            Scene.QueuePopup("TutorialPopup", new object[] { tutorial, cam, targets }, new Action<object>((object isOk) =>
            {
                // If the saved state was None, the shooter becomes Stay so play is not left
                // blocked.
                puzzleCtrl.shooterState = tempShooterState;

                if (tempShooterState != ShooterState.None && tempShooterState != ShooterState.Settup)
                {
                    Debug.LogError("error " + tempShooterState);
                }

                if (tempShooterState == ShooterState.None)
                {
                    puzzleCtrl.shooterState = ShooterState.Stay;
                }

                // A "switch" tutorial performs the ball change itself when closed.
                if (tutorial.arrowType.Equals("switch"))
                {
                    OnClickBallChange();
                }
                else
                {
                    // Step 0 on an item's unlock level grants 2 of that item once per user,
                    // guarded by a saved flag. It then selects the item with no wallet cost and
                    // chains step 5.
                    if (tutorial.num == Director.unlockRainbowItem && tutorial.step == 0)
                    {
                        if (!DataContainer<Data.Root>.Data.userdata.record.isUnlockRainbowItem)
                        {
                            Wallet.Gain("rainbow", 2, "UNLOCK");

                            DataContainer<Data.Root>.Data.userdata.record.isUnlockRainbowItem = true;
                            DataContainer<Data.Root>.Data.userdata.SaveContext();
                        }

                        puzzleCtrl.BallRainbow(false);

                        ShowTutorial(5);
                    }
                    else if (tutorial.num == Director.unlockLightningItem && tutorial.step == 0)
                    {
                        if (!DataContainer<Data.Root>.Data.userdata.record.isUnlockLightningItem)
                        {
                            Wallet.Gain("lightning", 2, "UNLOCK");

                            DataContainer<Data.Root>.Data.userdata.record.isUnlockLightningItem = true;
                            DataContainer<Data.Root>.Data.userdata.SaveContext();
                        }

                        puzzleCtrl.BallLightning(false);

                        ShowTutorial(5);
                    }
                }
            }));
        }
        else
        {
            puzzleCtrl.shooterState = ShooterState.Stay;
        }
    }

    void OnRemainCount(int count)
    {
        remainCount.text = "" + count;
    }

    /// <summary>
    /// At exactly 5 moves the banner plays once, and at 5 or fewer the counter turns red and
    /// pulses. Going from 6 to 5 triggers both, 4 only keeps it red, and anything above 5, such as
    /// after a continue, resets the counter.
    /// </summary>
    void OnMoveLeft(int count)
    {
        if (count == 5)
        {
            BMSoundHelper.Play("play_10move");
            StartCoroutine(CoMoveLeftAnimator());
        }

        if (count <= 5)
        {
            aniRemainCount.StartAnimation();
            remainCount.color = new Color(1, 0, 0, 1);
        }
        else
        {
            aniRemainCount.StopAnimation();
            remainCount.color = Color.white;
            remainCount.transform.localScale = Vector3.one;
        }
    }

    void OnClearRemainCount(int count)
    {
        remainCount.text = "" + count;
    }

    void OnCloseClearRibbonPopup(bool isMove, ScoreInfo scoreInfo)
    {
        // isMove is OnClear's first-clear flag and is passed through to the clear popup and to
        // MoveLevel.
        object[] param = new object[] { currentlevel, scoreInfo, isMove, isEdit };
        isVaildOpenExitPopup = false;

        int levelNum = currentlevel.levelNumber + 1;

        // Attribution events fire only on the first clear of displayed level 1 or 21, with keys
        // such as "af_level1".
        if (isMove && (levelNum == 1 || levelNum == 21))
        {
            string key = "af_level" + levelNum;
            AppsFlyer.trackRichEvent(key, new Dictionary<string, string>() { { key, "1" } });
        }

        Scene.QueuePopup("ClearPopup", param, new Action<object>((object type) =>
        {
            OnCloseClearPopup((ClearType)type, isMove);
        }));
    }

    void OnCloseClearPopup(ClearType type, bool isMove)
    {
        // In edit mode, finishing the package's last level returns to EditScene whatever the
        // result. Next loads the following level through Init, and Close also returns. Other
        // results do nothing.
        if (isEdit)
        {
            if (DataContainer<Data.Root>.Data.currentLevel.num >= DataContainer<Data.Root>.Data.currentPackage.levels.Length - 1)
            {
                Scene.ChangeTo("EditScene", null);
            }
            else if (type == ClearType.Next)
            {
                DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.currentPackage.levels[DataContainer<Data.Root>.Data.currentLevel.num + 1];
                Init();
            }
            else if (type == ClearType.Close)
            {
                Scene.ChangeTo("EditScene", null);
            }
        }
        else
        {
            MoveLevel(type, isMove);
        }
    }

    void MoveLevel(ClearType type, bool isMove)
    {
        // The target is the next level in this package, or else the first level of the next
        // package. When neither exists, the player goes to LevelScene.
        Package package = DataContainer<Data.Root>.Data.currentPackage;
        Level level = LevelInfo.NextLevel(DataContainer<Data.Root>.Data.currentPackage, currentlevel);

        if (level == null)
        {
            package = PackageInfo.NextPackage(DataContainer<Data.Root>.Data.currentPackage);

            if (package == null)
            {
                object[] param = new object[] { isMove, false };

                Scene.ChangeTo("LevelScene", param);
                return;
            }
            else
            {
                level = package.levels[0];
            }
        }

        // A locked package and its chosen level are unlocked before the result is checked, so
        // Close unlocks them too. Levels within the package were already unlocked by OnClear.
        if (package.record.locked)
        {
            package.record.locked = false;
            package.SaveContext();

            level.record.locked = false;
            level.SaveContext();
        }

        if (type == ClearType.Close)
        {
            object[] param = new object[] { isMove, false };

            Scene.ChangeTo("LevelScene", param);
        }
        else if (type == ClearType.Next)
        {
            // Next makes the found package and level current, then Init reloads the scene in
            // place.
            DataContainer<Data.Root>.Data.currentPackage = package;
            DataContainer<Data.Root>.Data.currentLevel = level;

            Init();
        }
    }

    void OnChangedItem(InventoryItem item, int count)
    {
        // The item and count are ignored, and all buttons are rebuilt from the wallet.
        SetItemActive();
    }

    void OnUseItem(string item, bool isCombo)
    {
        // The same item name is logged under "Use_Item" or "Combo_Item", depending on whether it
        // was part of a combo.
        if (!isCombo)
        {
            DWATTHelper.logEvent("Use_Item", item, string.Format("Level_{0}", currentlevel.levelNumber + 1));
        }
        else
        {
            DWATTHelper.logEvent("Combo_Item", item, string.Format("Level_{0}", currentlevel.levelNumber + 1));
        }
    }

    void OnBoosterBomb()
    {
        // The animator object is shown only for one pass. CoWaitAnimation hides it again when the
        // pass ends.
        bubbleDropAnimator.gameObject.SetActive(true);
        bubbleDropAnimator.Play("play");
        StartCoroutine(CoWaitAnimation(bubbleDropAnimator));
    }

    void OnBoosterRocket()
    {
        rocketAnimator.gameObject.SetActive(true);
        rocketAnimator.Play("play");
        StartCoroutine(CoWaitAnimation(rocketAnimator));
    }

    void OnClearAnimation()
    {
        // From levelNumber 6 (displayed level 7) on, a skip prompt fades in and the bottom bar
        // slides a further 4 units down. LoadLevel later resets the bar.
        if (currentlevel.levelNumber > 5)
        {
            tapToSkip.gameObject.SetActive(true);
            Color color = new Color(1, 1, 1, 0);
            tapToSkip.color = color;
            HOTween.To(tapToSkip, 0.5f, "color", Color.white);
            HOTween.To(bottom.transform, 0.5f, new TweenParms().Prop("position", bottom.transform.position + Vector3.down * 4));
        }
    }

    void OnClickTapToSkip()
    {
        puzzleCtrl.Skip();
    }

    IEnumerator CoMoveLeftAnimator()
    {
        // Slides in from x = 15 with an overshoot over 0.5 s, growing from zero height and fading
        // in. It holds until 1.3 s, leaves toward x = -15 while stretching and fading over 0.3 s,
        // then hides after 1.6 s in all.
        moveLeft.gameObject.SetActive(true);
        moveLeft.transform.localScale = new Vector3(2, 0, 2);
        moveLeft.color = new Color(1, 1, 1, 0.5f);

        moveLeft.transform.localPosition = new Vector3(15, 3, -20);
        HOTween.To(moveLeft.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, 3, -20)).Ease(EaseType.EaseOutBack, 1f));
        HOTween.To(moveLeft.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(2, 2, 2)));
        HOTween.To(moveLeft, 0.5f, new TweenParms().Prop("color", Color.white));

        yield return new WaitForSeconds(1.3f);

        HOTween.To(moveLeft.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(-15, 3, -20)));
        HOTween.To(moveLeft.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(2, 3, 2)));
        HOTween.To(moveLeft, 0.3f, new TweenParms().Prop("color", new Color(1, 1, 1, 0)));

        yield return new WaitForSeconds(0.3f);

        moveLeft.gameObject.SetActive(false);
    }

    IEnumerator CoWaitAnimation(Animator animator)
    {
        // Always waits at least one frame, so the Play call has taken effect before the state time
        // is read. It stops once layer 0's normalized time reaches 1.
        do
        {
            yield return null;

        } while (AnimatorIsPlaying(animator));


        animator.gameObject.SetActive(false);
    }
    bool AnimatorIsPlaying(Animator animator)
    {
        return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
    }

    void DwattStart()
    {
        DWATTHelper.startStageEvent(string.Format("Level_{0}", currentlevel.levelNumber + 1));
        isProgressLevel = true;
    }

    void DwattEnd(bool isSuccess, int starCount = -1)
    {
        // Only a stage opened by DwattStart is closed. A second end call sends nothing until the
        // next start.
        if (isProgressLevel)
        {
            if (isSuccess)
            {
                DWATTHelper.endStageEvent(true, starCount);
            }
            else
            {
                DWATTHelper.endStageEvent(false);
            }

            isProgressLevel = false;
        }
        // Logged on every call, even when no stage was open.
        DWATTHelper.logEvent("BallChangeCount", string.Format("Level_{0}", currentlevel.levelNumber + 1), ballChangeCount);
    }

    void OnEscape()
    {
        // Unlike OnClickPause, this checks only that the shooter is idle. It disables aiming
        // before the pause popup.
        if (puzzleCtrl.shooterState == ShooterState.Stay)
        {
            puzzleCtrl.SetAimDisable();
            ShowPausePopup();
        }
    }

    void ShowPausePopup()
    {
        Scene.QueuePopup("SettingPopup", "Pause", new Action<object>((object result) =>
        {
            // QUIT changes scene first, then logs the failure from the level and grid still held
            // in memory. RETRY closes the stage and replays. Any other result just resumes.
            if ((SettingPopupHandler.PAUSE_RESULT)result == SettingPopupHandler.PAUSE_RESULT.QUIT)
            {
                if (isEdit)
                {
                    Scene.ChangeTo("EditScene", null);
                }
                else
                {
                    object[] param = new object[] { false, false };
                    Scene.ChangeTo("LevelScene", param);
                }

                string bundleInfo = string.Format("{0}_{1}", currentlevel.bubbles.Length, puzzleCtrl.grid.GetRemainBubbles().Count);
                string missionInfo = "";

                if (currentlevel.isSpinner)
                {
                    missionInfo = puzzleCtrl.missionCtrl.RemainMissionInfo();
                }
                else if (currentlevel.rubberDuckCount > 0)
                {
                    missionInfo = puzzleCtrl.missionCtrl.RemainMissionInfo();
                }
                else
                {
                    missionInfo = bundleInfo;
                }

                DWATTHelper.logEvent("FailState", string.Format("{0}", currentlevel.levelNumber + 1), bundleInfo, missionInfo, "QUIT");

                DwattEnd(false);
            }
            else if ((SettingPopupHandler.PAUSE_RESULT)result == SettingPopupHandler.PAUSE_RESULT.RETRY)
            {
                DwattEnd(false);
                RePlay(false);
            }
        }));
    }

    public void HideUI()
    {
        if (isHideUI)
        {
            return;
        }
        isHideUI = true;
        // Hidden UI fades to 20% opacity rather than disappearing.
        AnimateUI(new Color(1, 1, 1, 0.2f));
    }

    public void ShowUI()
    {
        if (!isHideUI)
        {
            return;
        }
        isHideUI = false;
        AnimateUI(Color.white);
    }

    void AnimateUI(Color color)
    {
        if (seq != null)
        {
            HOTween.Kill(seq);
        }

        // Every sprite and text tween is inserted at time 0, so all of them fade together over 0.5
        // s.
        seq = new Sequence();

        for (int i = 0, length = uiSprites.Length; i < length; i++)
        {
            seq.Insert(0, HOTween.To(uiSprites[i], 0.5f, "color", color));
        }

        for (int i = 0, length = uiTexts.Length; i < length; i++)
        {
            seq.Insert(0, HOTween.To(uiTexts[i], 0.5f, "color", color));
        }

        seq.Play();
    }
}
