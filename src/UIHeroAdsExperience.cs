/*
 * A button that plays a rewarded ad. On success, it gives HeroesProgressManager.expByAds
 * experience to the hero browsed in the hero room or to the chosen hero, depending on addExpTo.
 * The label shows the amount formatted through pattern. After each click the button stays disabled
 * for two seconds.
 */
using UnityEngine;
using UnityEngine.UI;

using TDCore;

[RequireComponent(typeof(Button))]
public class UIHeroAdsExperience : MonoBehaviour {
    public enum Mode {
        HeroRoomSelected,
        Choosen
    }

    public Text expText;
    public Mode addExpTo = Mode.HeroRoomSelected;

    public string pattern = "+{0}";

    private Button button;

    void Start () {

		// Without the progress manager, the button is never wired and the label is not set.
		if(Singleton<TDCore.HeroesProgressManager>.Instance == null)
			return;

        if (expText != null)
            expText.text = string.Format(pattern, TDCore.HeroesProgressManager.Instance.expByAds.ToString());
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        if (AdvertisementManager.Instance)
        {
            AdvertisementManager.Instance.Show(OnRewardedAdFinish, OnRewardedAdFail);

            button.interactable = false;
            // Re-enabled by method name after 2 seconds, whatever the ad result.
            Invoke("ReturnInteractable", 2.0f);
        }
    }

    private void ReturnInteractable()
    {
        button.interactable = true;
    }

    private void OnRewardedAdFail()
    {
        UIMessageBoxManager.Instance.BuildNoAdsAvailable();
    }

    private void OnRewardedAdFinish(bool success)
    {
        if (!success)
            return;

		if(Singleton<TDCore.HeroesProgressManager>.Instance == null)
			return;

        // The index is read when the ad finishes, so it reflects the selection at that moment.
        int index = (addExpTo == Mode.HeroRoomSelected) ? UIHeroRoom.currentIndex : TDCore.HeroesProgressManager.ChoosenHeroIndex;

        HeroesProgressManager.Instance.AddExperience(index, HeroesProgressManager.Instance.expByAds);
    }
}
