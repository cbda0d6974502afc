using System;
using PriveLio;
using UnityEngine;

/// <summary>
/// The app's identity on the platform object (Context.BMPlatform). On its first run it records
/// the install time and version that Profile reports.
/// </summary>
public class PlatformContext : MonoBehaviour
{
    public enum StoreType
    {
        GoogleStore
    }

    public string appID;
    public bool isFirstRun;
    public StoreType storeType = StoreType.GoogleStore;

    void Awake()
    {
        // The app id is the last part of the bundle identifier, as DWATTLight takes it.
        string[] bundleIds = NativeInterface.GetBundleIdentifier().Split('.');
        appID = bundleIds[bundleIds.Length - 1];

        isFirstRun = !PlayerPrefs.HasKey("Profile.InstallTime");
        if (isFirstRun)
        {
            PlayerPrefs.SetString("Profile.InstallTime", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
            PlayerPrefs.SetString("Profile.InstallVersion", NativeInterface.GetBundleVersion());
            PlayerPrefs.Save();
        }
    }
}
