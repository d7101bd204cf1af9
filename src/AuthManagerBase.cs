/*
 * Shared base for singleton sign-in managers. Awake announces each new instance through a static
 * event, and Start waits one frame before calling Initialize. Setting State raises OnStateChanged,
 * Valid counts Connecting and Authorized as usable, and Log prefixes each message with the
 * concrete type's name.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public abstract class AuthManagerBase<T> : Singleton<T> where T : AuthManagerBase<T>
{
    [HideInInspector] public string lastError;

    AuthState _state;
    public static readonly UnityEvent OnInstanceChanged = new UnityEvent();
    public readonly UnityEvent<AuthState> OnStateChanged = new UnityEventAuthState();
    public virtual AuthState State
    {
        get => _state;
        // The field is assigned before Invoke runs, so listeners that read State see the new
        // value.
        protected set => OnStateChanged.Invoke(_state = value);
    }

    protected override void Awake()
    {
        base.Awake();
        OnInstanceChanged.Invoke();
    }

    IEnumerator Start()
    {
        // Waiting one frame lets other objects finish their Awake before Initialize runs.
        yield return null;
        Initialize();
    }
    public abstract void Initialize();
    public abstract void Authorize();

    public virtual bool Valid => State == AuthState.Connecting || State == AuthState.Authorized;
    public static bool ValidInstance => Singleton<T>.Instance && Singleton<T>.Instance.Valid;

    bool logEnabled = true;
    public void Log(string text)
    {
        if (logEnabled) { Debug.Log(GetType().Name + ": " + text); }
    }
}
