/*
 * Singleton front for a single agent created in Awake. Initialize, Authorize and GetCredential
 * forward to that agent, and the agent's state changes are copied into this manager's State, which
 * FirebaseAuthManager listens to.
 */
using UnityEngine;

public class SocialAuthManager : AuthManagerBase<SocialAuthManager>
{
    SocialAuthAgent agent;

    protected override void Awake()
    {
        base.Awake();
        agent = new GooglePlaySimpleAuthAgent();
        // Copying each agent state into State makes this manager raise its own state-change event,
        // so listeners never reference the agent.
        agent.OnStateChanged.AddListener(s => State = s); // create wrapper to bubble events
    }

    public static string AgentName => Instance == null || Instance.agent == null ? string.Empty : Instance.agent.Name;

    /// <summary>
    /// A credential is required only while Authorized, so an Authorized agent that returns no
    /// credential makes the manager invalid.
    /// </summary>
    public override bool Valid => base.Valid && (State != AuthState.Authorized || GetCredential() != null);

    public SocialAuthAgent.Credential GetCredential()
    {
        return agent.GetCredential();
    }

    public override void Initialize()
    {
        agent.Initialize();
    }

    public override void Authorize()
    {
        agent.Authorize();
    }

    public override string ToString()
    {
        var credential = GetCredential();
        return $"{GetType()}({State} ({(credential == null ? "No Credential" : credential.ToString())}))";
    }
}
