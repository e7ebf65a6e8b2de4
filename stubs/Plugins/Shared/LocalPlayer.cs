// Stand-in helper shared by the sign-in stand-ins (Facebook, Google Play Games, Stan's Assets Game
// Center and Google Play); not part of any real plug-in. There is one player: the person at this
// machine. Their id is made once and kept in local-player.json under Application.persistentDataPath,
// with a blank profile picture beside it; each provider gives it in its own form.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace UnityStubs.Plugins
{
    internal static class LocalPlayer
    {
        // A 1x1 white PNG.
        const string PictureBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==";

        static string s_Folder, s_Id, s_Name;

        static void Load()
        {
            string folder = Application.persistentDataPath;
            if (s_Id != null && s_Folder == folder) return;
            string path = Path.Combine(folder, "local-player.json");
            JObject data = null;
            try { if (File.Exists(path)) data = JObject.Parse(File.ReadAllText(path)); }
            catch (Exception e) { Debug.LogWarning("local-player.json unreadable, a new player is made: " + e.Message); }
            if (data == null || string.IsNullOrEmpty((string)data["id"]))
            {
                var bytes = Guid.NewGuid().ToByteArray();
                long number = Math.Abs(BitConverter.ToInt64(bytes, 0) % 9000000000000000L) + 1000000000000000L;
                data = new JObject { ["id"] = number.ToString(), ["name"] = "Local Player" };
                File.WriteAllText(path, data.ToString());
            }
            s_Folder = folder;
            s_Id = (string)data["id"];
            s_Name = (string)data["name"] ?? "Local Player";
        }

        /// <summary>The player's id: 16 digits, the same on every run on this machine.</summary>
        public static string Id { get { Load(); return s_Id; } }
        public static string Name { get { Load(); return s_Name; } }

        /// <summary>The player's ten friends who do not play the game yet (ids made from the player's own, never it).</summary>
        public static string[] InvitableFriendIds
        {
            get { return Enumerable.Range(1, 11).Select(i => Id.Substring(0, Id.Length - 2) + (50 + i).ToString()).Where(id => id != Id).Take(10).ToArray(); }
        }

        /// <summary>A file:// address of the profile picture (a blank image written beside local-player.json).</summary>
        public static string PictureUrl
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "local-player.png");
                if (!File.Exists(path)) File.WriteAllBytes(path, Convert.FromBase64String(PictureBase64));
                return new Uri(path).AbsoluteUri;
            }
        }

        /// <summary>A fresh access token for a sign-in with the given provider.</summary>
        public static string NewToken(string provider)
        {
            return provider + "-" + Id + "-" + Guid.NewGuid().ToString("N");
        }
    }
}
