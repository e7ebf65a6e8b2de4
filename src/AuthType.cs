using System;

/// <summary>
/// Sign-in providers. The values index AuthManager's flag arrays and the stored "ClientAuthTypes" list,
/// so they run 0..N-1.
/// </summary>
public enum AuthType
{
    Guest = 0,
    Facebook = 1,
    Google = 2,
    GameCenter = 3,
}

public enum AuthResult
{
    Success,
    Fail,
    JoinFail,
    TokenFail,
    NeedToJoin,
    NeedToLogout,
    AlreadyLink,
    AlreadyLogined,
}

public static class AuthTypeExtension
{
    /// <summary>
    /// The provider's name in the server's social list, "type:id" (e.g. "facebook:123").
    /// </summary>
    public static string GetTypeString(this AuthType authType)
    {
        return authType.ToString().ToLowerInvariant();
    }

    public static AuthType ParseAuthType(this string typeString)
    {
        return (AuthType)Enum.Parse(typeof(AuthType), typeString, true);
    }

    /// <summary>
    /// Social providers this build signs in with: Facebook, and Google Play here on Android.
    /// </summary>
    public static bool IsEnable(this AuthType authType)
    {
        switch (authType)
        {
            case AuthType.Facebook:
                return true;
            case AuthType.Google:
                return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android;
            case AuthType.GameCenter:
                return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer;
        }
        return false;
    }
}
