/*
 * Connects a social sign-in to Firebase Authentication. After Firebase's dependency check passes,
 * it follows SocialAuthManager's state, waiting for that instance to appear if needed. Each time
 * the social state becomes Authorized, it turns the social credential's email and password into a
 * Firebase account by trying to create it first and then signing in. After sign-in, the Firebase
 * user is kept in user, State is set to Authorized for listeners such as FirebaseUsersManager, and
 * the profile display name is copied from Unity's Social local user.
 */
using Firebase;
using Firebase.Auth;
using UnityEngine;

public class FirebaseAuthManager : AuthManagerBase<FirebaseAuthManager>
{
    public FirebaseUser user { get; private set; }

    public override void Initialize()
    {
        Log("Initialize");
        // The dependency check runs asynchronously, so subscribing to social state waits until
        // Firebase reports Available. Any other status sets AuthError and records the status in
        // lastError.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            Log("CheckAndFixDependenciesAsync: " + task.Result);
            if (task.Result == DependencyStatus.Available)
            {
                SubscribeSocialState();
            }
            else
            {
                State = AuthState.AuthError;
                lastError = "Could not resolve all Firebase dependencies: " + task.Result;
                Log(lastError);
            }
        });
    }

    /// <summary>
    /// When no SocialAuthManager exists yet, this method registers itself on OnInstanceChanged so
    /// that it runs again once an instance appears.
    /// </summary>
    private void SubscribeSocialState()
    {
        Log("SubscribeSocialState " + (SocialAuthManager.Instance != null));
        if (SocialAuthManager.Instance)
        {
            SocialAuthManager.Instance.OnStateChanged.AddListener(OnSocialAuthStateChanged);
            // Called once with the current state so that a social sign-in that finished before
            // this subscription still starts Firebase authorization.
            OnSocialAuthStateChanged(SocialAuthManager.Instance.State);
        }
        else
        {
            SocialAuthManager.OnInstanceChanged.AddListener(SubscribeSocialState);
        }
    }

    /// <summary>
    /// Detaches from the social manager so that later social state changes no longer reach this
    /// destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (SocialAuthManager.Instance)
        {
            SocialAuthManager.Instance.OnStateChanged.RemoveListener(OnSocialAuthStateChanged);
        }
    }

    /// <summary>
    /// Only Authorized starts Firebase sign-in. Other social states leave this manager's State
    /// unchanged.
    /// </summary>
    private void OnSocialAuthStateChanged(AuthState newState)
    {
        Log("OnSocialAuthStateChanged " + newState);
        if (newState == AuthState.Authorized)
        {
            Authorize();
        }
    }

    /// <summary>
    /// Returns without touching State when Firebase or a valid social manager is missing, so a
    /// later Authorized event can retry.
    /// </summary>
    public override void Authorize()
    {
        if (FirebaseAuth.DefaultInstance == null || SocialAuthManager.Instance == null || !SocialAuthManager.ValidInstance)
        {
            Log($"Authorize: FirebaseAuth.DefaultInstance={(FirebaseAuth.DefaultInstance == null ? "null" : "ok")} SocialAuthManager.Instance={(SocialAuthManager.Instance == null ? "null" : "ok")} Authorize: SocialAuthManager.ValidInstance={SocialAuthManager.ValidInstance}");
            return;
        }
        State = AuthState.Connecting;

        var socialCredential = SocialAuthManager.Instance.GetCredential();
        // The email credential is built up front so that both the create-success path and the
        // already-in-use path sign in with the same pair.
        var emailCredential = EmailAuthProvider.GetCredential(socialCredential.email, socialCredential.password);
        FirebaseAuth.DefaultInstance.CreateUserWithEmailAndPasswordAsync(socialCredential.email, socialCredential.password).ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                Log("CreateUserWithEmailAndPasswordAsync was canceled.");
                State = AuthState.NotAuthorized;
                return;
            }
            if (task.IsFaulted)
            {
                var ex = task.Exception.InnerExceptions[0] as FirebaseException;
                // Either already-in-use code means the account exists, so the existing account is
                // signed into instead of being treated as an error.
                if (ex.ErrorCode == (int)AuthError.CredentialAlreadyInUse || ex.ErrorCode == (int)AuthError.EmailAlreadyInUse)
                {
                    SignIn(emailCredential);
                    return;
                }
                Log("CreateUserWithEmailAndPasswordAsync encountered an error: " + task.Exception);
                State = AuthState.AuthError;
                return;
            }
            // Creating the user is not treated as signed in. SignIn runs here as well, so user and
            // State are only set in one place.
            Log("User created successfully");

            // User has already been created.
            // and we need to re-login
            SignIn(emailCredential);
        });
    }

    /// <summary>
    /// updateUsername defaults to true, and every caller here uses the default, so each successful
    /// sign-in also pushes the display name.
    /// </summary>
    private void SignIn(Credential credential, bool updateUsername = true)
    {
        FirebaseAuth.DefaultInstance.SignInWithCredentialAsync(credential).ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                Log("SignInWithCredentialAsync was canceled.");
                State = AuthState.NotAuthorized;
                return;
            }
            if (task.IsFaulted)
            {
                Log("SignInWithCredentialAsync encountered an error: " + task.Exception);
                lastError = task.Exception.ToString();
                State = AuthState.AuthError;
                return;
            }

            //all ok
            user = task.Result;
            // user is assigned before State changes, so State listeners that read user see the
            // signed-in account.
            State = AuthState.Authorized;
            Log(string.Format("User signed in successfully: {0} ({1})", user.DisplayName, user.UserId));

            // Update username for end game players statuses
            if (updateUsername)
            {
                // The name comes from Unity's Social local user, not from Firebase. The profile
                // update runs after State is already Authorized.
                UpdateUsername(user, UnityEngine.Social.localUser.userName);
            }
        });
    }

    /// <summary>
    /// A null user is ignored. Cancel and failure are only logged and do not change State or
    /// lastError.
    /// </summary>
    private void UpdateUsername(FirebaseUser user, string name)
    {
        if (user != null)
        {
            Log("UpdateUserProfileAsync, new name: " + name);
            UserProfile profile = new UserProfile
            {
                DisplayName = name
            };
            user.UpdateUserProfileAsync(profile).ContinueWith(task =>
            {
                if (task.IsCanceled)
                {
                    Log("UpdateUserProfileAsync was canceled.");
                    return;
                }
                if (task.IsFaulted)
                {
                    Log("UpdateUserProfileAsync encountered an error: " + task.Exception);
                    return;
                }

                Log("User profile updated successfully.");
            });
        }
    }

    public override string ToString()
    {
        return $"{GetType()}({State})";
    }
}
