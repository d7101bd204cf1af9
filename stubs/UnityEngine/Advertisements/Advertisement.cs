// Stand-in for Unity Ads (UnityEngine.Advertisements): ads are ready when online; Show "plays" just over 2 s of real time, then reports Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        internal const float AdSeconds = 2.1f;
        const string DefaultPlacement = "video";
        static AdPlayer current;

        public static bool isSupported => true;
        public static bool isInitialized { get; private set; } = true; // initialized by the Services setting, as in a build
        public static bool isShowing => current;

        public static void Initialize(string gameId) => Initialize(gameId, false);
        public static void Initialize(string gameId, bool testMode) { isInitialized = true; }

        public static bool IsReady() => IsReady(null);
        /// <summary>
        /// The placement id is ignored. Every placement is ready whenever ads are initialized, none
        /// is showing and the device is online.
        /// </summary>
        public static bool IsReady(string placementId) => isInitialized && !isShowing && Application.internetReachability != NetworkReachability.NotReachable;

        public static void Show() => Show(null, null);
        public static void Show(string placementId) => Show(placementId, null);
        public static void Show(ShowOptions options) => Show(null, options);
        public static void Show(string placementId, ShowOptions options)
        {
            var placement = string.IsNullOrEmpty(placementId) ? DefaultPlacement : placementId;
            if (!IsReady(placement))
            {
                Debug.Log("Ad not ready: " + placement);
                options?.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            var go = new GameObject("UnityAdsPlayer");
            Object.DontDestroyOnLoad(go);
            current = go.AddComponent<AdPlayer>();
            current.placement = placement;
            current.options = options;
            Debug.Log("Ad shown: " + placement);
        }

        // Hidden player: waits just over 2 s of real time (the engine's realtime clock and the wall clock), then finishes.
        internal sealed class AdPlayer : MonoBehaviour
        {
            internal string placement;
            internal ShowOptions options;
            readonly float startRealtime = Time.realtimeSinceStartup;
            readonly DateTime startWall = DateTime.Now;
            bool done;

            void Update()
            {
                if (done || Time.realtimeSinceStartup - startRealtime < AdSeconds || (DateTime.Now - startWall).TotalSeconds < AdSeconds) return;
                done = true;
                if (current == this) current = null;
                Debug.Log("Ad finished: " + placement);
                Object.Destroy(gameObject);
                // Finished is the only result after a show here. Skipped never occurs.
                options?.resultCallback?.Invoke(ShowResult.Finished);
            }
        }
    }
}
