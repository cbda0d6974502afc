using System;
using static PriveLio.Context;
using UnityEngine;

/// <summary>
/// Daily cap on rewarded videos, kept in PlayerPrefs as a shown-count plus the local midnight of
/// the day that count belongs to.
/// </summary>
public static class RewardVideoAd
{
    // 일일 최대 리워드 요청 개수
    private static int DAILY_REWARD_COUNT = 5;
    private static int DAY = 1;
    private static string rewardDateKey = "REWARD_DATE";
    private static string rewardCountKey = "REWARD_COUNT";

    private static bool isPossibleToCoinRoulette;

    /// <summary>
    /// Clears the roulette flag and, if a new day has started, zeroes the stored count.
    /// </summary>
    public static void Init()
    {
        isPossibleToCoinRoulette = false;
        SetRewardDate();
    }

    public static bool IsPossibleToCoinRoulette()
    {
        return isPossibleToCoinRoulette;
    }

    public static bool IsPossibleToShowVideo()
    {
        // Offline is refused here, so AdManager is never asked when there is no network.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }

        // A loaded video is offered only while today's count is under the daily cap.
        return AdManager.IsPossibleToShowVideo() && IsAvailableReward();
    }

    public static void SetPossibleToCoinRoulette(bool isPossible)
    {
        isPossibleToCoinRoulette = isPossible;
    }

    public static void ShowVideo(Action<bool> callback)
    {
        AdManager.ShowVideo("rvzone", (result) =>
        {
            // An earned reward counts towards the daily cap. The caller's callback runs before the
            // banner reload, and the reload happens whatever the result.
            if (result)
                SetRewardCount();
            callback(result);
            AdManager.BannerReload();
        });
    }

    // 리워드 광고 보여준 개수 증가
    public static void SetRewardCount()
    {
        int count = PlayerPrefs.GetInt(rewardCountKey, 0);
        count = count + 1;
        PlayerPrefs.SetInt(rewardCountKey, count);
        PlayerPrefs.Save();
    }

    // 리워드 광고 오늘 가능한지 체크
    private static bool IsAvailableReward()
    {
        bool isAvailable = false;
        string startTimeValue = PlayerPrefs.GetString(rewardDateKey, "NONE");
        if (startTimeValue == "NONE")
        {
            isAvailable = true;
        }
        else
        {
            // Both sides are midnights, so Days counts calendar days: yesterday 23:59 and today
            // 00:01 give 1. A clock set back gives a negative value and counts as the same day.
            System.TimeSpan termTime = System.DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd 00:00:00")) - System.DateTime.Parse(startTimeValue);
            if (termTime.Days < DAY)
            {
                // On the same day, a request is allowed while fewer than DAILY_REWARD_COUNT were
                // shown, so with the cap at 5 the sixth is refused.
                if (PlayerPrefs.GetInt(rewardCountKey, 0) < DAILY_REWARD_COUNT)
                {
                    isAvailable = true;
                    return isAvailable;
                }
            }
            else
            {
                // On a later day the count restarts before the request is allowed.
                SetRewardDate();
                isAvailable = true;
            }
        }
        return isAvailable;
    }

    private static void SetRewardDate()
    {

        // "NONE" means no date was ever stored.
        string startTimeValue = PlayerPrefs.GetString(rewardDateKey, "NONE");
        if (startTimeValue == "NONE")
        {
            PlayerPrefs.SetInt(rewardCountKey, 0);
            PlayerPrefs.SetString(rewardDateKey, DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));
            PlayerPrefs.Save();
        }
        else
        {
            System.TimeSpan termTime = System.DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd 00:00:00")) - System.DateTime.Parse(startTimeValue);
            if (termTime.Days > 0)
            {
                PlayerPrefs.SetInt(rewardCountKey, 0);
                PlayerPrefs.SetString(rewardDateKey, DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));
                PlayerPrefs.Save();
            }
        }
    }

    // 광고제거 보상이 수혜자에게 보상 팝업 알림 출력이 된 적이 있는가?
    public static bool IsShowRewardAdAlaertPopup()
    {
        bool isShow = false;
        // Returns true until SetShowRewardAdAlertPopup stores 1, so the popup is shown once per
        // install.
        int isShowValue = PlayerPrefs.GetInt("REWARD_VIDEOAD_POPUP", 0);
        if (isShowValue == 0)
        {
            isShow = true;
        }
        return isShow;
    }

    // 광고제거 보상이 수혜자에게 보상 팝업 알림 출력이 된 곳에 진입하면 다시 팝업을 출력하지 않음
    public static void SetShowRewardAdAlertPopup()
    {
        PlayerPrefs.SetInt("REWARD_VIDEOAD_POPUP", 1);
        PlayerPrefs.Save();
    }
}
