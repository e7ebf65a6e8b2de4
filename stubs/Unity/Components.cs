// Stand-in for Unity (UnityEngine): the built-in components the scripts use (Animator, Animation,
// AudioSource, ParticleSystem, Camera, renderers ...). Not Unity itself: they keep the state the scripts
// set and read, states and clips run for their length on the engine's clock; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool loop { get; internal set; }
        public bool IsName(string name) { return name == m_Name || name == "Base Layer." + m_Name; }
    }

    /// <summary>Each state the code plays lasts its clip's length (1 s unless set) at the animator's speed.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        string m_State;
        float m_StateStart;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        public AnimatorUpdateMode updateMode { get; set; }

        AnimationClip Clip(string state)
        {
            var clips = runtimeAnimatorController.animationClips;
            var clip = clips.FirstOrDefault(c => c != null && c.name == state);
            if (clip == null)
            {
                clip = new AnimationClip { name = state };
                runtimeAnimatorController.animationClips = clips.Concat(new[] { clip }).ToArray();
            }
            return clip;
        }

        float Now { get { return updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; } }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            var clip = Clip(stateName);
            m_State = stateName;
            m_StateStart = Now - normalizedTime * clip.length / Math.Max(speed, 0.0001f);
        }
        public void PlayInFixedTime(string stateName) { Play(stateName); }
        public void PlayInFixedTime(string stateName, int layer) { Play(stateName); }
        public void PlayInFixedTime(string stateName, int layer, float fixedTime) { Play(stateName); m_StateStart = Now - fixedTime; }
        public void Update(float deltaTime) { m_StateStart -= deltaTime; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_State == null) return new AnimatorStateInfo { m_Name = "", length = 0, normalizedTime = 0, speed = speed };
            var clip = Clip(m_State);
            float t = clip.length <= 0 ? 1f : (Now - m_StateStart) * speed / clip.length;
            return new AnimatorStateInfo { m_Name = m_State, length = clip.length, normalizedTime = t, speed = speed };
        }

        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public bool GetBool(string name) { return m_Parameters.TryGetValue(name, out var v) && v is bool b && b; }
        public void SetInteger(string name, int value) { m_Parameters[name] = value; }
        public void SetFloat(string name, float value) { m_Parameters[name] = value; }
        public float GetFloat(string name) { return m_Parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float length { get { return clip == null ? 0f : clip.length; } }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get { return length > 0 ? time / length : 1f; } set { time = value * length; } }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float weight { get; set; } = 1f;
    }

    /// <summary>The legacy animation component: a played clip runs for its length, then stops.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        AnimationState m_Playing;
        float m_Start;

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] { get { return State(name); } }

        AnimationState State(string name)
        {
            if (!m_States.TryGetValue(name, out var s))
                m_States[name] = s = new AnimationState { name = name, clip = clip != null && clip.name == name ? clip : new AnimationClip { name = name } };
            return s;
        }

        public bool isPlaying
        {
            get
            {
                if (m_Playing == null) return false;
                if (m_Playing.wrapMode == WrapMode.Loop || wrapMode == WrapMode.Loop) return true;
                return (Time.time - m_Start) * m_Playing.speed < m_Playing.length;
            }
        }

        public bool Play() { return Play(clip != null ? clip.name : "Default"); }
        public bool Play(string animation)
        {
            m_Playing = State(animation);
            m_Playing.enabled = true;
            m_Start = Time.time;
            return true;
        }
        public bool Play(PlayMode mode) { return Play(); }
        public bool IsPlaying(string name) { return isPlaying && m_Playing.name == name; }
        public void Stop() { m_Playing = null; }
        public void Stop(string name) { if (m_Playing != null && m_Playing.name == name) m_Playing = null; }
        public void Rewind() { m_Start = Time.time; }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    /// <summary>A clip "plays" for its length; nothing is heard.</summary>
    public class AudioSource : Behaviour
    {
        float m_Start = -1f;
        AudioClip m_PlayingClip;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float reverbZoneMix { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public float time { get { return m_Start < 0 ? 0 : Time.unscaledTime - m_Start; } set { m_Start = Time.unscaledTime - value; } }
        public bool isPlaying
        {
            get
            {
                if (m_Start < 0 || m_PlayingClip == null) return false;
                return loop || Time.unscaledTime - m_Start < m_PlayingClip.length;
            }
        }
        public void Play() { m_PlayingClip = clip; m_Start = Time.unscaledTime; }
        public void Play(ulong delay) { Play(); }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { m_Start = -1f; m_PlayingClip = null; }
        public void Pause() { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = value; } }
            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        internal MinMaxGradient m_StartColor = Color.white;
        internal int m_MaxParticles = 1000;
        internal float m_Duration = 5f;
        internal bool m_Loop = true;
        float m_Start = -1f;
        Particle[] m_Particles = new Particle[0];

        public MainModule main { get { return new MainModule(this); } }
        public int particleCount { get { return m_Particles.Length; } }
        public bool isPlaying { get { return m_Start >= 0 && (m_Loop || Time.time - m_Start < m_Duration); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float duration { get { return m_Duration; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { m_Start = Time.time; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_Start = -1f; }
        public void Pause() { }
        public void Clear() { m_Particles = new Particle[0]; }
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Length);
            Array.Copy(m_Particles, particles, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size) { m_Particles = particles.Take(size).ToArray(); }
    }

    /// <summary>Viewport and screen conversions for an orthographic camera; nothing is rendered.</summary>
    public class Camera : Behaviour
    {
        static Camera s_Main;

        public static Camera main
        {
            get
            {
                if (s_Main != null && s_Main.isActiveAndEnabled) return s_Main;
                s_Main = Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera") && c.isActiveAndEnabled);
                return s_Main;
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 6.4f;
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        Vector2 HalfSize { get { return new Vector2(orthographicSize * aspect, orthographicSize); } }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var h = HalfSize;
            return transform.TransformPoint(new Vector3((p.x * 2 - 1) * h.x, (p.y * 2 - 1) * h.y, p.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var h = HalfSize;
            var local = transform.InverseTransformPoint(p);
            return new Vector3((local.x / h.x + 1) / 2, (local.y / h.y + 1) / 2, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z)); }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public void Render() { }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get; set; } = new Material();
        public Material[] materials { get { return new[] { material }; } set { material = value.FirstOrDefault(); } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public Rendering.LightProbeUsage lightProbeUsage { get; set; }
        public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
        public new Bounds bounds
        {
            get
            {
                var s = sprite == null ? Vector3.zero : sprite.bounds.size;
                var l = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(s.x * l.x, s.y * l.y, 0));
            }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
    }

    public enum TextAlignment { Left, Center, Right }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "Game", "", "", "Ambient", "", "GameUI", "", "Tutorial" };
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Evaluated linearly between its keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public int length { get { return keys.Length; } }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2 }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}

namespace UnityEngine.Networking
{
    /// <summary>Named by a using directive only.</summary>
    internal static class NetworkingNamespace { }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>Named by a using directive only.</summary>
    internal static class SocialPlatformsNamespace { }
}
