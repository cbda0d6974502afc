/*
 * Sends dotted event paths to Flurry: "a.b.c" posts event "a_b" with Data "c", then drops the last
 * word and posts "a" with Data "b", stopping when fewer than two words remain. With isRecursive
 * true, only the first post is sent.
 */
using System.Collections.Generic;
using PriveLio.Diagnostics;

public static class FlurryLogSender
{
	public static void LogRecord(string eventIdSet, bool isRecursive = false)
	{
		List<string> list = new List<string>(eventIdSet.Split('.'));
		Debugger.Assert(list.Count >= 2);
		while (2 <= list.Count)
		{
			Post(list);
			if (isRecursive)
			{
				break;
			}
			list.RemoveAt(list.Count - 1);
		}
	}

	private static void Post(List<string> wordlist)
	{
		string eventName = string.Join("_", wordlist.GetRange(0, wordlist.Count - 1).ToArray());
		string value = wordlist[wordlist.Count - 1];
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("Data", value);
		Log(eventName, dictionary);
	}

	public static void Log(string eventName, Dictionary<string, string> dic = null)
	{
		FlurryHelper.logEvent(eventName, dic, false);
	}
}
