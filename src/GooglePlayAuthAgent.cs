using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class GooglePlayAuthAgent : SocialAuthAgent
{
    string _serverAuthCode;
    int authorizeTryCount = 0;
    int maxAuthorizeTryCount = 5;

    public GooglePlayAuthAgent()
    {
    }

    public override string Name => "Google Play";

    public string ServerAuthCode
    {
        get { return _serverAuthCode; }
        protected set
        {
            if (!string.IsNullOrEmpty(value))
            {
                _serverAuthCode = value;
            }
            Debug.LogFormat("GooglePlayAuthAgent.ServerAuthCode=[{0}]'{1}'", string.IsNullOrEmpty(value) ? "OLD" : "NEW", string.IsNullOrEmpty(ServerAuthCode) ? "" : "***");
        }
    }

    public override void Initialize()
    {
        // request server auth code be generated for this player, so it can be exchanged
        // for an OAuth2 token on the server
        PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder()
        .RequestServerAuthCode(false)
        .RequestIdToken()
        .Build();

        PlayGamesPlatform.InitializeInstance(configuration);

        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        Authorize();
    }

    public override void Authorize()
    {
        if (authorizeTryCount > maxAuthorizeTryCount)
        {
            State = AuthState.AuthError;
            authorizeTryCount = 0;
            return;
        }

        State = AuthState.Connecting;
        // Log the user into Google Play Games with the correct scopes
        Social.localUser.Authenticate((bool success) =>
        {
            Debug.Log("PlayGamesPlatform.Authorize Authenticate response: " + success);
            if (success)
            {
                string authCode = PlayGamesPlatform.Instance.GetServerAuthCode();
                if (string.IsNullOrEmpty(authCode))
                {
                    PlayGamesPlatform.Instance.SignOut();
                    authorizeTryCount++;
                    Debug.Log("PlayGamesPlatform.Authorize Reauthorize " + authorizeTryCount);
                    Authorize();
                }
                else
                {
                    authorizeTryCount = 0;
                    ServerAuthCode = authCode;
                    State = AuthState.Authorized;
                    Debug.Log("PlayGamesPlatform.Authorize END");
                }
            }
            else
            {
                State = AuthState.AuthError;
                // No need to log the user out on failure -- successive calls to
                // Authenticate will not result in repeated attempts to the server.
            }
        });
    }


    public override SocialAuthAgent.Credential GetCredential()
    {
        if (string.IsNullOrEmpty(ServerAuthCode))
        {
            return null;
        }
        return new Credential(ServerAuthCode);
    }

}
