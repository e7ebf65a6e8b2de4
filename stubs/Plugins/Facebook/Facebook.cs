// Stand-in for the Facebook SDK for Unity (Facebook.Unity). Not the real plug-in: a plain .NET
// replacement written from the game's calls. Nothing goes to Facebook. Signing in signs in the one
// local player (an id kept on this machine, see LocalPlayer) and gives a fresh token; the Graph API
// answers "me" with that player's own profile; no friend plays the game, and the invite dialog goes to
// the friends who do not play yet. Callbacks come on the next frame of the engine loop, as the SDK's do.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityStubs.Plugins;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions.ToArray();
            // Always 60 days from creation in this stub, and every requested permission counts as
            // granted; the real SDK takes the expiry and the granted permissions from Facebook's
            // login response.
            ExpirationTime = DateTime.UtcNow.AddDays(60);
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    internal sealed class Result : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }

        public static Result Failure(int code, string message)
        {
            var error = new JObject { ["message"] = message, ["type"] = "OAuthException", ["code"] = code };
            return new Result { Error = message, RawResult = new JObject { ["error"] = error }.ToString(Newtonsoft.Json.Formatting.None) };
        }
    }

    public sealed class FB : ScriptableObject
    {
        static readonly string[] s_Permissions = { "public_profile" };

        static FB()
        {
            Engine.OnReset += () =>
            {
                IsInitialized = false;
                AccessToken.CurrentAccessToken = null;
            };
        }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        /// <summary>
        /// A fixed string here; the real SDK reads the client token from the Facebook settings
        /// asset.
        /// </summary>
        public static string ClientToken { get { return "stand-in-client-token"; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            // onHideUnity and authResponse are ignored in this stub; the real SDK calls
            // onHideUnity when its own UI covers the game.
            PluginLoop.NextFrame(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() { Debug.Log("FB.ActivateApp"); }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Result result;
            if (!IsInitialized) result = Result.Failure(0, "FB.Init() has not been called.");
            else
            {
                // No dialog is shown, so a login here never comes back cancelled, unlike the real
                // SDK, where the user can back out.
                var token = new AccessToken(LocalPlayer.NewToken("facebook"), LocalPlayer.Id, permissions ?? s_Permissions);
                AccessToken.CurrentAccessToken = token;
                var raw = new JObject
                {
                    ["access_token"] = token.TokenString, ["user_id"] = token.UserId,
                    ["permissions"] = string.Join(",", token.Permissions), ["expiration_timestamp"] = new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds()
                };
                result = new Result { AccessToken = token, RawResult = raw.ToString(Newtonsoft.Json.Formatting.None) };
            }
            PluginLoop.NextFrame(() => callback?.Invoke(result));
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        /// <summary>Answers the Graph queries the game makes: me, me/friends, me/invitable_friends, an id, ?ids=.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // method and formData are ignored here: each query is answered from local data,
            // whereas the real SDK sends it to the Graph API.
            var result = Graph(query ?? "");
            Debug.Log("FB.API " + query + " -> " + result.RawResult);
            PluginLoop.NextFrame(() => callback?.Invoke(result));
        }

        /// <summary>The request dialog: the player sends it to every friend who does not play yet and is
        /// not excluded; with no one left it is closed without sending.</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // message, filters, maxRecipients, data and title are ignored in this stub, and the
            // player picks no one, unlike the real dialog, where the user chooses the recipients.
            var chosen = (to ?? LocalPlayer.InvitableFriendIds).Except(excludeIds ?? new string[0]).ToArray();
            var result = chosen.Length == 0 || !IsLoggedIn
                ? new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }
                : new Result { RequestID = Guid.NewGuid().ToString("N"), To = chosen, RawResult = new JObject { ["request"] = "1", ["to"] = string.Join(",", chosen) }.ToString(Newtonsoft.Json.Formatting.None) };
            PluginLoop.NextFrame(() => callback?.Invoke(result));
        }

        public sealed class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                Result result;
                var current = AccessToken.CurrentAccessToken;
                if (current == null) result = Result.Failure(190, "No active access token.");
                else
                {
                    // Made locally with the same permissions; the real SDK asks Facebook to renew
                    // the token.
                    var token = new AccessToken(LocalPlayer.NewToken("facebook"), current.UserId, current.Permissions);
                    AccessToken.CurrentAccessToken = token;
                    result = new Result { AccessToken = token, RawResult = new JObject { ["access_token"] = token.TokenString }.ToString(Newtonsoft.Json.Formatting.None) };
                }
                PluginLoop.NextFrame(() => callback?.Invoke(result));
            }
        }

        static Result Graph(string query)
        {
            if (!IsLoggedIn) return Result.Failure(2500, "An active access token must be used to query information about the current user.");
            int q = query.IndexOf('?');
            string path = (q < 0 ? query : query.Substring(0, q)).Trim('/');
            var args = new Dictionary<string, string>();
            if (q >= 0)
                foreach (var pair in query.Substring(q + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) args[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
            args.TryGetValue("fields", out string fields);
            JObject answer;
            if (path == "me" || path == LocalPlayer.Id) answer = Profile(fields);
            else if (path == "me/friends") answer = new JObject { ["data"] = new JArray(), ["summary"] = new JObject { ["total_count"] = 0 } };
            else if (path == "me/invitable_friends") answer = new JObject { ["data"] = new JArray(LocalPlayer.InvitableFriendIds.Select(id => new JObject { ["id"] = id, ["name"] = "Friend " + id.Substring(id.Length - 2) })) };
            else if (path == "" && args.TryGetValue("ids", out string ids))
            {
                answer = new JObject();
                foreach (var id in ids.Split(','))
                    if (id == LocalPlayer.Id) answer[id] = Profile(fields);
            }
            else return Result.Failure(803, "(#803) Some of the aliases you requested do not exist: " + path);
            return new Result { RawResult = answer.ToString(Newtonsoft.Json.Formatting.None) };
        }

        /// <summary>The local player's profile with the fields asked for (id, name, picture; all when none are named).</summary>
        static JObject Profile(string fields)
        {
            var names = new List<string>();
            int depth = 0, start = 0;
            string list = string.IsNullOrEmpty(fields) ? "id,name" : fields;
            for (int i = 0; i <= list.Length; i++)
            {
                if (i < list.Length && (list[i] == '(' || list[i] == '{')) depth++;
                else if (i < list.Length && (list[i] == ')' || list[i] == '}')) depth--;
                else if (i == list.Length || (list[i] == ',' && depth == 0))
                {
                    string field = list.Substring(start, i - start).Trim();
                    int end = field.IndexOfAny(new[] { '.', '{', '(' });
                    names.Add(end < 0 ? field : field.Substring(0, end));
                    start = i + 1;
                }
            }
            var profile = new JObject();
            foreach (var name in names)
            {
                if (name == "id") profile["id"] = LocalPlayer.Id;
                else if (name == "name") profile["name"] = LocalPlayer.Name;
                else if (name == "picture")
                    profile["picture"] = new JObject { ["data"] = new JObject { ["height"] = 50, ["is_silhouette"] = true, ["url"] = LocalPlayer.PictureUrl, ["width"] = 50 } };
            }
            if (profile["id"] == null) profile["id"] = LocalPlayer.Id;
            return profile;
        }
    }
}
