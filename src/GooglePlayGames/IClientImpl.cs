/*
 * Internal platform contract. It builds a platform configuration and a token client, and it
 * fetches player stats through a native API client pointer, reporting them with a status code in a
 * callback. It also places popups by gravity.
 */
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.Native;
using GooglePlayGames.Native.PInvoke;
using System;

namespace GooglePlayGames
{
    internal interface IClientImpl
    {
        PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

        TokenClient CreateTokenClient(bool reset);

        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
        
        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
    }
}
