using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;
using System;

namespace GooglePlayGames
{
    /// <summary>
    /// Platform-specific factory for configuration and token clients, plus the player stats lookup.
    /// </summary>
    internal interface IClientImpl
    {
        /// <summary>
        /// Factory method to create a PlatformConfiguration
        /// </summary>
        /// <param name="clientConfig">Client config.</param>
        PlatformConfiguration CreatePlatformConfiguration(
            PlayGamesClientConfiguration clientConfig);

        /// <summary>
        /// Factory method to create a TokenClient
        /// </summary>
        /// <param name="reset">If set to <c>true</c> reset.</param>
        TokenClient CreateTokenClient(bool reset);

        /// <summary>
        /// Gets the statistics for the current player.
        /// </summary>
        /// <param name="callback">Callback.</param>
        void GetPlayerStats(
            IntPtr apiClientPtr,
            Action<CommonStatusCodes, PlayerStats> callback);
    }
}
