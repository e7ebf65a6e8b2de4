// Stand-in for Stan's Assets' shared code (SA.Common.Pattern, SA.Common.Models, SA.Common.Data,
// SA.Common.Util) used by its Android Native, IOS Native and billing plug-ins. Not the real plug-in:
// a plain .NET replacement written from the game's calls.
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SA.Common.Pattern
{
    /// <summary>The one component of type T, made on a kept (DontDestroyOnLoad) object when first asked for.</summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T s_Instance;

        public static T Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<T>();
                    if (s_Instance == null)
                    {
                        var go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        s_Instance = go.AddComponent<T>();
                    }
                }
                return s_Instance;
            }
        }
    }
}

namespace SA.Common.Models
{
    public class Error
    {
        public Error(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; private set; }
        public string Message { get; private set; }
    }

    /// <summary>Succeeded unless it carries an error.</summary>
    public class Result
    {
        public Result() { }
        public Result(Error error) { Error = error; }

        public Error Error { get; protected set; }
        public bool IsSucceeded { get { return Error == null; } }
    }
}

namespace SA.Common.Data
{
    /// <summary>JSON as MiniJSON gives it: objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;,
    /// whole numbers as long, other numbers as double; malformed text reads as null.</summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try { return FromToken(JToken.Parse(json)); }
            catch (JsonReaderException) { return null; }
        }

        public static string Serialize(object obj) { return JsonConvert.SerializeObject(obj); }

        static object FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => FromToken(p.Value));
                case JTokenType.Array: return token.Select(FromToken).ToList();
                case JTokenType.Integer: return (long)token;
                case JTokenType.Float: return (double)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.Null: return null;
                default: return (string)token;
            }
        }
    }
}

namespace SA.Common.Util
{
    public static class IdFactory
    {
        const string Key = "SA.Common.Util.IdFactory_Key";

        /// <summary>1, 2, 3, ... kept in PlayerPrefs, so ids stay unique between runs.</summary>
        public static int NextId
        {
            get
            {
                int id = PlayerPrefs.HasKey(Key) ? PlayerPrefs.GetInt(Key) + 1 : 1;
                PlayerPrefs.SetInt(Key, id);
                return id;
            }
        }
    }
}
