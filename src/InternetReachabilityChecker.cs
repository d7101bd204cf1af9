using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Watches Application.internetReachability every frame and raises OnStateChaned with the new
/// state whenever it changes.
/// </summary>
public class InternetReachabilityChecker : Singleton<InternetReachabilityChecker>
{
    private class UnityEventNetworkReachability : UnityEvent<NetworkReachability> { }
    public readonly UnityEvent<NetworkReachability> OnStateChaned = new UnityEventNetworkReachability();

    private NetworkReachability _state;

    protected override void Awake()
    {
        base.Awake();
        _state = Application.internetReachability;
    }

    private void Update()
    {
        var state = Application.internetReachability;
        if (state == _state)
            return;

        _state = state;
        OnStateChaned.Invoke(state);
    }
}
