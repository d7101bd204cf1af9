// Stand-in for the Firebase Auth SDK (Firebase.Auth): a plain sign-in service with e-mail/password accounts kept in memory per process; fails with a network error when offline.
using System;
using System.Collections.Generic;

namespace Firebase.Auth
{
    public enum AuthError { None = 0, NetworkRequestFailed, InvalidEmail, EmailAlreadyInUse, CredentialAlreadyInUse, WrongPassword, UserNotFound }

    public class Credential
    {
        internal readonly string email, password;
        internal Credential(string email, string password) { this.email = email; this.password = password; }
        public string Provider => "password";
    }

    public static class EmailAuthProvider
    {
        public static Credential GetCredential(string email, string password) => new Credential(email, password);
    }

    public class UserProfile
    {
        public string DisplayName { get; set; }
    }

    public class FirebaseUser
    {
        internal string password;
        public string UserId { get; internal set; }
        public string Email { get; internal set; }
        public string DisplayName { get; internal set; } = "";

        public FirebaseTask UpdateUserProfileAsync(UserProfile profile) =>
            StandInNet.Run((int)AuthError.NetworkRequestFailed, () => { if (profile.DisplayName != null) DisplayName = profile.DisplayName; });
    }

    public class FirebaseAuth
    {
        static readonly Dictionary<string, FirebaseUser> accounts = new Dictionary<string, FirebaseUser>(StringComparer.OrdinalIgnoreCase);
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();
        public FirebaseUser CurrentUser { get; private set; }

        static FirebaseException Error(AuthError code, string message) => new FirebaseException((int)code, message);
        static FirebaseTask<FirebaseUser> Run(Func<FirebaseUser> f) => StandInNet.Run((int)AuthError.NetworkRequestFailed, f);

        public FirebaseTask<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password) => Run(() =>
        {
            if (string.IsNullOrEmpty(email)) throw Error(AuthError.InvalidEmail, "An email address must be provided.");
            if (accounts.ContainsKey(email)) throw Error(AuthError.EmailAlreadyInUse, "The email address is already in use by another account.");
            ulong h = 14695981039346656037UL;
            foreach (char c in email.ToLowerInvariant()) h = (h ^ c) * 1099511628211UL;
            var user = new FirebaseUser { UserId = "u" + h.ToString("x16"), Email = email, password = password };
            accounts[email] = user;
            return CurrentUser = user;
        });

        public FirebaseTask<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password) => Run(() =>
        {
            if (string.IsNullOrEmpty(email)) throw Error(AuthError.InvalidEmail, "An email address must be provided.");
            if (!accounts.TryGetValue(email, out var user)) throw Error(AuthError.UserNotFound, "There is no user record corresponding to this identifier.");
            if (user.password != password) throw Error(AuthError.WrongPassword, "The password is invalid.");
            return CurrentUser = user;
        });

        public FirebaseTask<FirebaseUser> SignInWithCredentialAsync(Credential credential) => SignInWithEmailAndPasswordAsync(credential.email, credential.password);

        public void SignOut() => CurrentUser = null;
    }
}
