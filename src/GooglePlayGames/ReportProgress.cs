/*
 * Delegate shape for reporting a progress value against an id.
 */
using GooglePlayGames.BasicApi.Nearby;
using System;

namespace GooglePlayGames {
    internal delegate void ReportProgress(string id, double progress, System.Action<bool> callback);
}
