// Stand-in for Google Play services' Status (Com.Google.Android.Gms.Common.Api.Status, from the
// Java binding); the namespace's Result and ResultCallback are in the game's src/Com. Not the real
// plug-in: only the type, which the game's interface names.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }
}
