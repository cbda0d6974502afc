/*
 * Tests of the ad layer, run on the simulated EngineHost. Each test starts from a reset host, its
 * own temporary prefs folder and an initialised Platform, then moves simulated time with Run and
 * RunUntil. It drives popups and ad calls and checks results by counting lines in EngineHost.Log.
 * PlayerPrefs values and the current culture act as inputs that each test sets for itself.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using PriveLio;
using PriveLio.GDPR.Promotion;
using PriveLio.Promotion;
using UnityEngine;
using Xunit;

public class AdsTests : IDisposable
{
    /// <summary>
    /// A unique folder per test instance, so tests never share saved prefs; Dispose deletes it.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), "adstests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Kept so Dispose can undo a test that switches culture, such as the de-DE one below.
    /// </summary>
    readonly CultureInfo culture = CultureInfo.CurrentCulture;

    /// <summary>
    /// xUnit builds one instance per test, so every test gets this fresh setup and 0.1 simulated
    /// seconds before its body runs.
    /// </summary>
    public AdsTests()
    {
        EngineHost.Reset();
        EngineHost.PrefsFolder = prefs;
        DataContainer<Data.Root>.SetPostfix("A");
        Platform.Init();
        EngineHost.Run(0.1f);
    }

    public void Dispose()
    {
        CultureInfo.CurrentCulture = culture;
        EngineHost.Reset();
        if (Directory.Exists(prefs)) Directory.Delete(prefs, true);
    }

    /// <summary>
    /// Counts lines that contain the text anywhere, not exact matches.
    /// </summary>
    static int Logged(string text)
    {
        return EngineHost.Log.Count(line => line.Contains(text));
    }

    [Fact]
    public void ConfigurationAcceptsOnlyAdMobOrders()
    {
        Configuration shipped = Configuration.GetConfig();
        Assert.Equal("success", shipped.Validate());

        // One admob banner order and one unityads video order. The zone list is copied from the
        // shipped config so that only the orders differ from it.
        Configuration other = Configuration.LoadFromJson("[{\"adNetwork\":\"admob\",\"adType\":\"BANNER\",\"primaryKey\":\"b\"},{\"adNetwork\":\"unityads\",\"adType\":\"VIDEO\",\"primaryKey\":\"v\"}]");
        other.zoneList = shipped.zoneList;
        Assert.Equal("Error: admob is not exist!", other.Validate());
    }

    /// <summary>
    /// Returns the running total of shows in the log, not this round's, so repeated calls give 1,
    /// 1, 1, 2 in the test below.
    /// </summary>
    int ShowsAfterOpeningAndClosing(string popup)
    {
        Scene.ShowPopup(popup);
        EngineHost.Run(0.5f);
        Scene.ClosePopup(popup);
        EngineHost.Run(0.5f);
        return Logged("InterstitialAd.Show()");
    }

    [Fact]
    public void InterstitialZoneWaitsItsIntervalAndTheSkip()
    {
        // The zone list cached in PlayerPrefs wins over the shipped one.
        PlayerPrefs.SetString("InterstitialZone", "[{\"Name\":\"MoreBubblesPopup\",\"When\":\"OUT\",\"Interval\":30}]");
        AdManager.Run(AdManagerMode.Interstitial);
        EngineHost.Run(0.2f);

        Assert.Equal(1, ShowsAfterOpeningAndClosing("MoreBubblesPopup"));
        // About a second later the 30-second interval has not passed, so the total stays 1.
        Assert.Equal(1, ShowsAfterOpeningAndClosing("MoreBubblesPopup"));
        EngineHost.Run(30f);
        // The interval has now passed, but the 60-second skip still holds the ad back, so the
        // total stays 1.
        AdManager.SkipInterstitial(60);
        Assert.Equal(1, ShowsAfterOpeningAndClosing("MoreBubblesPopup"));
        // With the skip also over, the second show is logged and the total becomes 2.
        EngineHost.Run(60f);
        Assert.Equal(2, ShowsAfterOpeningAndClosing("MoreBubblesPopup"));

        AdManager.Stop();
        EngineHost.Run(30f);
        Assert.Equal(2, ShowsAfterOpeningAndClosing("MoreBubblesPopup"));
    }

    [Fact]
    public void RewardedVideoRewardsItsCallerAndOfflineShowsTheAlert()
    {
        // The video singleton outlives a test; one another test left loaded is used up first.
        if (RewardBasedVideoAd.Instance.IsLoaded()) RewardBasedVideoAd.Instance.Show();

        // A video asked for before one has loaded answers at once that nothing was earned.
        Video early = Video.Create("admob", "admob-rewardvideo", null);
        early.Initialize();
        bool? earned = null;
        early.Show("rvzone", result => earned = result);
        early.Destroy();
        // Assert.False fails on null, so the callback must already have run, with false.
        Assert.False(earned);

        RewardVideoAd.Init();
        AdManager.Run(272);
        // The result is asserted, so the video must load within one simulated second.
        Assert.True(EngineHost.RunUntil(RewardVideoAd.IsPossibleToShowVideo, 1f));
        bool? rewarded = null;
        RewardVideoAd.ShowVideo(result => rewarded = result);
        EngineHost.RunUntil(() => rewarded != null, 1f);
        Assert.True(rewarded);
        Assert.True(Context.AdManager.VideoAdShown);
        Assert.Equal(1, PlayerPrefs.GetInt("REWARD_COUNT"));

        // The next video has loaded, but a sixth on the same day is not offered.
        Assert.True(EngineHost.RunUntil(RewardVideoAd.IsPossibleToShowVideo, 1f));
        PlayerPrefs.SetInt("REWARD_COUNT", 5);
        Assert.False(RewardVideoAd.IsPossibleToShowVideo());
        // Restored so that the offline check below can fail only for lack of internet.
        PlayerPrefs.SetInt("REWARD_COUNT", 1);

        // Offline none is offered and the continue popup alerts.
        EngineHost.InternetReachable = false;
        Assert.False(RewardVideoAd.IsPossibleToShowVideo());
        Scene.ShowPopup("ContinuePopup", 0);
        EngineHost.Run(0.5f);
        Scene.SendMessage<ContinuePopupHandler>("OnClickWatchAndPlay");
        EngineHost.Run(0.5f);
        Assert.True(Scene.IsPopupOpen("AlertPopup"));
    }

    [Fact]
    public void EuUserWithoutConsentGetsNonPersonalAds()
    {
        // This test sets German culture so that the user counts as one in the EU; Dispose restores
        // the culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        AdManager.Run(AdManagerMode.Banner);
        EngineHost.Run(0.2f);
        Assert.Equal(1, Logged("BannerView.LoadAd(admob-banner, {npa=1})"));
        Assert.Equal(1, Logged("BannerView.Show()"));

        PlayerPrefs.SetInt("PriveLio.GDPRAgreed", 1);
        AdManager.BannerReload();
        EngineHost.Run(0.2f);
        // Each load string is counted on its own, so the npa=1 line from the first load does not
        // affect this count.
        Assert.Equal(1, Logged("BannerView.LoadAd(admob-banner, {npa=0})"));

        GDPRAgreeAdvertisement.GDPRAgree(false);
        Assert.Equal(1, Logged("InMobi.UpdateGDPRConsent(gdpr_consent_available=true,gdpr=0)"));
    }
}
