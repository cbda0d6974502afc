namespace PriveLio
{
    using System;
    using UnityEngine;

    /// <summary>
    /// What is known of this install and its play, kept in PlayerPrefs ("Profile." keys).
    /// Session times count the time since they were last written on top of the stored value.
    /// </summary>
    public static class Profile
    {
        private static float accumMark;
        private static float dailyMark;

        /// <summary>
        /// The advertising id comes from the device's ad service; off a device there is none.
        /// </summary>
        public static string ADID
        {
            get { return ""; }
        }

        /// <summary>
        /// Made once per install.
        /// </summary>
        public static string UUID
        {
            get
            {
                if (!PlayerPrefs.HasKey("Profile.UUID"))
                {
                    PlayerPrefs.SetString("Profile.UUID", Guid.NewGuid().ToString());
                    PlayerPrefs.Save();
                }
                return PlayerPrefs.GetString("Profile.UUID");
            }
        }

        /// <summary>
        /// Written by PlatformContext on the first run.
        /// </summary>
        public static string InstallTimeStr
        {
            get { return PlayerPrefs.GetString("Profile.InstallTime", ""); }
        }

        public static string InstallVersion
        {
            get { return PlayerPrefs.GetString("Profile.InstallVersion", ""); }
        }

        /// <summary>
        /// A developer setting for test builds (unlock-all and the data-set switch); off by default.
        /// </summary>
        public static bool IsEnableCheat { get; set; }

        public static string LastStageName
        {
            get { return PlayerPrefs.GetString("Profile.LastStageName", ""); }
            set { PlayerPrefs.SetString("Profile.LastStageName", value); }
        }

        public static int AccumSessionCount
        {
            get { return PlayerPrefs.GetInt("Profile.AccumSessionCount", 0); }
            set { PlayerPrefs.SetInt("Profile.AccumSessionCount", value); }
        }

        public static float AccumSessionTime
        {
            get { return PlayerPrefs.GetFloat("Profile.AccumSessionTime") + (Time.realtimeSinceStartup - accumMark); }
            set
            {
                PlayerPrefs.SetFloat("Profile.AccumSessionTime", value);
                accumMark = Time.realtimeSinceStartup;
            }
        }

        public static int DailySessionCount
        {
            get { return IsToday() ? PlayerPrefs.GetInt("Profile.DailySessionCount", 0) : 0; }
            set
            {
                float time = DailySessionTime;
                PlayerPrefs.SetInt("Profile.DailySessionCount", value);
                SetDaily(time);
            }
        }

        public static float DailySessionTime
        {
            get
            {
                float stored = IsToday() ? PlayerPrefs.GetFloat("Profile.DailySessionTime") : 0f;
                return stored + (Time.realtimeSinceStartup - dailyMark);
            }
        }

        /// <summary>
        /// Frames per second of the last frame.
        /// </summary>
        public static int FPS
        {
            get { return Time.unscaledDeltaTime > 0f ? (int)Mathf.Round(1f / Time.unscaledDeltaTime) : 0; }
        }

        /// <summary>
        /// Managed memory in use, in MB.
        /// </summary>
        public static int UsedMemory
        {
            get { return (int)(GC.GetTotalMemory(false) / (1024 * 1024)); }
        }

        private static bool IsToday()
        {
            return PlayerPrefs.GetString("Profile.DailyDate", "") == DateTime.Now.ToString("yyyy-MM-dd");
        }

        // Writes today's session time (the count of another day read as 0 before this).
        private static void SetDaily(float time)
        {
            PlayerPrefs.SetString("Profile.DailyDate", DateTime.Now.ToString("yyyy-MM-dd"));
            PlayerPrefs.SetFloat("Profile.DailySessionTime", time);
            dailyMark = Time.realtimeSinceStartup;
        }
    }
}
