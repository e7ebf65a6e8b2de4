/// <summary>
/// What a provider's sign-in gives the AuthManager.
/// </summary>
public class SocialAuthResult
{
    public AuthType AuthType;
    public bool IsSuccess;
    public string UserId;
    public string TokenString;
}
