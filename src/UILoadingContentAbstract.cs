/*
 * Switches between the main content and a loading icon, skipping whichever is unassigned.
 */
using UnityEngine;

public partial class UILoadingContentAbstract : MonoBehaviour {
	protected void ToggleLoading(bool isLoading) {
		if (mainContent) {
			mainContent.SetActive(!isLoading);
		}
		if (loadingIcon) {
			loadingIcon.SetActive(isLoading);
		}
	}
}
