/*
 * Schedules local notifications from the saved notice setting. RegisterAlarm first clears all
 * registered alarms and the per-day PlayerPrefs keys, then queues a month of daily reminders and,
 * when a reward time is stored, one reward reminder. Both registration methods return without
 * scheduling anything when notices are switched off.
 */
using UnityEngine;
using PriveLio;
using System;

public static class BunnyPopAlarm 
{
    public static void RegisterAlarm()
    {
        AllUnRegister();
        RegisterDailyAlarm();
        RegisterRewardDailyAlarm();
    }

    public static void RegisterDailyAlarm()
    {
        if(DataContainer<Data.Root>.Data.userdata.record.notice== false)
        {
            return;
        }

        string title = "Happy Bubble";
        string[] texts = { "⭐ 'Happy Bubble' is the best way to pass time.⭐", "⏰ Let's have a BUBBLE TIME! ⏰", "⏰ It's time to play 'Happy Bubble'! ⏰"
        , "⏰ It's time to train your brain with us! ⏰", "⭐ Come back and pop more bubbles! ⭐"};

        DateTime fireTick;
        // Queues 31 alarms, one at 19:00 on each day from today through 30 days ahead, under ids
        // DailyAlarm0 to DailyAlarm30, each with a randomly picked message.
        for (int i = 0; i < 31; i++)
        {
            fireTick = GetFireTickAfterDays( i);
            Alarm.Register("DailyAlarm" + i, title, texts[UnityEngine.Random.Range(0, texts.Length)], fireTick, false);
        }
    }

    public static void RegisterRewardDailyAlarm()
    {
        if (DataContainer<Data.Root>.Data.userdata.record.notice == false)
        {
            return;
        }

        // With no stored reward time there is nothing to count from, so no reward alarm is set.
        if (PlayerPrefs.GetString("REWARD_TIME", "NONE").Equals("NONE"))
        {
            return;
        }

        DateTime fireTick;

        // The key is known to be present here, so the fallback time is not reached; the stored
        // string is parsed with the current culture.
        DateTime now = DateTime.Parse(PlayerPrefs.GetString("REWARD_TIME", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")));

        // The reward reminder fires exactly one day after the stored reward time.
        fireTick = now.AddDays(1d);

        string title = "Happy Bubble";
        string text = "✨ Claim your daily reward and pop more bubbles! ✨";

        Alarm.Register("DailyRewardAlarm", title, text, fireTick, false);
    }

    static DateTime GetFireTickAfterDays(int days)
    {
        DateTime fireDay = DateTime.Now;
        fireDay = fireDay.AddDays(days);
        // Keeps the date of today plus days but fixes the time to 19:00:00.
        return new DateTime(fireDay.Year, fireDay.Month, fireDay.Day, 19, 0, 0);
    }

    public static void AllUnRegister()
    {
        Alarm.AllUnregister();

        // Deletes the PlayerPrefs entries with the BM_ALARM_ prefix for the same 31 ids that
        // RegisterDailyAlarm uses.
        for (int i = 0; i < 31; i++)
        {
            if (PlayerPrefs.HasKey("BM_ALARM_DailyAlarm" + i))
            {
                PlayerPrefs.DeleteKey("BM_ALARM_DailyAlarm" + i);
            }
        }
    }
}
