using UnityEngine;
using System;

namespace PriveLio
{
    /// <summary>
    /// Progress lives in PlayerPrefs: flags "PriveLioDailyReward1" to "PriveLioDailyReward{limit}" (1
    /// = claimed) plus the last claim time under "PriveLioDailyRewardDateTime".
    /// </summary>
    public static class DailyReward
    {
        public enum TIME_TYPE
        {
            HOUR_24 = 0,
            DAY_1 = 1,
        }

        public static bool isRepeatDailyReward = false; // 1주일마다 반복 여부
        public static bool isProgressive = false; // 계속해서 누적하도록 하기
        public static int limit = 7;
        // 보상 버튼을 보이게 할 조건(24시간 뒤 혹은 다음 날짜)
        public static TIME_TYPE timeType = TIME_TYPE.HOUR_24;

        public static bool IsRewardDay()
        {
            DateTime time = new DateTime();
            // A missing or unparsable saved time, as on first run, counts as a reward day.
            if (DateTime.TryParse(PlayerPrefs.GetString("PriveLioDailyRewardDateTime"), out time))
            {
                DateTime date = time.AddDays(1);
                // HOUR_24: a claim at 10:00 opens the next one only after 10:00 the following day.
                if (timeType == TIME_TYPE.HOUR_24)
                {
                    if (date < DateTime.Now)
                    {
                        return true;
                    }else
                    {
                        return false;
                    }
                }
                else
                {
                    // DAY_1: any other local calendar date qualifies, so a claim at 23:59 opens
                    // the next one a minute later.
                    if (time.ToString("yyyy-MM-dd").Equals(DateTime.Now.ToString("yyyy-MM-dd")))
                    {
                        return false;
                    }else
                    {
                        // 보상 받기 버튼 노출
                        return true;
                    }
                }
            }
            else
            {
                return true;
            }
        }

        public static void ResetRewardDays()
        {
            // Flags are 1-based, from 1 to limit.
            for (int i = 1; i <= limit; i++)
            {
                PlayerPrefs.SetInt("PriveLioDailyReward" + i.ToString(), 0);
                PlayerPrefs.Save();
            }
        }

        public static bool HasRecivedReward(int rewardDay)
        {
            int rewarded = PlayerPrefs.GetInt("PriveLioDailyReward" + rewardDay.ToString(), 0);
            if (rewarded > 0)
            {
                // 오늘 받은 Daily Reward = return true;
                return true;
            }else
            {
                // 오늘 받지 않은 Daily Reward = return false;
                return false;
            }
        }
        /// <summary>
        /// GetRewardDay asserts IsRewardDay, so call this only while a reward is open. The day is
        /// picked before the new time is stored, because the non-progressive count depends on the
        /// previous claim time.
        /// </summary>
        public static void MarkTodayReward()
        {
            // 지급 성공 했으면
            int day = GetRewardDay();
            // 성공시 체크표시로 보이게 PlayerPrefs Key에 오늘의 기록을 보관(hidden)
            PlayerPrefs.SetInt("PriveLioDailyReward" + day.ToString(), 1);
            DateTime date = DateTime.Now;

            // 다음날 체크하는걸 위해 오늘 날짜 기록(해당 날짜의 hidden 값도 체크)
            PlayerPrefs.SetString("PriveLioDailyRewardDateTime", date.ToString("yyyy/MM/dd HH:mm:ss"));
            PlayerPrefs.Save();
        }

        public static int GetRewardDay()
        {
            Diagnostics.Debugger.Assert(IsRewardDay(), "DailyReward.GetRewardDay : IsRewardDay false");
           
            int day = -1;
            if (isProgressive)
            {
                day = GetProgressiveTypeRewardDay();
            }
            else
            {
                day = GetNotProgressiveTypeRewardDay();
            }

            return day;
        }

        /// <summary>
        /// Returns the first unclaimed day, however much time has passed. If every day is claimed,
        /// it clears the flags and returns 1 when repeating, otherwise -1.
        /// </summary>
        private static int GetProgressiveTypeRewardDay()
        {
            int progress = -1;

            for (int i = 1; i <= limit; i++)
            {
                int receiveDay = PlayerPrefs.GetInt("PriveLioDailyReward" + i.ToString(), 0);
                if (receiveDay == 0)
                {
                    progress = i;
                    break;
                }
            }

            // 기존 Day7까지 보상을 다 받았다면 체크표시 초기화 후 Day1부터 시작
            if (progress == -1 && isRepeatDailyReward)
            {
                progress = 1;
                ResetRewardDays();
            }

            return progress;
        }

        /// <summary>
        /// Returns the highest claimed day plus whole days elapsed since the last claim (calendar
        /// days under DAY_1). For example, with day 3 claimed and 2 days 5 hours gone, the result is
        /// 5, so missed days are skipped.
        /// </summary>
        private static int GetNotProgressiveTypeRewardDay()
        {
            int progress = -1;
            // 기존 기록을 불러옴 
            DateTime rewardDate = new DateTime();
            DateTime current = DateTime.Now;          // 오늘 날짜
            if (DateTime.TryParse(PlayerPrefs.GetString("PriveLioDailyRewardDateTime"), out rewardDate))
            {
                for (int i = 1; i <= limit; i++)
                {
                    int receiveDay = PlayerPrefs.GetInt("PriveLioDailyReward" + i.ToString(), 0);
                    if (receiveDay > 0)
                    {
                        progress = i;
                    }
                }

                // 기록과 현재 날짜 차이에 따라 몇일 치를 받을 수 있는지 체크함
                // DAY_1 counts calendar days, as IsRewardDay does: a claim at 23:00 gives 1 just after
                // midnight.
                TimeSpan diff = (timeType == TIME_TYPE.DAY_1) ? current.Date - rewardDate.Date : current - rewardDate;
                // TimeSpan.Days truncates, so 1 day 23 hours adds only 1.
                progress += diff.Days;

                // 기존 Day7까지 보상을 다 받았다면 체크표시 초기화 후 Day1부터 시작
                if (progress > limit)
                {
                    if (isRepeatDailyReward)
                    {
                        progress = 1;
                        ResetRewardDays();
                    }else
                    {
                        progress = -1;
                    }
                }
            }else
            {
                // Nothing was ever claimed, so this is day 1.
                progress = 1;
            }

            return progress;
        }
    }
}
