// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): configuration, activation and the server auth code of the plain local user (UnityEngine.Social.localUser).
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        internal PlayGamesClientConfiguration configuration;

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance.configuration = configuration;
        /// <summary>
        /// Only returns the instance. The plugin's Activate also makes the platform Social.Active.
        /// </summary>
        public static PlayGamesPlatform Activate() => Instance;

        public string GetServerAuthCode() => Social.user.authenticated && configuration.requestServerAuthCode ? "4/stand-in-server-auth-code" : null;
        public void SignOut() => Social.user.authenticated = false;
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        internal bool requestServerAuthCode, forceRefresh, requestIdToken;

        public class Builder
        {
            PlayGamesClientConfiguration c;
            public Builder RequestServerAuthCode(bool forceRefresh) { c.requestServerAuthCode = true; c.forceRefresh = forceRefresh; return this; }
            public Builder RequestIdToken() { c.requestIdToken = true; return this; }
            public PlayGamesClientConfiguration Build() => c;
        }
    }
}
