/*
 * Holds fixed server and client data version strings and reports the build type, which is always
 * Public.
 */
using System;
using Object = UnityEngine.Object;

public static class BuildConfig
{
    public const string ServerVersion = "1.1.9";
    public const string ClientDataVersion = "20";

    public static BuildType Build
    {
        get
        {
            return BuildType.Public;
        }
    }
}
