// Stand-in for the games plugin: activating it makes it Social's platform, sign-in gives a local
// player, ReportScore keeps each board's best and ShowLeaderboardUI prints the boards.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        private static PlayGamesPlatform instance;
        private readonly Dictionary<string, long> boards = new Dictionary<string, long>();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => instance ??= new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance ??= new PlayGamesPlatform();
            return instance;
        }

        public ILocalUser localUser => this;

        public bool authenticated { get; private set; }

        /// <summary>
        /// Sign-in here always succeeds at once and calls back true, whereas the real plugin asks
        /// Google Play services and can report failure.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!boards.TryGetValue(board, out var best) || score > best)
            {
                boards[board] = score;
            }
            callback(true);
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log(boards.Count == 0 ? "leaderboards: no scores yet" : "leaderboards:");
            foreach (var board in boards)
            {
                Debug.Log("  " + board.Key + ": " + board.Value);
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}
