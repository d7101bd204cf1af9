/*
 * Signs in through Unity's Social local user and maps the callback to Authorized or AuthError.
 * Once signed in, it provides an email and password credential derived from the local user id.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SimpleAuthAgent : SocialAuthAgent
{
    public SimpleAuthAgent() : base()
    {
    }

    public override void Authorize()
    {
        Debug.Log(Name + ": auth");
        // Connecting is set before the asynchronous Authenticate call, so listeners see progress
        // until the callback sets the final state.
        State = AuthState.Connecting;
        Social.localUser.Authenticate((bool success) =>
        {
            Debug.Log(Name + ": authorized " + success);
            if (success)
            {
                State = AuthState.Authorized;
                Debug.LogFormat(Name + ": user {0}, {1}", Social.localUser.userName, Social.localUser.id);
            }
            else
            {
                State = AuthState.AuthError;
            }
        });
    }

    /// <summary>
    /// Returns null until Social reports the user as authenticated. Both the email and the password
    /// come from Social.localUser.id through FirebaseConstants.
    /// </summary>
    public override Credential GetCredential()
    {
        if (!Social.localUser.authenticated)
        {
            return null;
        }
        return new Credential(
            FirebaseConstants.EmailFromID(Social.localUser.id),
            FirebaseConstants.PasswordFromID(Social.localUser.id));
    }
}
