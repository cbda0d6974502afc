using System;
using System.Collections.Generic;
using PriveLio;
using PriveLio.Promotion;
using UnityEngine;

/// <summary>
/// Runs the ads that an AdManagerMode mask names (banner, interstitial, rewarded video) with the
/// orders of PriveLio.Promotion.Configuration. The one instance lives in Context.AdManager; the
/// static calls create it when needed.
/// </summary>
public class AdManager : MonoBehaviour
{
    public enum AdType
    {
        BANNER,
        INTERSTITIAL,
        VIDEO
    }

    public bool VideoAdShown = false;

    private Configuration config = null;
    private Banner banner = null;
    private Interstitial interstitial = null;
    private Video video = null;

    // Interstitials are held back until this time (Time.realtimeSinceStartup).
    private float skipUntil = 0f;
    private float lastInterstitialTime = -1f;
    private HashSet<string> openZones = new HashSet<string>();

    private static AdManager Instance
    {
        get
        {
            if (Context.AdManager == null)
            {
                var go = new GameObject("AdManager");
                DontDestroyOnLoad(go);
                Context.AdManager = go.AddComponent<AdManager>();
            }
            return Context.AdManager;
        }
    }

    void Awake()
    {
        Context.AdManager = this;
    }

    void OnDestroy()
    {
        StopImpl();
    }

    /// <summary>
    /// Starts each ad the mask names that is not running yet (AdManagerMode bits).
    /// </summary>
    public static void Run(int mask)
    {
        Instance.RunImpl(mask);
    }

    public static void Stop()
    {
        Instance.StopImpl();
    }

    public static void SkipInterstitial(int seconds)
    {
        Instance.skipUntil = Time.realtimeSinceStartup + seconds;
    }

    public static bool IsPossibleToShowVideo()
    {
        var video = Instance.video;
        return video != null && video.IsLoaded;
    }

    /// <summary>
    /// Shows a rewarded video; the callback hears whether the reward was earned, and false at
    /// once when no video is loaded.
    /// </summary>
    public static void ShowVideo(string zone, Action<bool> callback)
    {
        if (!IsPossibleToShowVideo())
        {
            Platform.SafeCallback(callback, false);
            return;
        }
        Instance.video.Show(zone, callback);
    }

    public static void BannerReload()
    {
        if (Instance.banner != null)
            Instance.banner.Reload();
    }

    public static int GetBannerHeightInPixel()
    {
        return Instance.banner != null ? Instance.banner.GetBannerHeightInPixel() : 0;
    }

    void RunImpl(int mask)
    {
        if (config == null)
        {
            config = Configuration.GetConfig();
            string result = (config != null) ? config.Validate() : "Error: no configuration";
            if (result != "success")
            {
                Debug.LogError("AdManager.Run : " + result);
                config = null;
                return;
            }
        }

        if ((mask & AdManagerMode.Banner) != 0 && banner == null)
        {
            Order order = FirstOrder(AdType.BANNER);
            if (order != null)
            {
                banner = Banner.Create(order.adNetwork, order.primaryKey);
                banner.Initialize();
                Banner loading = banner;
                banner.Load((success) =>
                {
                    if (success && loading == banner)
                        banner.Show();
                });
            }
        }

        if ((mask & AdManagerMode.Interstitial) != 0 && interstitial == null)
        {
            Order order = FirstOrder(AdType.INTERSTITIAL);
            if (order != null)
            {
                interstitial = Interstitial.Create(order.adNetwork, order.primaryKey, order.placementID);
                interstitial.Initialize();
                interstitial.Load();
            }
        }

        if ((mask & AdManagerMode.Video) != 0 && video == null)
        {
            Order order = FirstOrder(AdType.VIDEO);
            if (order != null)
            {
                video = Video.Create(order.adNetwork, order.primaryKey, order.placementID);
                video.Initialize();
                video.Load(null);
            }
        }
    }

    void StopImpl()
    {
        if (banner != null)
            banner.Destroy();
        if (interstitial != null)
            interstitial.Destroy();
        if (video != null)
            video.Destroy();
        banner = null;
        interstitial = null;
        video = null;
    }

    Order FirstOrder(AdType type)
    {
        var orders = config.GetOrdersByFilter(type);
        return (orders != null) ? orders[0] : null;
    }

    /// <summary>
    /// A zone is a screen by name (the current scene or an open popup): its opening is the zone's
    /// IN and its closing the zone's OUT.
    /// </summary>
    void Update()
    {
        if (config == null || config.zoneList == null)
            return;

        GameObject scene = Scene.CurrentScene();
        string sceneName = (scene != null) ? scene.name : null;
        foreach (InterstitialZone zone in config.zoneList)
        {
            bool open = (zone.Name == sceneName) || Scene.IsPopupOpen(zone.Name);
            if (open == openZones.Contains(zone.Name))
                continue;

            if (open)
                openZones.Add(zone.Name);
            else
                openZones.Remove(zone.Name);
            OnZone(zone.Name, open);
        }
    }

    /// <summary>
    /// Shows the loaded interstitial for a matching zone unless SkipInterstitial holds it back or
    /// fewer than the zone's Interval seconds passed since the last one.
    /// </summary>
    void OnZone(string zoneName, bool isEnter)
    {
        if (interstitial == null)
            return;

        InterstitialZone zone = config.GetZoneByCondition(zoneName, isEnter);
        if (zone == null)
            return;

        float now = Time.realtimeSinceStartup;
        if (now < skipUntil)
            return;
        if (lastInterstitialTime >= 0f && now - lastInterstitialTime < zone.Interval)
            return;
        if (!interstitial.IsLoaded)
            return;

        lastInterstitialTime = now;
        interstitial.Show(zoneName, null, null);
    }
}
