using UnityEngine;

/// <summary>
/// Marks an AudioSource (or a tk2dButton's source) as watched by the sound player; the
/// RegisterAudioObserver extensions add one per object. No audio plays here, so it has nothing
/// to report.
/// </summary>
public class AudioObserver : MonoBehaviour
{
}
