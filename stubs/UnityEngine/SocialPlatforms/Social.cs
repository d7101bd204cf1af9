// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms (ILocalUser, IUserProfile): one plain local user ("Player") whose sign-in succeeds when online and fails when offline.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    internal sealed class StandInLocalUser : ILocalUser
    {
        public string userName => "Player";
        public string id => "g01234567890123456789";
        public bool authenticated { get; internal set; }
        public void Authenticate(Action<bool> callback)
        {
            bool ok = Application.internetReachability != NetworkReachability.NotReachable;
            if (ok) authenticated = true;
            callback?.Invoke(ok);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        internal static readonly StandInLocalUser user = new StandInLocalUser();
        public static ILocalUser localUser => user;
    }
}
