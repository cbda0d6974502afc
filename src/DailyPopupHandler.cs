/*
 * Runs the seven-slot daily login reward. On opening, it finds the first unclaimed slot in a
 * comma-separated PlayerPrefs string, marks that slot claimed, saves at once, and lays out every
 * slot relative to that day. Claiming, by button or by escape, gives the rewards to the wallet,
 * flies five coin sprites from the day's item to the top coin icon while the coin label counts up,
 * then closes the popup. The today field links the opening step to the claim coroutine, so
 * OnEnterPopup must run before any claim.
 */
using Data;
using PriveLio.Diagnostics;
using PriveLio;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class DailyPopupHandler : MonoBehaviour, IPopupWnd
{
    /// <summary>
    /// Seven slot views, indexed by day 0 to 6 in the same order as the stored flags.
    /// </summary>
    public DailyItem[] daily;

    public GameObject claimButton;


    public GameObject coinsRoot;
    public GameObject topCoinIcon;
    /// <summary>
    /// Only the first five entries are used, as the flying coins of the claim animation.
    /// </summary>
    public GameObject[] coins;

    public TMPro.TextMeshPro coinText;

    private string[] dailyRewardInfo;
    private bool isCloseable;
    private int coinCount;
    /// <summary>
    /// Index of the slot granted in this opening; it stays -1 until OnEnterPopup finds the first
    /// "0" flag.
    /// </summary>
    private int today;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");

        // Seven flags, "0" for unclaimed and "1" for claimed; the default starts a first-time
        // player at day 0. The loop below reads indices 0 to 6, so the stored value needs at least
        // seven entries.
        string rewardInfo = PlayerPrefs.GetString("REWARD", "0,0,0,0,0,0,0");

        // Records the local time of this opening in a fixed year-first format.
        PlayerPrefs.SetString("REWARD_TIME", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
        PlayerPrefs.Save();

        dailyRewardInfo = rewardInfo.Split(',');

        coinCount = PriveLio.Wallet.GetItemCount("coin");

        coinText.text = string.Format("{0:#,##0}", coinCount);

        today = -1;

        // Worked case: "1,1,0,0,0,0,0" gives today = 2. Slot 2 shows offset 0 at 1.1 scale, slots
        // 3 to 6 show offsets 1 to 4, slots 0 and 1 show -1, and the saved string becomes
        // "1,1,1,0,0,0,0".
        for (int i = 0; i < 7; i++)
        {
            if ((today == -1) && (dailyRewardInfo[i] == "0"))
            {
                today = i;
                daily[i].SetUI(0);
                // The slot is marked and saved here, before the player presses claim, so reopening
                // the popup moves on to the next slot instead of offering this one again.
                dailyRewardInfo[i] = "1";
                SetDailyReward();

                daily[i].transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            }
            else if (dailyRewardInfo[i] == "0")
            {
                daily[i].SetUI(i - today);
                daily[i].transform.localScale = Vector3.one;
            }
            else
            {
                daily[i].SetUI(-1);
                daily[i].transform.localScale = Vector3.one;
            }
        }
        claimButton.SetActive(true);

        for (int i = 0; i < 5; i++)
        {
            coins[i].SetActive(false);
        }

        isCloseable = false;
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    /// <summary>
    /// Joins exactly the first seven flags back into the comma form that OnEnterPopup reads, then
    /// saves them.
    /// </summary>
    private void SetDailyReward()
    {
        string result = dailyRewardInfo[0];

        for (int i = 1; i < 7; i++)
        {
            result = result + "," + dailyRewardInfo[i];
        }

        PlayerPrefs.SetString("REWARD", result);
        PlayerPrefs.Save();
    }


    private void RewardItem(int day)
    {
        Debugger.Assert(day >= 0, "DailyPopupHandler day >= 0");
        // Day values outside 0 to 6 match no case, so nothing is granted, but the wallet is still
        // saved.
        switch (day)
        {
            case 0:
                PriveLio.Wallet.Gain("coin", 20, "daily");
                break;
            case 1:
                PriveLio.Wallet.Gain("coin", 30, "daily");
                PriveLio.Wallet.Gain("bomb", 1, "daily");
                break;
            case 2:
                PriveLio.Wallet.Gain("coin", 40, "daily");
                PriveLio.Wallet.Gain("rocket", 1, "daily");
                break;
            case 3:
                PriveLio.Wallet.Gain("coin", 60, "daily");
                break;
            case 4:
                PriveLio.Wallet.Gain("coin", 70, "daily");
                break;
            case 5:
                PriveLio.Wallet.Gain("coin", 80, "daily");
                break;
            case 6:
                PriveLio.Wallet.Gain("coin", 100, "daily");
                PriveLio.Wallet.Gain("bomb", 1, "daily");
                PriveLio.Wallet.Gain("rocket", 1, "daily");
                break;
        }
        PriveLio.Wallet.Save();
    }

    private void OnClickClaim()
    {
        BMSoundHelper.Play("common_button");

        StartCoroutine(CoDailyReward());

        // Hiding the button is also the guard that OnEscape checks, so the claim coroutine starts
        // only once per opening.
        claimButton.SetActive(false);
    }

    private IEnumerator CoCoinText()
    {
        // This runs only after RewardItem, so it reads the new total. The one-second wait starts
        // the count-up as the first coin reaches the icon (0.2 s + 1.0 s after the claim).
        coinCount = PriveLio.Wallet.GetItemCount("coin");

        yield return new WaitForSeconds(1.0f);

        Director.textMeshEx.IncreaseNumberWithAnimation(coinText, coinCount,0.5f);
    }

    IEnumerator CoDailyReward()
    {
        daily[today].GetReward();

        RewardItem(today);

        coinsRoot.transform.position = daily[today].item.transform.position;

        yield return new WaitForSeconds(0.2f);

        StartCoroutine(CoCoinText());

        // Three-point Catmull-Rom path: it starts at the day's item, ends at the top coin icon,
        // and has a midpoint 2 units left of the straight-line midpoint, so the coins curve. For
        // example, start (0,0) and end (4,6) give a midpoint of (0,3). The first two points take
        // the coin's z, which lies 3 units further along negative z than the item.
        Vector3[] path = new Vector3[3];

        for (int i = 0; i < 5; i++)
        {
            coins[i].SetActive(true);
            coins[i].transform.position = daily[today].item.transform.position + Vector3.back * 3;

            path[0] = daily[today].item.transform.position;
            path[2] = topCoinIcon.transform.position;
            path[1] = new Vector3((path[0].x + path[2].x) / 2f - 2, (path[0].y + path[2].y) / 2f, path[0].z);
            path[0].z = coins[i].transform.position.z;
            path[1].z = path[0].z;

            var tweenParms = new TweenParms()
              .Prop("position", new PlugVector3Path(path, PathType.CatmullRom))
              .OnComplete(() =>
              {

              });

            HOTween.To(coins[i].transform, 1.0f, tweenParms);

            yield return new WaitForSeconds(0.1f);

            BMSoundHelper.Play("common_getcoin");
        }

        // Timing: coin i starts at 0.2 + 0.1·i s and flies for 1.0 s, so the last coin lands at
        // 1.6 s. This wait puts the hide at 1.7 s, after every coin has landed.
        yield return new WaitForSeconds(1.0f);

        for (int i = 0; i < 5; i++)
        {
            coins[i].SetActive(false);
        }

        isCloseable = true;

        Scene.ClosePopup("DailyPopup");
    }

    /// <summary>
    /// Escape claims the reward instead of dismissing it. It is ignored once the claim has started,
    /// because the button is then hidden.
    /// </summary>
    private void OnEscape()
    {
        if (claimButton.activeSelf == false)
        {
            return;
        }

        BMSoundHelper.Play("common_button");

        StartCoroutine(CoDailyReward());

        claimButton.SetActive(false);
    }
}
