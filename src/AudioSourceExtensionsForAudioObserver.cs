/*
 * Returns the AudioObserver on an AudioSource's GameObject, adding one only when none exists, so
 * repeated calls share one observer.
 */
using UnityEngine;

public static class AudioSourceExtensionsForAudioObserver
{
	public static AudioObserver RegisterAudioObserver(this AudioSource source)
	{
		AudioObserver audioObserver = source.gameObject.GetComponent<AudioObserver>();
		if (null == audioObserver)
		{
			audioObserver = source.gameObject.AddComponent<AudioObserver>();
		}
		return audioObserver;
	}
}
