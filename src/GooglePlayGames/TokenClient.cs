using System;

namespace GooglePlayGames {
    /// <summary>
    /// Gets account tokens and email. Set the request flags before FetchTokens so that it fetches
    /// the matching values.
    /// </summary>
    internal interface TokenClient {
        /// <summary>
        /// Gets the email address associated with the currently logged in account,
        /// or null if that information was not requested or is not available.
        /// In most cases, calling this method means performing file I/O
        /// and therefore should NOT be called from the game thread.
        /// The email address is only available if the RequestEmail() flag
        /// in the PlayGamesClientConfiguration was set when configuring the adapter.
        /// </summary>
        string GetEmail();

        /// <summary>
        /// Gets the OAuth 2.0 authorization code.
        /// In most cases, calling this method means performing file I/O
        /// and therefore should NOT be called from the game thread.
        /// Only available if <see cref="PlayGamesPlatform.SetServerAuthCodeClient"/> was set to true
        /// </summary>
        string GetAuthCode();

        /// <summary>
        /// Returns the ID token when SetRequestIdToken was enabled.
        /// </summary>
        string GetIdToken();

        void Signout();

        void SetRequestAuthCode(bool flag, bool forceRefresh);
        void SetRequestEmail(bool flag);
        void SetRequestIdToken(bool flag);
        void SetWebClientId(string webClientId);
        void SetAccountName(string accountName);
        void AddOauthScopes(string[] scopes);
        void SetHidePopups(bool flag);

        /// <summary>
        /// Tells whether FetchTokens still needs to run for the current request settings.
        /// </summary>
        bool NeedsToRun();

        void FetchTokens(System.Action callback);
    }
}
