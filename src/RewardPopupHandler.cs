/*
 * Star-box reward popup. On opening, it plays the box animation, picks a coin amount from how many
 * star boxes were already opened, and shows the claim button after one second. Claiming raises the
 * stored star count by 20, grants the coins, flies five coin sprites to the top icon while the
 * label counts up, then closes. The isClaim flag blocks a second claim and blocks escape once the
 * claim animation has begun.
 */
using PriveLio;
using UnityEngine;
using Data;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using TMPro;

public class RewardPopupHandler : MonoBehaviour, IPopupWnd
{

    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;

    public GameObject topCoinIcon;
    public GameObject[] coins;

    public Animator starRewardbox;
    public GameObject btnClaim;

    public TextMeshPro coinText;
    public TextMeshPro rewardCoinText;

    bool isClaim = false;

    int coinCount;
    int rewardCoin;

    /// <summary>
    /// Coins per box, indexed by boxes opened so far; the last entry repeats for every later box.
    /// </summary>
    int[] starBoxReward = { 5, 5, 10, 10, 15 };

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        btnClaim.SetActive(false);
        isClaim = false;

        for (int i = 0; i < 5; i++)
        {
            coins[i].SetActive(false);
        }

        SetText();

        // For non-negative counts, this equals useStarCount / 20 capped at 4. For example, 45
        // gives 65 / 20 - 1 = 2, so 10 coins; 80 or more gives 4, so 15 coins.
        int box = Mathf.Min((DataContainer<Data.Root>.Data.userdata.record.useStarCount + 20) / 20 - 1, 4);
        rewardCoin = starBoxReward[box];

        rewardCoinText.text = rewardCoin.ToString();

        StartCoroutine(CoStarBoxAnimation());
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    void SetText()
    {
        coinCount = PriveLio.Wallet.GetItemCount("coin");

        coinText.text = string.Format("{0:#,##0}", coinCount);
    }

    IEnumerator CoCoinText()
    {
        coinCount = PriveLio.Wallet.GetItemCount("coin");

        yield return new WaitForSeconds(1.0f);

        Director.textMeshEx.IncreaseNumberWithAnimation(coinText, coinCount, 0.5f);
    }

    public IEnumerator CoCoinAnimation()
    {
        isClaim = true;
  
        // Advanced by one box's worth before the grant, so the next opening picks the next reward
        // tier; the record and the wallet are both saved here.
        DataContainer<Data.Root>.Data.userdata.record.useStarCount += 20;
        DataContainer<Data.Root>.Data.userdata.SaveContext();

        PriveLio.Wallet.Gain("coin", rewardCoin, "StarBox");
        PriveLio.Wallet.Save();

        yield return new WaitForSeconds(0.1f);

        StartCoroutine(CoCoinText());

        Vector3[] path = new Vector3[3];

        for (int i = 0; i < 5; i++)
        {
            coins[i].SetActive(true);
            // Each coin restarts at its parent's origin before its path is built.
            coins[i].transform.localPosition = Vector3.zero;

            path[0] = coins[i].transform.position;
            path[2] = topCoinIcon.transform.position;
            path[1] = new Vector3((path[0].x + path[2].x) / 2f - 2, (path[0].y + path[2].y) / 2f, path[0].z);

            var tweenParms = new TweenParms()
              .Prop("position", new PlugVector3Path(path, PathType.CatmullRom))
              .OnComplete(() =>
              {

              });

            HOTween.To(coins[i].transform, 1.0f, tweenParms);

            yield return new WaitForSeconds(0.1f);

            BMSoundHelper.Play("common_getcoin");
        }

        yield return new WaitForSeconds(1.0f);

        for (int i = 0; i < 5; i++)
        {
            coins[i].SetActive(false);
        }

        // The popup closes 2.2 s after the claim: 0.1 + five staggers of 0.1 + 1.0 + 0.6.
        yield return new WaitForSeconds(0.6f);

        Scene.ClosePopup("RewardPopup");
    }
    
    public IEnumerator CoStarBoxAnimation()
    {
        starRewardbox.Play("play");

        BMSoundHelper.Play("clear_gift");

        yield return new WaitForSeconds(1.0f);
        btnClaim.SetActive(true);
    }

    void OnClickClaim()
    {
        if (isClaim == true)
            return;

        BMSoundHelper.Play("common_button");
        // Started by name, so renaming CoCoinAnimation breaks this call without a compile error.
        StartCoroutine("CoCoinAnimation");

       
    }

    void OnEscape()
    {
        if (isClaim == true)
            return;

        Scene.ClosePopup("RewardPopup");
    }
    
}
