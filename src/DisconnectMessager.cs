/*
 * Survives scene loads in multiplayer play. Once the menu scene finishes loading, it shows a
 * message box for a remembered disconnection and for a lost internet connection, then destroys
 * itself. Start subscribes to three events: scene load end, disconnect and reachability changes.
 * The disconnect and reachability handlers only set flags, and the reachability handler also sends
 * a running battle back to the menu. OnSceneLoaded reads those flags. Reachability is also checked
 * once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

using TDCore;

/// <summary>
/// Shows different message on peer disconnection and disconnection with server.
/// </summary>
public class DisconnectMessager : MonoBehaviour
{
    /// <summary>
    /// Scene name that disconnection message awaits.
    /// </summary>
    [SceneAsset]
    public string menuScene;

    public TDCore.UIMessageBox.Content disconnectMessage;
    public TDCore.UIMessageBox.Content internetConnectionFailMessage;

    /// <summary>
    /// Holds the self argument of the most recent OnDisconnect call, so a later call with false
    /// clears it.
    /// </summary>
    bool disconected;
    bool internetNotReachable;

    private void Awake()
    {
        //Destroy this gameObject in single play mode, because this message causes null reference exception.
        if (BattleManager.currentLevel.IsSingleplayer)
            Destroy(gameObject);
        else
            DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (Singleton<SceneLoader>.Instance)
            Singleton<SceneLoader>.Instance.OnSceneLoadEnd.AddListener(OnSceneLoaded);

        if (NetworkController.Instance)
            NetworkController.Instance.OnDisconnected.AddListener(OnDisconnect);

        if (Singleton<InternetReachabilityChecker>.Instance)
            Singleton<InternetReachabilityChecker>.Instance.OnStateChaned.AddListener(OnInternetConnectionChanged);

        // Checks the current state right away, so a connection already missing at start sets the
        // flag and quits to the menu without waiting for a change event.
        OnInternetConnectionChanged(Application.internetReachability);
    }

    void OnDestroy()
    {
        if (Singleton<SceneLoader>.Instance)
            Singleton<SceneLoader>.Instance.OnSceneLoadEnd.RemoveListener(OnSceneLoaded);

        if (Singleton<InternetReachabilityChecker>.Instance)
            Singleton<InternetReachabilityChecker>.Instance.OnStateChaned.RemoveListener(OnInternetConnectionChanged);
    }

    void OnDisconnect(bool self)
    {
        // Overwritten on each call, so only the last disconnection decides whether the message
        // appears.
        disconected = self;
    }

    void OnInternetConnectionChanged(NetworkReachability state)
    {
        // Only NotReachable acts here, and nothing resets the flag, so a later recovery does not
        // cancel the message.
        if (state == NetworkReachability.NotReachable)
        {
            if (BattleSceneManager.Instance)
                BattleSceneManager.Instance.QuitToMenu();

            internetNotReachable = true;
        }
           
    }

    void OnSceneLoaded(string sceneName)
    {
        // Other scenes are ignored, so the object persists through them with its flags kept.
        if (sceneName == menuScene)
        {
            if (disconected && Singleton<UIMessageBoxManager>.Instance)
                Singleton<UIMessageBoxManager>.Instance.Build(disconnectMessage);

            // Both boxes are built when both flags are set.
            if (internetNotReachable && Singleton<UIMessageBoxManager>.Instance)
                Singleton<UIMessageBoxManager>.Instance.Build(internetConnectionFailMessage);

            // Destroyed after the menu loads, whether or not a message was shown.
            Destroy(this.gameObject);
        }
    }
}
