/*
 * Sets up Play Games with an ID token and no server auth code, activates it as the Social
 * platform, then signs in through SimpleAuthAgent.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class GooglePlaySimpleAuthAgent : SimpleAuthAgent
{
    public GooglePlaySimpleAuthAgent() : base()
    {
    }

    public override string Name => "Google Play";

    public override void Initialize()
    {
        PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder()
              .RequestServerAuthCode(false)
              .RequestIdToken()
              .Build();

        PlayGamesPlatform.InitializeInstance(configuration);
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        Authorize();
    }
}
