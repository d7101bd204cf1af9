// Stand-in for the Firebase Auth SDK (Firebase.Auth): a plain sign-in service with e-mail/password accounts; fails with a network error when offline.
// The accounts outlive the run, as a real service's do: they are kept in firebase-auth.json in the save folder (persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Auth
{
    public enum AuthError { None = 0, NetworkRequestFailed, InvalidEmail, EmailAlreadyInUse, CredentialAlreadyInUse, WrongPassword, UserNotFound }

    public class Credential
    {
        internal readonly string email, password;
        internal Credential(string email, string password) { this.email = email; this.password = password; }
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
            StandInNet.Run((int)AuthError.NetworkRequestFailed, () => { if (profile.DisplayName != null) DisplayName = profile.DisplayName; FirebaseAuth.Save(); });
    }

    public class FirebaseAuth
    {
        static string SaveFile => Path.Combine(Application.persistentDataPath, "firebase-auth.json");
        static readonly Dictionary<string, FirebaseUser> accounts = Load();

        static Dictionary<string, FirebaseUser> Load()
        {
            var all = new Dictionary<string, FirebaseUser>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(SaveFile))
                foreach (var p in JObject.Parse(File.ReadAllText(SaveFile)).Properties())
                    all[p.Name] = new FirebaseUser { Email = p.Name, UserId = (string)p.Value["uid"], password = (string)p.Value["password"], DisplayName = (string)p.Value["name"] };
            return all;
        }

        internal static void Save() => File.WriteAllText(SaveFile, new JObject(accounts.Values.Select(u =>
            new JProperty(u.Email, new JObject { ["uid"] = u.UserId, ["password"] = u.password, ["name"] = u.DisplayName }))).ToString());

        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();
        /// <summary>
        /// Starts null in every run, unlike the SDK, which restores the last signed-in user at
        /// startup.
        /// </summary>
        public FirebaseUser CurrentUser { get; private set; }

        static FirebaseException Error(AuthError code, string message) => new FirebaseException((int)code, message);
        static FirebaseTask<FirebaseUser> Run(Func<FirebaseUser> f) => StandInNet.Run((int)AuthError.NetworkRequestFailed, f);

        /// <summary>
        /// Only an empty email is rejected here, and any password is accepted. The real service
        /// also refuses a malformed address and a password shorter than six characters. The uid
        /// comes from the lowercased email, so one address always gets the same uid, unlike the
        /// service, which assigns a new one.
        /// </summary>
        public FirebaseTask<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password) => Run(() =>
        {
            if (string.IsNullOrEmpty(email)) throw Error(AuthError.InvalidEmail, "An email address must be provided.");
            if (accounts.ContainsKey(email)) throw Error(AuthError.EmailAlreadyInUse, "The email address is already in use by another account.");
            ulong h = 14695981039346656037UL;
            foreach (char c in email.ToLowerInvariant()) h = (h ^ c) * 1099511628211UL;
            var user = new FirebaseUser { UserId = "u" + h.ToString("x16"), Email = email, password = password };
            accounts[email] = user;
            Save();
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
