/*
 * Drives the level-clear result popup. OnEnterPopup reads the level, score, first-clear flag and
 * edit flag from its param array, computes the level box progress and any coin reward, then starts
 * the star animation. On a first clear, CoStarAnimation chains into CoRewardAnimation and then
 * CoTresureAnimation, and the claim buttons start CoCoinAnimation. The shared flags isCloseable,
 * isClaim and isShowStarBoxOpenTutorial block the close, next, escape and claim handlers while
 * these coroutines run. A looping shake tween on the star box is kept in shakeSeq and killed on
 * entry, on exit and whenever SetStarBox falls back to the closed box.
 */
using System;
using System.Collections;
using UnityEngine;
using JsonFx.Json;
using DataBuilder;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using TMPro;
using Random = UnityEngine.Random;
using PriveLio;

public class ClearPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;
    public tk2dSprite[] stars;
    public ParticleSystem[] particle1;
    public ParticleSystem[] particle2;

    public TextMeshPro score;
    public TextMeshPro levelNumber;
    public tk2dProgress progress;
    public TextMeshPro coinText;
    public TextMeshPro starText;

    public GameObject box;
    public GameObject top;
    public GameObject topCoinIcon;
    public GameObject[] coins;

    public Animator rewardbox;
    public AnimateScaleUpAndDown aniStarBox;

    public GameObject rewardCoinRoot;
    public GameObject btnDoubleReward;
    public GameObject btnClaim;
    public GameObject btnClaim2;

    public GameObject starBox;
    public GameObject starBoxProgress;
    public GameObject starBoxOpen;

    public TextMeshPro rewardCoinText;

    public tk2dUIMask mask;

    public GameObject starBoxOpenTutorial;
    public GameObject arrow;
    public GameObject arrowImg;

    private int coinCount;
    public static string closeMessage;

    /// <summary>
    /// Coin reward per level box, indexed by which box is earned. Counts 4, 12, 20 and 28 give
    /// indices 0 to 3 (10, 10, 20, 20); counts of 29 and over pay a flat 30 without reading the
    /// array.
    /// </summary>
    int[] levelClearCoin = new int[] {10, 10, 20, 20, 30};

    Data.Level level;
    ScoreInfo scoreInfo;
    private bool isFirstClear;

    /// <summary>
    /// False while a level box payout or the first-level tutorial is pending; the close, next and
    /// escape handlers do nothing until it is true again.
    /// </summary>
    private bool isCloseable;
    /// <summary>
    /// Set for the duration of CoCoinAnimation, so further claim or double-reward taps are ignored.
    /// </summary>
    private bool isClaim;
    private bool isEdit;
    private bool isShowStarBoxOpenTutorial;

    /// <summary>
    /// Target fill of the level box bar for this clear. 100 means a box was earned here;
    /// CoTresureAnimation resets it to 0 once the reward is shown.
    /// </summary>
    float progressPercent;
    int clearLevelCount;
    int rewardCoin;
    /// <summary>
    /// Spendable stars: the total stars minus those already used, recomputed by SetStarBox.
    /// </summary>
    int starCount;

    Sequence shakeSeq;

    public void DoDataExchange()
    {
    }

    /// <summary>
    /// Expects param to be an object array holding a Data.Level, a ScoreInfo, the first-clear flag
    /// and the edit flag, in that order; any other shape throws on the casts.
    /// </summary>
    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
        // Any shake loop left from an earlier showing is stopped, and the box is put back at rest
        // before the new state is set up.
        if (shakeSeq != null)
        {
            HOTween.Kill(shakeSeq);
            shakeSeq = null;
        }
        starBox.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        starBox.transform.localPosition = new Vector3(0.02f, -0.09f, 0);

        object[] values = (object[])param;

        level = (Data.Level)values[0];
        scoreInfo = (ScoreInfo)values[1];
        isFirstClear = (bool)values[2];
        isEdit = (bool)values[3];

        levelNumber.text = "Level " + (level.levelNumber + 1);
        score.text = string.Format("{0:#,##0}", scoreInfo.score);
        coinCount = Wallet.GetItemCount("coin");
        coinText.text = string.Format("{0:#,##0}", coinCount);
        rewardCoinRoot.SetActive(false);
        btnDoubleReward.SetActive(false);
        btnClaim.SetActive(false);
        btnClaim2.SetActive(false);
        isClaim = false;
        rewardbox.Play("idle");
        top.SetActive(false);
        for (int i = 0; i < stars.Length; i++) {
            stars[i].gameObject.SetActive(false);
        }

        // Assumes coins has at least five entries, the same count CoCoinAnimation uses.
        for (int i = 0; i < 5; i++)
        {
            coins[i].SetActive(false);
        }

        clearLevelCount = GetClearLevelCount();
        progressPercent = 0f;
        if (isFirstClear)
        {
            
            // The first box fills after 4 cleared levels and each later box after 8 more. For
            // example, 3 gives 75, 4 gives 100, 7 gives (3 % 8) / 8 * 100 = 37.5, and 12 gives
            // 100.
            if (clearLevelCount <= 4)
            {
                progressPercent = (clearLevelCount % 4) == 0 ? 100 : (float)(clearLevelCount % 4) / 4 * 100;
            }
            else
            {
                progressPercent = (clearLevelCount - 4) % 8 == 0 ? 100 : (float)((clearLevelCount - 4) % 8) / 8 * 100;
            }

            // The reward is granted and saved immediately, before any animation, so closing early
            // still keeps the coins; the level record is marked as rewarded.
            if (isEdit == false && progressPercent == 100)
            {
                isCloseable = false;
                if (clearLevelCount < 29)
                {
                    // For example, a count of 20 gives (20 + 4) / 8 - 1 = 2, which pays 20 coins.
                    rewardCoin = levelClearCoin[(clearLevelCount + 4) / 8 - 1];
                }
                else
                {
                    rewardCoin = 30;
                }
                Wallet.Gain("coin", rewardCoin, "LevelClearBox");
                Wallet.Save();
                level.record.isGainReward = true;
                level.SaveContext();

            }
            else if (level.levelNumber == 0)
            {
                // On the first level the popup stays locked until ShowStarBoxTutorial, called from
                // CoStarAnimation, unlocks it.
                isCloseable = false;
            }
            else
            {
                isCloseable = true;
            }
            // The bar is first drawn at the count before this clear and then tweened to
            // progressPercent by CoRewardAnimation. For example, a count of 5 is drawn as 4, which
            // is a full 100 and is reset to 0, and the bar then animates to 12.5.
            clearLevelCount--;
        }
        else
        {
            isCloseable = true;
        }

        // Same milestone formula as above, applied to the count that may have just been
        // decremented.
        if (clearLevelCount <= 4)
        {
            progress.Percent = (clearLevelCount % 4) == 0 ? 100 : (float)(clearLevelCount % 4) / 4 * 100;
        }
        else
        {
            progress.Percent = (clearLevelCount - 4) % 8 == 0 ? 100 : (float)((clearLevelCount - 4) % 8) / 8 * 100;
        }
        // A full bar is shown empty, because its box was earned on an earlier clear.
        if (progress.Percent == 100)
            progress.Percent = 0;
        
        // Cleared before SetStarBox, so the flag is set again only when the open-box tutorial
        // applies to this showing.
        isShowStarBoxOpenTutorial = false;
        SetStarBox();
        StartCoroutine(CoStarAnimation());
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");


        if (shakeSeq != null)
        {
            HOTween.Kill(shakeSeq);
            shakeSeq = null;
        }
    }

    /// <summary>
    /// Switches the star box between its open state at 20 or more spendable stars and a progress
    /// state below that. It is called again after the reward popup closes, so the view follows any
    /// stars that were spent.
    /// </summary>
    void SetStarBox()
    {
        Vector3 pos = aniStarBox.transform.localPosition;
        // Resets the box depth that ShowStarBoxOpenTutorial moves forward.
        pos.z = 3f;
        aniStarBox.transform.localPosition = pos;

        starBoxOpenTutorial.SetActive(false);

        int useStarCount = DataContainer<Data.Root>.Data.userdata.record.useStarCount;
        starCount = (DataContainer<Data.Root>.Data.StarCount() - useStarCount);
        if (starCount >= 20)
        {
            // The open-box tutorial is queued only for a player who has never spent stars, and
            // only when this popup is not paying out a level box.
            if(useStarCount == 0 && progressPercent != 100)
            {
                isShowStarBoxOpenTutorial = true;
            }
            starBoxOpen.SetActive(true);
            starBoxProgress.SetActive(false);
            aniStarBox.StartAnimation();
            mask.gameObject.SetActive(false);
            

            if (shakeSeq == null)
            {
                // Loops without end (-1) until killed. The rotation keys rock the box by 5 degrees
                // and the position keys give it two hops; one cycle lasts about 2.2 seconds.
                shakeSeq = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));
                shakeSeq.Insert(0, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0, 0, 5)));
                shakeSeq.Insert(0.2f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0, 0, -5)));
                shakeSeq.Insert(0.4f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0, 0, 5)));
                shakeSeq.Insert(0.6f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0, 0, -5)));
                shakeSeq.Insert(0.8f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0, 0, 0)));
                shakeSeq.Insert(1f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0, 0, -5)));
                shakeSeq.Insert(1.2f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0, 0, 0)));
                shakeSeq.Insert(1.4f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0, 0, -5)));
                shakeSeq.Insert(1.6f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0, 0, 0)));
                shakeSeq.Insert(1.8f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0, 0, -5)));
                shakeSeq.Insert(2f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0, 0, 0)));

                shakeSeq.Insert(0f, HOTween.To(starBox.transform, 0.2f, "localPosition", new Vector3(0.02f, 0.1f, 0)));
                shakeSeq.Insert(0.2f, HOTween.To(starBox.transform, 0.2f, "localPosition", new Vector3(0.02f, -0.09f, 0)));
                shakeSeq.Insert(0.6f, HOTween.To(starBox.transform, 0.2f, "localPosition", new Vector3(0.02f, 0.1f, 0)));
                shakeSeq.Insert(0.8f, HOTween.To(starBox.transform, 0.2f, "localPosition", new Vector3(0.02f, -0.09f, 0)));
                shakeSeq.Insert(1f, HOTween.To(starBox.transform, 0.1f, "localPosition", new Vector3(0.02f, 0f, 0)));
                shakeSeq.Insert(1.1f, HOTween.To(starBox.transform, 0.1f, "localPosition", new Vector3(0.02f, -0.09f, 0)));
                shakeSeq.Play();
            }
        }
        else
        {
            starBoxProgress.SetActive(true);
            starBoxOpen.SetActive(false);
            aniStarBox.StopAnimation();
            starText.text = string.Format("{0:#,##0}/20", starCount);
            mask.gameObject.SetActive(true);
            // The mask covers the unfilled part of the bar. It is 2.3 wide when empty and shrinks
            // linearly, so 5 stars leave 2.3 - 0.25 * 2.3 = 1.725 and 20 stars would leave 0.
            mask.size.x = 2.3f - (starCount / 20f) * 2.3f;
            mask.Build();

            // Stops any shake left from the open state and returns the box to its rest pose.
            if (shakeSeq != null)
            {
                HOTween.Kill(shakeSeq);
                shakeSeq = null;
            }
            starBox.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
            starBox.transform.localPosition = new Vector3(0.02f, -0.09f, 0);

        }
    }

    /// <summary>
    /// scoreInfo.star indexes startPos, stars and both particle arrays, so it must not exceed 3 or
    /// the length of any of those arrays.
    /// </summary>
    IEnumerator CoStarAnimation()
    {
        Vector3[] startPos = new[] {
            new Vector3(-1, 12, -2),
            new Vector3(0, 12, -2),
            new Vector3(1, 12, -2)
        };

        yield return new WaitForSeconds(0.4f);
        // Every earned star is first placed at five times its size, high above its target, so it
        // appears to drop in.
        for (int i = 0; i < scoreInfo.star; i++)
        {
            stars[i].transform.localScale = Vector3.one * 5;
            stars[i].transform.localPosition = startPos[i];
            stars[i].color = new Color(1f, 1f, 1f, 1f);
        }

        // Each star shrinks into place over 0.12 s to 0.8 scale, then settles at 1 while its
        // particles play. The sound name uses the one-based star number.
        for (int i = 0; i < scoreInfo.star; i++)
        {
            stars[i].gameObject.SetActive(true);
            HOTween.To(stars[i].transform, 0.12f, new TweenParms().Prop("localPosition", new Vector3(-0.05f, -0.04f, -2f)));
            HOTween.To(stars[i].transform, 0.12f, new TweenParms().Prop("localScale", Vector3.one * 0.8f));
            BMSoundHelper.Play(string.Format("clear_star{0}", i + 1));
            yield return new WaitForSeconds(0.12f);
            HOTween.To(stars[i].transform, 0.05f, new TweenParms().Prop("localScale", Vector3.one));
            particle1[i].Play();
            particle2[i].Play();
            yield return new WaitForSeconds(0.1f);
        }
        // The reward and tutorials start only after the last star lands.
        if (isFirstClear)
        {
            if (level.levelNumber == 0 )
            {
                ShowStarBoxTutorial();
            }
            StartCoroutine(CoRewardAnimation());
        }
        // Shown here only on a clear without a level box payout; after a payout, CoCoinAnimation
        // shows it if the flag has been set by then.
        if(isShowStarBoxOpenTutorial && progressPercent != 100)
        {
            ShowStarBoxOpenTutorial();
        }
    }

    /// <summary>
    /// Tweens the bar over 0.6 s from the value drawn in OnEnterPopup to progressPercent. If a box
    /// was earned outside the editor, it then shows the top bar, opens the box and empties the bar
    /// for the next box.
    /// </summary>
    IEnumerator CoRewardAnimation()
    {
        HOTween.To(progress, 0.6f, new TweenParms().Prop("Percent", progressPercent));
        yield return new WaitForSeconds(0.6f);

        if (isEdit == false && progressPercent == 100)
        {
            top.SetActive(true);
            StartCoroutine(CoTresureAnimation());
            progress.Percent = 0;
        }

    }

    /// <summary>
    /// Reads the balance at once, which already includes any reward gained earlier, and counts the
    /// text up to it after 1 s.
    /// </summary>
    IEnumerator CoCoinText()
    {
        coinCount = Wallet.GetItemCount("coin");
        yield return new WaitForSeconds(1f);
        Director.textMeshEx.IncreaseNumberWithAnimation(coinText, coinCount, 0.5f);
    }

    /// <summary>
    /// Opens the reward box and reveals the coin amount, scaling it up from zero after about 1.1 s.
    /// levelNumber is zero-based, so below 29 only the plain claim button appears. From the 30th
    /// level on, a double-reward button is offered when a video can be shown, and the claim button
    /// follows 1 s later. Clearing progressPercent at the end re-enables star box taps.
    /// </summary>
    public IEnumerator CoTresureAnimation()
    {
        rewardbox.Play("open");
        BMSoundHelper.Play("clear_gift");
        yield return new WaitForSeconds(0.1f);
        rewardCoinText.text = rewardCoin.ToString();
        rewardCoinRoot.SetActive(true);
        rewardCoinRoot.transform.localScale = new Vector3(0, 0, 0);

        yield return new WaitForSeconds(1f);

        HOTween.To(rewardCoinRoot.transform, 0.3f, "localScale", Vector3.one);

        if (level.levelNumber < 29)
        {
            btnClaim2.SetActive(true);
        }
        else
        {

            if (RewardVideoAd.IsPossibleToShowVideo())
            {
                btnDoubleReward.SetActive(true);
                DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Show");
                    yield return new WaitForSeconds(1f);
                btnClaim.SetActive(true);
            }
            else
            {
                btnClaim2.SetActive(true);
                DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Hide");
            }
        }
        progressPercent = 0;
    }
    
    /// <summary>
    /// Flies five coins from the box to the top coin icon and resets the reward UI. It then offers
    /// the review popup or the open-box tutorial before allowing the popup to close.
    /// </summary>
    public IEnumerator CoCoinAnimation()
    {
        isClaim = true;
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(CoCoinText());
        Vector3[] path = new Vector3[3];
        coins[0].transform.parent.localPosition = new Vector3(0.03f, 1.88f, -4.0f);
        for (int i = 0; i < 5; i++)
        {
            coins[i].SetActive(true);
            coins[i].transform.localPosition = Vector3.zero;
            path[0] = coins[i].transform.position;
            path[2] = topCoinIcon.transform.position;
            // The control point sits halfway between start and end but 2 units further left, which
            // bends the linear path into a dog-leg.
            path[1] = new Vector3((path[0].x + path[2].x) / 2f - 2, (path[0].y + path[2].y) / 2f, path[0].z);

            TweenParms tweenParms = new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Linear)).OnComplete(() =>
            {
            });

            HOTween.To(coins[i].transform, 1f, tweenParms);
            yield return new WaitForSeconds(0.1f);

            BMSoundHelper.Play("common_getcoin");
        }

        yield return new WaitForSeconds(1f);

        for (int i = 0; i < 5; i++)
        {
            coins[i].SetActive(false);
        }

        yield return new WaitForSeconds(0.2f);

        rewardbox.Play("idle");
        btnDoubleReward.SetActive(false);
        btnClaim.SetActive(false);
        btnClaim2.SetActive(false);
        rewardCoinRoot.SetActive(false);


        // Zero-based levels 9 and 29 are the 10th and 30th levels; the review popup takes
        // precedence over the open-box tutorial.
        if ((level.levelNumber == 9 || level.levelNumber == 29) && DataContainer<Data.Root>.Data.userdata.record.isOpendReview == false)
        {
            Scene.ShowPopup("HavingFunPopup");
        }
        else if (isShowStarBoxOpenTutorial)
        {
            ShowStarBoxOpenTutorial();
        }

        isCloseable = true;
        isClaim = false;        
    }

    /// <summary>
    /// Shows the star box tutorial focused on starBox, unless in the editor or when no tutorial is
    /// returned. Either way closing is unlocked afterwards, which ends the first-level lock set in
    /// OnEnterPopup.
    /// </summary>
    void ShowStarBoxTutorial()
    {
        TutorialInfo.Tutorial tutorial = TutorialInfo.GetTutorial(1, 10);

        if (tutorial != null && isEdit == false)
        {
            Scene.ShowPopup("TutorialPopup", new object[] { tutorial, cam, new GameObject[] { starBox.gameObject } }, (isOk) => {

            });

        }
        isCloseable = true;
    }

    /// <summary>
    /// Clears the pending flag, pulls the star box in front of the overlay at z -15 and places the
    /// overlay there. It then bobs an arrow 1 unit up and down in an endless yoyo loop.
    /// </summary>
    void ShowStarBoxOpenTutorial()
    {
        isShowStarBoxOpenTutorial = false;

        Vector3 pos = aniStarBox.transform.localPosition;
        pos.z = -15f;
        aniStarBox.transform.localPosition = pos;

        starBoxOpenTutorial.transform.localPosition = pos;
        starBoxOpenTutorial.SetActive(true);
        arrow.transform.position = new Vector3(aniStarBox.transform.position.x, aniStarBox.transform.position.y, -10f);
        arrowImg.transform.localPosition = new Vector3(0f, -2.5f, 0f);
        Sequence sequence = new Sequence(new SequenceParms().Loops(-1).Id("StartArrowAnimation").Loops(-1, LoopType.Yoyo));
        sequence.Insert(0, HOTween.To(arrowImg.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, arrowImg.transform.localPosition.y + 1f, arrowImg.transform.localPosition.z)).Ease(EaseType.Linear)));
        sequence.Play();

    }

    /// <summary>
    /// Counts cleared levels in package order and stops at the first locked package. A cleared
    /// package adds all its levels without checking each one; any other package adds only its
    /// individually cleared levels. For example, a cleared package of 10 levels, then an open
    /// package with 3 cleared, then a locked one gives 13.
    /// </summary>
    int GetClearLevelCount()
    {
        var count = 0;

        for (int i = 0, iMax = DataContainer<Data.Root>.Data.packages.Length; i < iMax; ++i)
        {
            if(DataContainer<Data.Root>.Data.packages[i].record.locked == true)
            {
                break;
            }
            if (DataContainer<Data.Root>.Data.packages[i].record.isClear == true)
            {
                count += DataContainer<Data.Root>.Data.packages[i].levels.Length;
                continue;
            }
            else
            {
                for (int j = 0; j < DataContainer<Data.Root>.Data.packages[i].levels.Length; ++j)
                {
                    if (DataContainer<Data.Root>.Data.packages[i].levels[j].record.isClear == true)
                    {
                        count++;
                        continue;
                    }
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Blocked while closing is locked or the open-box tutorial is still pending. Closes with
    /// ClearType.Next only if the popup is still open.
    /// </summary>
    private void OnClickNext()
    {
        if (isCloseable == false)
        {
            return;
        }

        if (isShowStarBoxOpenTutorial)
        {
            return;
        }

        BMSoundHelper.Play("common_button");


        if (Scene.IsPopupOpen("ClearPopup") == true)
        {
            Scene.ClosePopup("ClearPopup", ClearType.Next);
        }
    }

    private void OnClickClose()
    {
        if (isCloseable == false)
        {
            return;
        }

        BMSoundHelper.Play("common_button");
        if (Scene.IsPopupOpen("ClearPopup") == true)
        {
            Scene.ClosePopup("ClearPopup", ClearType.Close);
        }
    }

    /// <summary>
    /// Without a connection the ad is skipped and the base reward animation runs. A watched video
    /// gains a further twice rewardCoin on top of the rewardCoin paid in OnEnterPopup, so the text
    /// shows three times the base: 20 becomes 60. A cancelled video still runs the coin animation
    /// with the base reward. The scene stays locked while the ad is shown.
    /// </summary>
    private void OnClickDoubleReward()
    {
        if (isClaim)
        {
            return;
        }

        isCloseable = false;
        BMSoundHelper.Play("common_button");
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Fail");
            StartCoroutine("CoCoinAnimation");
        }
        else
        {
            Scene.Lock();
            DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Impression");
            RewardVideoAd.ShowVideo((result) =>
            {
                Scene.Unlock();
                if (result)
                {
                    DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Receive");
                    rewardCoinText.text = (rewardCoin * 3).ToString();

                    Wallet.Gain("coin", rewardCoin * 2, "LevelClearBox");
                    Wallet.Save();
                    level.record.isGainReward = true;
                    level.SaveContext();
                    StartCoroutine("CoCoinAnimation");
                }
                else
                {
                    DWATTHelper.logEvent("RewardAds", "LevelClearBox", "Cancel");
                    StartCoroutine("CoCoinAnimation");
                }
            });
        }
    }

    /// <summary>
    /// Plays the coin animation for the reward already granted in OnEnterPopup, and locks closing
    /// until it ends.
    /// </summary>
    private void OnClickClaim()
    {
        if (isClaim)
        {
            return;
        }

        isCloseable = false;
        BMSoundHelper.Play("common_button");
        StartCoroutine("CoCoinAnimation");
    }
    private void OnClickStarBox()
    {
        // Taps are ignored while a level box payout is pending; the editor pays none.
        if (isEdit == false && progressPercent == 100.0f)
        {
            return;
        }
        // At 20 or more spendable stars the reward popup opens. Its close callback redraws the
        // star box and the coin balance, since the reward may have changed both.
        if (starCount >= 20)
        {
           Scene.ShowPopup("RewardPopup", null, (result) =>
           {
               SetStarBox();
               coinCount = Wallet.GetItemCount("coin");
               coinText.text = string.Format("{0:#,##0}", coinCount);
           });
        }
        else
        {
            Scene.ShowPopup("StarBoxPopup");
        }
    }

    /// <summary>
    /// Also ignored while the open-box tutorial overlay is showing.
    /// </summary>
    private void OnEscape()
    {
        if (isCloseable == false)
        {
            return;
        }

        if(starBoxOpenTutorial.activeSelf == true)
        {
            return;
        }

        if (Scene.IsPopupOpen("ClearPopup") == true)
        {
            Scene.ClosePopup("ClearPopup", ClearType.Close);
        }
    }

}
