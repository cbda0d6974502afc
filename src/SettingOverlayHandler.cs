/*
 * Runs a screen overlay that shows coin and star totals, a star box that opens at 20 unspent
 * stars, and two groups of items that can slide off screen. OnEnterUIOveray kills leftover tweens,
 * clears the hide state, snaps items to their cached spots, fills every display and subscribes to
 * wallet changes; OnLeaveUIOveray unsubscribes and stops the shake. Awake must cache the items'
 * starting positions first, because SetItemPosition, ShowOverlay and HideOverlay all move items to
 * or from them. Hiding lasts only while HideOverlay keeps being called: Update slides the items
 * back once 0.1 seconds pass without a call.
 */
using PriveLio;
using Data;
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SettingOverlayHandler : MonoBehaviour, IUIOverlay
{
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;

    public TextMeshPro coincount;
    public TextMeshPro starcount;
    public TextMeshPro starBoxText;
    public TextMeshPro dataSet;
    public GameObject[] rightItem;
    public GameObject[] leftItem;
    public GameObject starBox;
    public GameObject starBoxProgress;
    public GameObject starBoxOpen;

    public AnimateScaleUpAndDown aniStarBox;
    public tk2dUIMask mask;
    /// <summary>
    /// Filled in Awake and read by index alongside rightItem and leftItem, so those arrays must
    /// keep their length after Awake.
    /// </summary>
    private Vector3[] orgRightItemPos;
    private Vector3[] orgLeftItemPos;

    /// <summary>
    /// isHide is set by HideOverlay and cleared by ShowOverlay. While it is set, hideTime counts
    /// the seconds since the last HideOverlay call.
    /// </summary>
    bool isHide;
    float hideTime;
    /// <summary>
    /// seq drives the slide in or out and is killed before each new slide. shakeSeq is the star
    /// box's endless shake and is null whenever no shake runs.
    /// </summary>
    Sequence seq;
    Sequence shakeSeq;

    /// <summary>
    /// Earned stars minus spent stars, as last computed by SetStarCount. OnClickStarBox reads this
    /// cached value.
    /// </summary>
    int rewardStarCount;

    void Awake()
    {
        // Positions are captured once, before any slide moves the items, so later tweens can
        // return to them.
        orgRightItemPos = new Vector3[rightItem.Length];
        for (int i = 0, count = rightItem.Length; i < count; i++)
        {
            orgRightItemPos[i] = rightItem[i].transform.localPosition; 
        }

        orgLeftItemPos = new Vector3[leftItem.Length];
        for (int i = 0, count = leftItem.Length; i < count; i++)
        {
            orgLeftItemPos[i] = leftItem[i].transform.localPosition;
        }
    }
    
    public void DoDataExchange()
    {
    }

    public void OnEnterUIOveray(object param)
    {
        // Stops a slide left from a previous visit so it cannot move items after SetItemPosition
        // snaps them back.
        if (seq != null)
        {
            HOTween.Kill(seq);
        }

        // The shake is cleared so SetStarCount builds a fresh one if the box is still full. The
        // rest pose set below matches the pose the shake ends on.
        if (shakeSeq != null)
        { 
            HOTween.Kill(shakeSeq);
            shakeSeq = null;
        }

        starBox.transform.localRotation = Quaternion.Euler(0, 0, 0);
        starBox.transform.localPosition = new Vector3(0.02f, -0.09f, 0);

        hideTime = 0;
        isHide = false;
        leftPopups.Clear();

        SetText();
        SetStarCount();
        SetItemPosition();
        SetPositionLeftPopups();

        // The data-set label is shown only when cheats are enabled and names the current data
        // postfix.
        if (Profile.IsEnableCheat)
        {
            dataSet.gameObject.SetActive(true);
            dataSet.text = string.Format("DataSet : {0}", DataContainer<Data.Root>.GetPostfix());
        }
        else
        {
            dataSet.gameObject.SetActive(false);
        }

        // Keeps the coin text live while the overlay is shown. This must stay paired with the
        // removal in OnLeaveUIOveray, or a second entry would add the handler twice.
        Wallet.itemChangedCallback += OnChangedItem;
        HOTween.Complete(starBox.transform);
    }

    public void OnLeaveUIOveray()
    {
        Wallet.itemChangedCallback -= OnChangedItem;

        if (shakeSeq != null)
        {
            HOTween.Kill(shakeSeq);
            shakeSeq = null;
        }
    }

    private void SetPositionLeftPopups()
    {
        // 위치
        var pos = new Vector3(-4.12f, -6f, -1f);
        // Stacks popups downward from (-4.12, -6, -1) in steps of 3.3, so the third one lands at y
        // = -6 - 2 * 3.3 = -12.6.
        for (int i = 0; i < leftPopups.Count; i++)
        {
            leftPopups[i].transform.localPosition = pos;
            pos.y += -3.3f;
        }
    }

    //------- 버튼 이벤트 처리
    void OnClickStore()
    {
        BMSoundHelper.Play("common_button");
        Scene.ShowPopup("StorePopup", null, (close) => { });
    }

    void OnClickSetting()
    {
        BMSoundHelper.Play("common_button");
        Scene.QueuePopup("SettingPopup", "Setting");
    }

    private void OnClickDataSet()
    {
        // IndexOf returns -1 when the current postfix is not listed, so the increment lands on
        // entry 0. Stepping past the last entry also wraps: with three sets, index 2 becomes 3 and
        // then 0.
        int index = Array.IndexOf(Director.dataSets, DataContainer<Data.Root>.GetPostfix());
        index++;
        if (index == Director.dataSets.Length)
        {
            index = 0;
        }

        DataContainer<Data.Root>.SetPostfix(Director.dataSets[index]);
        DataContainer<Data.Root>.Reload();

        Director.SetUnlockItem();

        dataSet.text = string.Format("DataSet : {0}", DataContainer<Data.Root>.GetPostfix());
        Scene.SendMessage<LevelSceneHandler>("Refresh");
    }

    void OnClickStarBox()
    {
        // Uses the count cached by the last SetStarCount. The reward popup's close callback
        // re-runs SetStarCount so the box is redrawn afterwards.
        if (rewardStarCount >= 20)
        {
            Scene.ShowPopup("RewardPopup", null, (close) => SetStarCount());
        }
        else
        {
            Scene.ShowPopup("StarBoxPopup");
        }
    }

    private void OnChangedItem(InventoryItem item, int count)
    {
        SetText();
    }

    // 갱신
    private void SetText()
    {
        // Coins get thousands separators, so 12345 shows as 12,345. The font shrinks as the number
        // widens: 5.6 below 1000, 4.7 from 1000 and 4 from 10000.
        int coin = Wallet.GetItemCount("coin");

        coincount.text = string.Format("{0:#,##0}", coin);

        if (coin >= 10000)
        {
            coincount.fontSize = 4f;
        }
        else if (coin >= 1000)
        {
            coincount.fontSize = 4.7f;
        }
        else
        {
            coincount.fontSize = 5.6f;
        }

    }

    private void SetStarCount()
    {
        int count = DataContainer<Data.Root>.Data.StarCount();
        starcount.text = string.Format("{0:#,##0}", count);

        int useStarCount = DataContainer<Data.Root>.Data.userdata.record.useStarCount;
        // Progress counts only unspent stars: with 27 earned and 10 used, rewardStarCount is 17.
        rewardStarCount = count - useStarCount;

        if (rewardStarCount >= 20)
        {
            starBoxOpen.SetActive(true);
            starBoxProgress.SetActive(false);
            aniStarBox.StartAnimation();
            mask.gameObject.SetActive(false);

            // The null check stops repeated calls, such as the reward popup's close callback, from
            // stacking a second endless shake.
            if (shakeSeq == null)
            {
                // Restarts forever. Rotation swings between +5 and -5 degrees in 0.2 second steps
                // until 0.8 seconds, then between -5 and 0, and settles at 0 at 2.2 seconds.
                // Position bobs between y 0.10 and -0.09 and ends at the rest pose by 1.2 seconds,
                // so each restart has no jump.
                shakeSeq = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));
                shakeSeq.Insert(0f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0f, 0f, 5f)));
                shakeSeq.Insert(0.2f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0f, 0f, -5f)));
                shakeSeq.Insert(0.4f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0f, 0f, 5f)));
                shakeSeq.Insert(0.6f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0f, 0f, -5f)));
                shakeSeq.Insert(0.8f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0f, 0f, 0f)));
                shakeSeq.Insert(1.0f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0f, 0f, -5f)));
                shakeSeq.Insert(1.2f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0f, 0f, 0f)));
                shakeSeq.Insert(1.4f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0f, 0f, -5f)));
                shakeSeq.Insert(1.6f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0f, 0f, 0f)));
                shakeSeq.Insert(1.8f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0f, 0f, -5f)));
                shakeSeq.Insert(2.0f, HOTween.To(starBox.transform, 0.2f, "localRotation", Quaternion.Euler(0f, 0f, 0f)));

                shakeSeq.Insert(0f, HOTween.To(starBox.transform, 0.2f, "localPosition", new Vector3(0.02f, 0.10f, 0f)));
                shakeSeq.Insert(0.2f, HOTween.To(starBox.transform, 0.2f, "localPosition", new Vector3(0.02f, -0.09f, 0f)));
                shakeSeq.Insert(0.6f, HOTween.To(starBox.transform, 0.2f, "localPosition", new Vector3(0.02f, 0.10f, 0f)));
                shakeSeq.Insert(0.8f, HOTween.To(starBox.transform, 0.2f, "localPosition", new Vector3(0.02f, -0.09f, 0f)));
                shakeSeq.Insert(1.0f, HOTween.To(starBox.transform, 0.1f, "localPosition", new Vector3(0.02f, 0f, 0f)));
                shakeSeq.Insert(1.1f, HOTween.To(starBox.transform, 0.1f, "localPosition", new Vector3(0.02f, -0.09f, 0f)));

                shakeSeq.Play();
            }
        }
        else
        {
            starBoxOpen.SetActive(false);
            starBoxProgress.SetActive(true);
            aniStarBox.StopAnimation();
            // Below 20 the text reads like 17/20, and the mask narrows as stars accrue: 2.3 - (17
            // / 20f) * 2.3 = 0.345. Dividing by 20f keeps the fraction from truncating to 0, and
            // Build applies the new size.
            starBoxText.text = string.Format("{0:#,##0}/20", rewardStarCount);
            mask.gameObject.SetActive(true);
            mask.size.x = 2.3f - (rewardStarCount / 20f) * 2.3f;
            mask.Build();

            // Stops the shake and snaps the box back to rest, since the killed tween may leave it
            // mid-rotation.
            if (shakeSeq != null)
            {
                HOTween.Kill(shakeSeq);
                shakeSeq = null;
            }

            starBox.transform.localRotation = Quaternion.Euler(0, 0, 0);
            starBox.transform.localPosition = new Vector3(0.02f, -0.09f, 0);
        }
    }

    private void SetItemPosition()
    {
        // Snaps every item back to its cached spot, undoing any slide offset left from an earlier
        // visit.
        for (int i = 0, count = rightItem.Length; i < count; i++)
        {
            rightItem[i].transform.localPosition = orgRightItemPos[i];
        }

        for (int i = 0, count = leftItem.Length; i < count; i++)
        {
            leftItem[i].transform.localPosition = orgLeftItemPos[i];
        }
    }

    /// <summary>
    /// Does nothing unless hidden. Killing the running slide first lets the items reverse from
    /// wherever they are, taking 0.5 seconds to return to their cached positions.
    /// </summary>
    public void ShowOverlay()
    {
        if (isHide == false)
        {
            return;
        }

        if (seq != null)
        {
            HOTween.Kill(seq);
        }

        isHide = false;

        seq = new Sequence(new SequenceParms().OnComplete(() =>
        {
        }));

        for (int i = 0, count = rightItem.Length; i < count; i++)
        {
            seq.Insert(0f, HOTween.To(rightItem[i].transform, 0.5f, "localPosition", orgRightItemPos[i]));
        }

        for (int i = 0, count = leftItem.Length; i < count; i++)
        {
            seq.Insert(0f, HOTween.To(leftItem[i].transform, 0.5f, "localPosition", orgLeftItemPos[i]));
        }

        seq.Play();
    }

    /// <summary>
    /// While hidden, time since the last HideOverlay call accumulates. After 0.1 seconds without a
    /// call, the items slide back in.
    /// </summary>
    void Update()
    {
        if (isHide)
        {
            hideTime = hideTime + Time.deltaTime;
            if (hideTime >= 0.1f)
            {
                ShowOverlay();
            }
        }
    }

    /// <summary>
    /// Callers keep the overlay hidden by calling this repeatedly, because each call resets
    /// hideTime. Only the first call after showing starts the 0.5 second slide, which moves right
    /// items 10 units right and left items 10 units left.
    /// </summary>
    public void HideOverlay()
    {
        hideTime = 0;

        if (isHide)
        {
            return;
        }

        isHide = true;

        if (seq != null)
        {
            HOTween.Kill(seq);
        }

        seq = new Sequence(new SequenceParms().OnComplete(() =>
        {
        }));

        for (int i = 0, count = rightItem.Length; i < count; i++)
        {
            seq.Insert(0f, HOTween.To(rightItem[i].transform, 0.5f, "localPosition", orgRightItemPos[i] + new Vector3(10.0f, 0.0f, 0.0f)));
        }

        for (int i = 0, count = leftItem.Length; i < count; i++)
        {
            seq.Insert(0f, HOTween.To(leftItem[i].transform, 0.5f, "localPosition", orgLeftItemPos[i] + new Vector3(-10.0f, 0.0f, 0.0f)));
        }
        seq.Play();
    }
    /// <summary>
    /// Popups laid out by SetPositionLeftPopups in list order. The list is emptied on each entry.
    /// </summary>
    List<GameObject> leftPopups = new List<GameObject>();
}
