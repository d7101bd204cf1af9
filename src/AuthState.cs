/// <summary>
/// State of a sign-in service (AuthManagerBase and its agents).
/// </summary>
public enum AuthState
{
    NotAuthorized = 0,
    Connecting,
    Authorized,
    AuthError
}
