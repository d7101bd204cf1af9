/*
 * Base social sign-in agent. Assigning State always raises OnStateChanged, even when the value is
 * unchanged. Initialize, Authorize and GetCredential are virtual: the base Authorize reports
 * Authorized at once, and the base GetCredential returns null.
 */
using UnityEngine;
using UnityEngine.Events;

public class SocialAuthAgent
{
    private AuthState _state;
    public readonly UnityEvent<AuthState> OnStateChanged = new UnityEventAuthState();

    public SocialAuthAgent()
    {
    }

    public virtual string Name => "Social Auth Agent";

    public AuthState State
    {
        get { return _state; }
        protected set
        {
            _state = value;
            OnStateChanged.Invoke(_state);
        }
    }

    public virtual void Initialize()
    {
    }

    public virtual void Authorize()
    {
        State = AuthState.Authorized;
    }

    public virtual Credential GetCredential()
    {
        return null;
    }

    /// <summary>
    /// A credential holds either a token from the one-argument constructor or an email and password
    /// pair. The fields the chosen constructor does not set stay null.
    /// </summary>
    public class Credential
    {
        public string token;
        public string email;
        public string password;

        public Credential(string token)
        {
            this.token = token;
        }


        public Credential(string email, string password)
        {
            this.email = email;
            this.password = password;
        }

        public override string ToString()
        {
            // The token and password print only as *** or null, while the email is shown as is.
            return $"token='{(token == null ? "null" : "***")}' email='{email ?? "null"}' password='{(password == null ? "null" : "***")}'";
        }
    }
}
