/*
 * Shows or hides the multiplayer room and chooses what it displays. It shows the room when
 * Firebase has a user; otherwise it shows a loading stub while social authorization is retried, or
 * an error message. Start listens for the GUIEvents toggle and fires it at once, opening the room
 * automatically outside the editor when the previous scene was LevelPVP. It also listens to
 * Firebase and social auth state changes, which later switch the panel to the room or to a
 * warning. Each Show method sets all three panels, leaving at most one active.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UIMultiplayerRoom : MonoBehaviour {
	public Text errorMessageText;

	private const string DEFAULT_ERROR_MESSAGE = "Something goes wrong...";
	/// <summary>
	/// {0} receives SocialAuthManager.AgentName.
	/// </summary>
	private const string SOCIAL_AUTH_ERROR = "{0} service connection error";
	private const string FIREBASE_ERROR = "Firebase connection error";
	private const string NO_INTERNET_ERROR_MESSAGE = "Internet is not reachable";

	/// <summary>
	/// ClearRoom and the Show methods do nothing unless the auth manager and every panel reference
	/// exist.
	/// </summary>
	private bool IsReady {
		get {
			return 
				Singleton<FirebaseAuthManager>.Instance != null 
				&& loadingStub != null
				&& mainContent != null
				&& errorMessage != null
				&& errorMessageText != null;
		}
	}

	/// <summary>
	/// Log output stays off unless this is set to true.
	/// </summary>
	private bool logEnabled = false;

	private void Start() {
		var guiEvents = Singleton<GUIEvents>.Instance;
		if (guiEvents) {
			guiEvents.OnToggleMultiplayerRoom.AddListener(OnToggle);

			var autoShow = !Application.isEditor 
				&& Singleton<SceneLoader>.Instance != null
				&& Singleton<SceneLoader>.Instance.PreviousScene == "LevelPVP";
			// Invoking here runs OnToggle immediately, so the room is also hidden (false) whenever
			// it isn't auto-shown.
			guiEvents.OnToggleMultiplayerRoom.Invoke(autoShow);
		}
		
		if (Singleton<FirebaseAuthManager>.Instance != null) {
			Singleton<FirebaseAuthManager>.Instance.OnStateChanged.AddListener(OnFirebaseAuthStateChanged);
		}
		if (Singleton<SocialAuthManager>.Instance != null) {
			Singleton<SocialAuthManager>.Instance.OnStateChanged.AddListener(OnSocialAuthStateChanged);
		}
	}

	void OnDestroy() {
		if (Singleton<GUIEvents>.Instance != null) {
			Singleton<GUIEvents>.Instance.OnToggleMultiplayerRoom.RemoveListener(OnToggle);
		}
		if (Singleton<FirebaseAuthManager>.Instance != null) {
			Singleton<FirebaseAuthManager>.Instance.OnStateChanged.RemoveListener(OnFirebaseAuthStateChanged);
		}
		if (Singleton<SocialAuthManager>.Instance != null) {
			Singleton<SocialAuthManager>.Instance.OnStateChanged.RemoveListener(OnSocialAuthStateChanged);
		}
	}

	public void OnToggle (bool isShowed) {
		var socialManager = Singleton<SocialAuthManager>.Instance;
		var firebaseManager = Singleton<FirebaseAuthManager>.Instance;

		// If either manager is missing, the method returns before SetActive, leaving the object's
		// active state unchanged.
		if (firebaseManager == null || socialManager == null) {
			Log(string.Format("OnToggle: AuthManagers Firebase={0} Social={1}", 
				Singleton<FirebaseAuthManager>.Instance ? "ok" : "null", 
				Singleton<SocialAuthManager>.Instance ? "ok" : "null"));
			return;
		}
		Log(string.Format("OnToggle: SocialAuthManager.state={0} SocialAuthManager.ValidInstance={1}", 
			Singleton<SocialAuthManager>.Instance.State, 
			SocialAuthManager.ValidInstance));
		if (isShowed) {
			// Opening the room sets BattleManager.currentLevel to a LevelPVP descriptor before any
			// authorization check.
			TDCore.BattleManager.currentLevel = new TDCore.LevelDescriptor(0, "LevelPVP", 0, 2);
			if (firebaseManager.user != null) {
				ShowRoom();
			} else {
				ShowLoading();
				// With no internet, the loading stub is replaced by a warning right away.
				if (Application.internetReachability == NetworkReachability.NotReachable) {
					Log("No Internet connection");
					ShowWarning(NO_INTERNET_ERROR_MESSAGE);
				} else if (!socialManager.Valid) {
					Log(string.Format("Social ReAuthorize: {0} {1}", socialManager, firebaseManager));
					socialManager.Authorize();
				} else {
					// If social auth is valid but Firebase has no user, only a warning is logged
					// and the loading stub stays shown.
					Debug.LogWarningFormat("UIMultiplayerRoom: I do not know what to do. {0} {1}", socialManager, firebaseManager);
				}
			}
		} else {
			ClearRoom();
		}
		
		gameObject.SetActive(isShowed);
	}
	
	private void Log(string text) {
		if (logEnabled) Debug.Log("UIMultiplayerRoom: " + text);
	}

	void OnFirebaseAuthStateChanged(AuthState newState) {
		Log("OnFirebaseAuthStateChanged " + newState);
		// Firebase reaching Authorized is what finally replaces the loading stub with the room.
		if (newState == AuthState.Authorized) {
			ShowRoom();
		} else if (newState == AuthState.AuthError) {
			ShowWarning(FIREBASE_ERROR);
		}
	}

	void OnSocialAuthStateChanged(AuthState newState) {
		Log("OnSocialAuthStateChanged " + newState);
		// Social success is not handled here; only its error changes the panel.
		if (newState == AuthState.AuthError) {
			ShowWarning(string.Format(SOCIAL_AUTH_ERROR, SocialAuthManager.AgentName));
		}
	}

	private void ClearRoom() {
		if (!IsReady) {
			return;
		}
		loadingStub.SetActive(false);
		errorMessage.SetActive(false);
		mainContent.SetActive(false);
	}

	private void ShowRoom() {
		if (!IsReady) {
			return;
		}
		loadingStub.SetActive(false);
		errorMessage.SetActive(false);
		mainContent.SetActive(true);
	}

	private void ShowLoading() {
		if (!IsReady) {
			return;
		}
		loadingStub.SetActive(true);
		errorMessage.SetActive(false);
		mainContent.SetActive(false);
	}

	private void ShowWarning(string message = "") {
		if (!IsReady) {
			return;
		}
		// An empty message falls back to DEFAULT_ERROR_MESSAGE.
		errorMessageText.text = string.IsNullOrEmpty(message) ? DEFAULT_ERROR_MESSAGE : message;

		loadingStub.SetActive(false);
		errorMessage.SetActive(true);
		mainContent.SetActive(false);
	}
}
