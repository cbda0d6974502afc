/*
 * Relays Android memory-trim callbacks into Unity's log. StartReporting creates one proxy for the
 * Java listener interface and hands it to the application's SetListener; Java then calls
 * onTrimMemory, which logs the level and pss against total system memory.
 */
using UnityEngine;

namespace PriveLio
{
	public class MemoryReporter : AndroidJavaProxy 
	{
		const int TRIM_MEMORY_RUNNING_LOW = 10;
		const int TRIM_MEMORY_MODERATE = 5;
		const int TRIM_MEMORY_COMPLETE = 15;

		/// <summary>
		/// Non-null once reporting has started, so repeated StartReporting calls only warn.
		/// </summary>
		static MemoryReporter mr = null;

		public static void StartReporting()
		{
			if(mr == null)
			{
				mr = new MemoryReporter();
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
				jc.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplication").Call("SetListener" ,mr);
			}
			else
				Debug.LogWarning ("MemoryReporter aleady running...");
		}

		public MemoryReporter() : base("com.privelio.privelioext.MemoryListener") {}

		public void onTrimMemory(int level, string pss)
		{
			// For example, pss "120" with 2048 MB of system memory gives "120/2048".
			string useratio = string.Format("{0}/{1}",pss, SystemInfo.systemMemorySize);
			switch (level) 
			{
			case TRIM_MEMORY_MODERATE:
				break;
			case TRIM_MEMORY_RUNNING_LOW:
				break;
			case TRIM_MEMORY_COMPLETE:
				break;
			}
			Debug.Log (string.Format ("MemoryReporter.OnTrimMemory({0}) : {1}mb", level, useratio));
		}
	}
}
