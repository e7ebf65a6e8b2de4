// Stand-in for Unity (UnityEngine): assets and loading: Resources, TextAsset, AssetBundle, WWW and the
// asset types (Sprite, Texture2D, Material, Font, AudioClip ...). Not Unity itself. Resources.Load reads
// the game's data files from the Resources folder beside the program; art, sound and prefabs are blank
// placeholders of the type asked for, and asset bundles are placeholder files whose assets are blanks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text
        {
            get
            {
                var s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        /// <summary>The folder that plays the part of the game's Resources folders.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            if (File.Exists(full)) return full;
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string prefix = Path.GetFileName(full) + ".";
            return Directory.GetFiles(dir).Where(f => Path.GetFileName(f).StartsWith(prefix, StringComparison.Ordinal)
                && Path.GetFileName(f).IndexOf('.', prefix.Length) < 0).OrderBy(f => f).FirstOrDefault();
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
            {
                string file = FindFile(path);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                if (systemTypeInstance == typeof(TextAsset)) return null;
                // With no such file, an untyped load turns into a GameObject; then a blank is made
                // once per type and path and reused, where Unity returns null for a missing asset.
                systemTypeInstance = typeof(GameObject);
            }
            string key = systemTypeInstance.FullName + ":" + path;
            if (!s_Assets.TryGetValue(key, out var asset) || asset == null)
                s_Assets[key] = asset = EngineSerializer.CreatePrefab(systemTypeInstance, Path.GetFileName(path));
            return asset;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object m_Asset;
        internal AssetBundleRequest(Object asset) { m_Asset = asset; Complete(); }
        public Object asset { get { return m_Asset; } }
    }

    public class AssetBundleManifest : Object
    {
        public string[] GetAllAssetBundles() { return new string[0]; }
    }

    /// <summary>A bundle read from a placeholder file: every asset asked of it is a blank of the type asked for
    /// (a bundle holds no manifest).</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            // Any existing file opens as a bundle and nothing in it is read; Unity returns null
            // for a file that is not a valid bundle.
            return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
        }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(GameObject)); }
        public Object LoadAsset(string name, Type type)
        {
            // Manifests give null, and any other name gets a cached blank, where Unity returns
            // null for an asset the bundle lacks; untyped loads ask for GameObject, not Object as
            // in Unity.
            if (type == typeof(AssetBundleManifest) || m_Destroyed) return null;
            string key = type.FullName + ":" + name;
            if (!m_Assets.TryGetValue(key, out var asset) || asset == null)
                m_Assets[key] = asset = EngineSerializer.CreatePrefab(type, name);
            return asset;
        }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest(LoadAsset(name, typeof(T))); }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in m_Assets.Values) Engine.DestroyImmediate(a);
            m_Assets.Clear();
            m_Destroyed = true;
        }
    }

    /// <summary>Reads a local file (a path or file:// address) or fetches an http(s) address; done after the
    /// read, checked each frame.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly System.Threading.Tasks.Task<byte[]> m_Task;
        readonly string m_Url;
        Texture2D m_Texture;

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, byte[] postData)
        {
            m_Url = url;
            m_Task = System.Threading.Tasks.Task.Run(() => Fetch(url, postData));
        }

        static byte[] Fetch(string url, byte[] post)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var response = post == null ? s_Http.GetAsync(url).Result : s_Http.PostAsync(url, new ByteArrayContent(post)).Result;
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsByteArrayAsync().Result;
            }
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            return File.ReadAllBytes(path);
        }

        public bool isDone { get { return m_Task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error
        {
            get
            {
                if (!m_Task.IsCompleted || !m_Task.IsFaulted) return null;
                var e = m_Task.Exception.GetBaseException();
                return e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + m_Url : e.Message;
            }
        }
        public byte[] bytes { get { return isDone && !m_Task.IsFaulted ? m_Task.Result : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public AssetBundle assetBundle { get { return error == null && isDone ? new AssetBundle { name = Path.GetFileName(m_Url) } : null; } }
        public Texture2D texture
        {
            get
            {
                // The texture stays 8×8 and only keeps the raw bytes; Unity decodes the image and
                // sizes the texture to it.
                if (m_Texture == null) { m_Texture = new Texture2D(8, 8); m_Texture.LoadImage(bytes); }
                return m_Texture;
            }
        }
        public void Dispose() { }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? string.Empty).Replace("%20", "+"); }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public bool Resize(int w, int h) { width = w; height = h; m_Pixels = new Color[Math.Max(0, w * h)]; return true; }
        public void Apply() { }
        /// <summary>Nothing is drawn on the stand-in: the screen reads as black.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Color.black; }
        /// <summary>Keeps the bytes as they are (no image decoding on the stand-in).</summary>
        public bool LoadImage(byte[] data) { m_Encoded = data; return data != null && data.Length > 0; }
        byte[] m_Encoded;
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        /// <summary>
        /// The quality is ignored and the bytes given to LoadImage come back unchanged, or an empty
        /// array if there were none, unlike Unity, which encodes the texture's pixels as JPG.
        /// </summary>
        public byte[] EncodeToJPG(int quality) { return m_Encoded ?? new byte[0]; }
    }

    public class RenderTexture : Texture
    {
    }

    public static class Graphics
    {
        /// <summary>
        /// Does nothing here, so dest keeps what it had; Unity renders source into dest through the
        /// material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Sprite() { texture = new Texture2D(100, 100); rect = new Rect(0, 0, 100, 100); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public void SetColor(string name, Color value) { }
        public void SetFloat(string name, float value) { }
    }

    public enum FontStyle { Normal }

    public struct CharacterInfo
    {
        public int advance;
    }

    /// <summary>Nothing is drawn: every glyph is reported half as wide as the font size.</summary>
    public class Font : Object
    {
        public int fontSize { get; set; } = 14;
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            // Returns true for every character, where Unity returns false for one that is not in
            // the font's texture.
            info = new CharacterInfo { advance = Math.Max(1, (size == 0 ? fontSize : size) / 2) };
            return true;
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts 1 s unless set; in Unity the length is read-only and comes from the
        /// sound data.
        /// </summary>
        public float length { get; set; } = 1f;
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
