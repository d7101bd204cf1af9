using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

namespace TDCore {
    public class AdvertisementManager : Singleton<AdvertisementManager> {
        /// <summary>
        /// Show ad with delay after activate.
        /// </summary>
        public void ShowAfterDelay(float delay) {
            StartCoroutine(ShowAfterDelayCoroutine(delay));
        }

        IEnumerator ShowAfterDelayCoroutine(float delay) {
            yield return new WaitForSecondsRealtime(delay);
            Show();
        }

        public void Show(Action<bool> rewardCallback=null, Action failCallback=null) {
            var isRewarded = rewardCallback != null;
            var placement = isRewarded ? "rewardedVideo" : "interstitial";
            
            Debug.LogFormat("Showing {0} ad.", placement);
            
#if UNITY_ADS
            Debug.Log("Ads on device");
            if (isRewarded ? Advertisement.IsReady(placement) :
                Advertisement.IsReady()
            ) {
                if (isRewarded && rewardCallback != null) {
                    var startTime = DateTime.Now;
                    Advertisement.Show(
                        placement,
                        new ShowOptions {
                            resultCallback = (result)=> {
                                var endTime = DateTime.Now;
                                var delta = endTime - startTime;
                                rewardCallback(result == ShowResult.Finished && delta.TotalMilliseconds > 2000);
                            }
                        }
                    );
                } else {
                    Advertisement.Show();
                }
            } else {
                Debug.Log("No ad is ready.");
                if (failCallback != null) {
                    failCallback();
                }
            }
#else
            Debug.Log("No ads on device");
    #if UNITY_EDITOR
                Debug.LogFormat("{0} Ad rewarded",placement);
                if (rewardCallback != null) {
                    rewardCallback(true);
                }
    #endif

#endif
        }
    }
}
