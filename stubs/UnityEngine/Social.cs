// Stand-in for Unity's Social API, which hands each call to the active platform (the games plugin
// once it is activated), and for Unity Ads: ready once initialized, Show prints that an ad was shown.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportScore(long score, string board, Action<bool> callback);

        void ShowLeaderboardUI();
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Declared for Menu.cs's import; nothing calls it.</summary>
    public class GameCenterPlatform
    {
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);

        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        private static bool ready;

        public static bool isSupported => true;

        public static void Initialize(string gameId, bool testMode) => ready = true;

        public static bool IsReady() => ready;

        public static void Show() => Debug.Log("ad shown");
    }
}
