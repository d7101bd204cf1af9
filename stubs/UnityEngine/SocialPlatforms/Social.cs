// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms (ILocalUser, IUserProfile): one plain local user ("Player") whose sign-in answers after 0.5 s: it succeeds when online and fails when offline.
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
        // The service answers after a moment, as its sign-in does on a device; it fails if the device is offline then.
        public void Authenticate(Action<bool> callback)
        {
            float answerAt = Time.unscaledTime + 0.5f;
            Action answer = null;
            answer = () =>
            {
                if (Time.unscaledTime < answerAt) return;
                Engine.BeforeUpdate -= answer;
                bool ok = Application.internetReachability != NetworkReachability.NotReachable;
                if (ok) authenticated = true;
                try { callback?.Invoke(ok); } catch (Exception e) { Debug.LogException(e); }
            };
            Engine.BeforeUpdate += answer;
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
