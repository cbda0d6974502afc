namespace PriveLio
{
    using System;
    using System.Globalization;
    using PriveLio.Diagnostics;
    using UnityEngine;

    /// <summary>
    /// The platform object and the device-wide answers (EU user, GDPR consent, system alerts).
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// The object carrying the framework's contexts (made by Init, kept across scene loads).
        /// </summary>
        public static GameObject Info { get; private set; }

        private static readonly string[] euCountries = new string[]
        {
            "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT",
            "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "GB", "IS", "LI", "NO"
        };

        /// <summary>
        /// Creates the platform object with the contexts read through PriveLio.Context: the app
        /// (BMPlatform), AppsFlyer, the analytics (DWATT; Flurry on a device), the store (UncleBill,
        /// which also loads the wallet) and the ads (AdManager). Once per run.
        /// </summary>
        public static void Init()
        {
            if (Info != null)
            {
                return;
            }
            Info = new GameObject("PlatformInfo");
            UnityEngine.Object.DontDestroyOnLoad(Info);

            Context.BMPlatform = Info.AddComponent<PlatformContext>();
            Context.AppsFlyerHelper = Info.AddComponent<AppsFlyerManager>();
            Context.DWATT = Info.AddComponent<DWATTHelper>();
            if (Application.platform == RuntimePlatform.Android)
            {
                // Sets Context.Flurry itself.
                Info.AddComponent<FlurryHelper>();
            }
            Context.UncleBill = Info.AddComponent<UncleBillContext>();
            Context.AdManager = Info.AddComponent<AdManager>();
        }

        /// <summary>
        /// A user in the EU (or EEA, UK), by the region of the current culture.
        /// </summary>
        public static bool IsEU()
        {
            string culture = CultureInfo.CurrentCulture.Name;
            if (string.IsNullOrEmpty(culture) || CultureInfo.CurrentCulture.IsNeutralCulture)
            {
                return false;
            }
            try
            {
                return Array.IndexOf(euCountries, new RegionInfo(culture).TwoLetterISORegionName) >= 0;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Consent given in the device's GDPR dialog, kept in PlayerPrefs.
        /// </summary>
        public static bool IsGDPRAgreed
        {
            get { return PlayerPrefs.GetInt("PriveLio.GDPRAgreed", 0) == 1; }
        }

        /// <summary>
        /// Calls callback with value when there is one; an exception in it is logged, not passed on.
        /// </summary>
        public static void SafeCallback<T>(Action<T> callback, T value)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback(value);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Names why the app is about to leave to another one (a store page, an ad, mail), so the
        /// return can be told from a fresh resume.
        /// </summary>
        public static void SetRecoverPoint(string name)
        {
            Debugger.Log("Platform.SetRecoverPoint : " + name);
        }

        /// <summary>
        /// A system dialog. There is none off a device: the alert goes to the log and is answered
        /// with its first button on the next frame.
        /// </summary>
        public static void SystemAlert(string title, string message, string ok, string cancel, Action<bool> callback)
        {
            Debug.Log("Platform.SystemAlert : " + title + " - " + message + " [" + ok + (cancel != null ? " / " + cancel : "") + "]");
            TaskManager.DoNextFrame(() => SafeCallback(callback, true));
        }
    }
}
