/*
 * On battle finish, requests an advertisement shown after a delay of 2.
 */
using TDCore;
using UnityEngine;

public class InterstitialInBattle : MonoBehaviour {
	void Start() {
		BattleManager.SafeSubscribe(b => b.OnFinish, () => { Singleton<AdvertisementManager>.Instance.ShowAfterDelay(2f); } );
	}
}
