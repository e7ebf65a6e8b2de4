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
            // A state with no clip of its name gets a new clip, 1 s long by default, added to the
            // controller; Unity adds no clips when a state is played.
            if (clip == null)
            {
                clip = new AnimationClip { name = state };
                runtimeAnimatorController.animationClips = clips.Concat(new[] { clip }).ToArray();
            }
            return clip;
        }

        float Now { get { return updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; } }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            var clip = Clip(stateName);
            m_State = stateName;
            m_StateStart = Now - normalizedTime * clip.length / Math.Max(speed, 0.0001f);
        }
        public void PlayInFixedTime(string stateName) { Play(stateName); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_State == null) return new AnimatorStateInfo { m_Name = "", normalizedTime = 0 };
            var clip = Clip(m_State);
            float t = clip.length <= 0 ? 1f : (Now - m_StateStart) * speed / clip.length;
            return new AnimatorStateInfo { m_Name = m_State, normalizedTime = t };
        }

        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public bool GetBool(string name) { return m_Parameters.TryGetValue(name, out var v) && v is bool b && b; }
        public void SetInteger(string name, int value) { m_Parameters[name] = value; }
    }

    public enum AnimatorUpdateMode { UnscaledTime = 2 }

    public class AnimationState
    {
        public float time { get; set; }
    }

    /// <summary>The legacy animation component: it keeps the states the scripts set; nothing is drawn.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        public AnimationState this[string name] { get { return State(name); } }

        AnimationState State(string name)
        {
            if (!m_States.TryGetValue(name, out var s))
                m_States[name] = s = new AnimationState();
            return s;
        }

        public bool Play() { return Play(clip != null ? clip.name : "Default"); }
        /// <summary>
        /// Always true and nothing plays, unlike Unity, which returns false when no animation has
        /// that name.
        /// </summary>
        public bool Play(string animation) { return true; }
        public void Stop() { }
    }

    /// <summary>A clip "plays" for its length; nothing is heard.</summary>
    public class AudioSource : Behaviour
    {
        float m_Start = -1f;
        AudioClip m_PlayingClip;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float reverbZoneMix { get; set; } = 1f;
        public bool isPlaying
        {
            get
            {
                if (m_Start < 0 || m_PlayingClip == null) return false;
                return loop || Time.unscaledTime - m_Start < m_PlayingClip.length;
            }
        }
        public void Play() { m_PlayingClip = clip; m_Start = Time.unscaledTime; }
        /// <summary>
        /// Ignored here: the clip is not tracked and nothing starts, while Unity plays it over the
        /// current sound.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void Stop() { m_Start = -1f; m_PlayingClip = null; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Color32 startColor { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = value; } }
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
        Particle[] m_Particles = new Particle[0];

        public MainModule main { get { return new MainModule(this); } }
        public int particleCount { get { return m_Particles.Length; } }
        public void Play() { Play(true); }
        /// <summary>
        /// Emits nothing: particleCount only reflects what SetParticles stored, where Unity spawns
        /// particles.
        /// </summary>
        public void Play(bool withChildren) { }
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
        public int cullingMask { get; set; } = -1;
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>
        /// The orthographic extent is used even when orthographic is false, unlike Unity, which
        /// projects with fieldOfView for a perspective camera; for example, size 6.4 on a 1280×720
        /// screen gives half extents of about 11.38 by 6.4.
        /// </summary>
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
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get; set; } = new Material();
        /// <summary>
        /// Only one material is kept: reading gives a one-element array and setting keeps the first
        /// element, where Unity keeps every material and materials gives per-renderer copies.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } set { material = value.FirstOrDefault(); } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public Rendering.LightProbeUsage lightProbeUsage { get; set; }
        public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
    }

    public class MeshFilter : Component
    {
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "Game", "", "", "Ambient", "", "GameUI", "", "Tutorial" };
        /// <summary>
        /// Layers come from the fixed list above, not from project settings; a name not in it gives
        /// -1, as in Unity.
        /// </summary>
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    /// <summary>Evaluated linearly between its keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public AnimationCurve() { }
    }

    public interface ILogHandler
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off }
    public enum LightProbeUsage { Off = 0 }
    public enum ReflectionProbeUsage { Off }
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
