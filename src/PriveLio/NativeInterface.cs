namespace PriveLio
{
    using GoogleMobileAds.Api;
    using UnityEngine;

    /// <summary>
    /// What the game asks of the device. Off a device (this build's host) there is no package
    /// manager or display service, so it answers from the build's own settings and the screen.
    /// </summary>
    public static class NativeInterface
    {
        private const string BundleIdentifier = "com.example.bubble";
        private const string BundleVersion = "1.0.0";

        public static string GetBundleIdentifier()
        {
            return BundleIdentifier;
        }

        public static string GetBundleVersion()
        {
            return BundleVersion;
        }

        /// <summary>
        /// The host reports no physical screen size, so it counts as a phone.
        /// </summary>
        public static bool IsTablet()
        {
            return false;
        }

        /// <summary>
        /// A smart banner is 32 dp high on screens up to 400 dp high, 50 dp up to 720 dp, else 90 dp.
        /// </summary>
        public static int GetBannerHeightInPixel(AdSize adSize)
        {
            float density = Density();
            float heightDp = Screen.height / density;
            float bannerDp = heightDp <= 400f ? 32f : (heightDp <= 720f ? 50f : 90f);
            return (int)Mathf.Round(bannerDp * density);
        }

        public static void ApplicationQuit()
        {
            Application.Quit();
        }

        // Pixels per dp. The host reports no display density; a phone's short side is taken as
        // 360 dp.
        private static float Density()
        {
            return Mathf.Max(1f, Mathf.Min(Screen.width, Screen.height) / 360f);
        }
    }
}
