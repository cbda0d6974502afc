using UnityEngine;

/// <summary>
/// The game's calls to the sound player. The BGM and SFX switches persist in PlayerPrefs; with
/// SFX off nothing plays, with BGM off no BGM starts.
/// </summary>
public static class BMSoundHelper
{
    public static bool EnableBGM
    {
        get { return PlayerPrefs.GetInt("BMSound.EnableBGM", 1) == 1; }
        set { PlayerPrefs.SetInt("BMSound.EnableBGM", value ? 1 : 0); }
    }

    public static bool EnableSFX
    {
        get { return PlayerPrefs.GetInt("BMSound.EnableSFX", 1) == 1; }
        set { PlayerPrefs.SetInt("BMSound.EnableSFX", value ? 1 : 0); }
    }

    public static void Play(string clip, bool loop = false, float volume = 1f)
    {
        if (EnableSFX)
        {
            BMSound.Instance.Play(clip, loop, volume);
        }
    }

    /// <summary>
    /// The channel and fade matter only to real audio.
    /// </summary>
    public static void PlayBGM(string clip, int channel, bool loop, bool fade)
    {
        if (EnableBGM)
        {
            BMSound.Instance.PlayBGM(clip);
        }
    }

    public static void StopBGM(int channel, bool fade, float fadeTime)
    {
        BMSound.Instance.StopBGM();
    }

    public static bool IsPlaying(string clip)
    {
        return BMSound.Instance.IsPlaying(clip);
    }

    public static void SetMaxChannelForClip(string clip, int count)
    {
        BMSound.Instance.SetMaxChannel(clip, count);
    }
}
