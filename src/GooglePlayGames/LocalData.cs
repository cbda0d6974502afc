/*
 * Delegate that reports a progress value for an id and gets a bool result through its callback.
 */
using UnityEngine;

namespace GooglePlayGames
{
    internal delegate void ReportProgress(string id, double progress, System.Action<bool> callback);
}
