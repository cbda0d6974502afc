using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sound player. There is no audio here: it keeps what is playing (the BGM and looping clips)
/// and the plays of each clip in the current frame, skipping those past the clip's channel limit.
/// </summary>
public class BMSound : SingletonMonoBehaviour<BMSound>
{
    /// <summary>
    /// Logs a warning when a play is skipped for want of a channel.
    /// </summary>
    public bool warnOnSkip = true;

    private readonly Dictionary<string, int> maxChannels = new Dictionary<string, int>();
    private readonly Dictionary<string, int> framePlays = new Dictionary<string, int>();
    private readonly HashSet<string> loops = new HashSet<string>();
    private float playFrame = -1f;
    private string bgm;

    // The player (and the BGM it keeps) lasts across scene loads.
    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public void SetMaxChannel(string clip, int count)
    {
        maxChannels[clip] = count;
    }

    /// <summary>
    /// False when the clip already plays on all of its channels this frame.
    /// </summary>
    public bool Play(string clip, bool loop, float volume)
    {
        // Each frame has its own realtimeSinceStartup.
        if (playFrame != Time.realtimeSinceStartup)
        {
            playFrame = Time.realtimeSinceStartup;
            framePlays.Clear();
        }
        int count;
        framePlays.TryGetValue(clip, out count);
        int max;
        if (maxChannels.TryGetValue(clip, out max) && count >= max)
        {
            if (warnOnSkip)
            {
                Debug.LogWarning("BMSound : no channel left for " + clip);
            }
            return false;
        }
        framePlays[clip] = count + 1;
        if (loop)
        {
            loops.Add(clip);
        }
        return true;
    }

    public void PlayBGM(string clip)
    {
        bgm = clip;
    }

    public void StopBGM()
    {
        bgm = null;
    }

    public bool IsPlaying(string clip)
    {
        return clip == bgm || loops.Contains(clip);
    }
}
