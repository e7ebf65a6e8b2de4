// Stand-in for Spine (spine-csharp and spine-unity: Spine, Spine.Unity), the skeletal animation
// runtime. Not the real plug-in: a plain .NET replacement written from the game's calls. The
// components keep the state the scripts set and read; an animation set on a track plays on the
// engine's clock for its duration (1 s unless the data asset says otherwise) and raises Complete
// (each loop) and End (when it is replaced or its track end passes). Nothing is drawn. A null or
// blank SkeletonDataAsset is tolerated: the skeleton then has only its root bone.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class Animation
    {
        public Animation(string name) { Name = name; }
        public string Name { get; private set; }
        public override string ToString() { return Name; }
    }

    public class Bone
    {
        public float x, y;
        public string Name { get; internal set; }
        public float X { get { return x; } set { x = value; } }
        public float Y { get { return y; } set { y = value; } }
        public override string ToString() { return Name; }
    }

    public class Skeleton
    {
        readonly List<Bone> m_Bones = new List<Bone>();

        internal Skeleton(IEnumerable<string> boneNames)
        {
            m_Bones.Add(new Bone { Name = "root" });
            foreach (var name in boneNames)
                if (name != "root") m_Bones.Add(new Bone { Name = name });
        }

        public float A { get; set; } = 1f;
        public Bone RootBone { get { return m_Bones[0]; } }
        public Bone FindBone(string boneName) { return m_Bones.Find(b => b.Name == boneName); }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        /// <summary>When the track time passes it, the entry ends; at first never.</summary>
        public float TrackEnd { get; set; } = float.MaxValue;
        public float AnimationStart { get; set; }
        public float AnimationEnd { get; set; }
        public float timeScale = 1f;

        public event AnimationState.TrackEntryDelegate Start, End, Complete;

        internal void RaiseStart() { Start?.Invoke(this); }
        internal void RaiseEnd() { End?.Invoke(this); }
        internal void RaiseComplete() { Complete?.Invoke(this); }
        public override string ToString() { return Animation.Name; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly Func<string, float> m_Duration;
        readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

        public AnimationState(Func<string, float> duration) { m_Duration = duration; }

        public float TimeScale { get; set; } = 1f;
        public event TrackEntryDelegate Start, End, Complete;

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null; }

        /// <summary>Plays the animation on the track at once; the entry playing there ends.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = NewEntry(trackIndex, animationName, loop);
            while (m_Tracks.Count <= trackIndex) m_Tracks.Add(null);
            var current = m_Tracks[trackIndex];
            m_Tracks[trackIndex] = null;
            if (current != null) EndEntry(current);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                var current = m_Tracks[i];
                m_Tracks[i] = null;
                if (current != null) EndEntry(current);
            }
        }

        /// <summary>Moves every track on by delta seconds (the component calls this each frame).</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                var entry = m_Tracks[i];
                if (entry == null) continue;
                float before = entry.TrackTime;
                entry.TrackTime += delta * entry.timeScale;
                float length = entry.AnimationEnd - entry.AnimationStart;
                if (length > 0f)
                {
                    int cycles = entry.Loop ? (int)Math.Min(100, Math.Floor(entry.TrackTime / (double)length) - Math.Floor(before / (double)length))
                        : before < length && entry.TrackTime >= length ? 1 : 0;
                    for (int c = 0; c < cycles && m_Tracks[i] == entry; c++) Raise(entry, 2);
                }
                else if (before == 0f) Raise(entry, 2);
                if (m_Tracks[i] != entry) continue;
                if (entry.TrackTime >= entry.TrackEnd)
                {
                    m_Tracks[i] = null;
                    EndEntry(entry);
                }
            }
        }

        TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
        {
            float duration = m_Duration(animationName);
            return new TrackEntry { Animation = new Animation(animationName), Loop = loop, AnimationEnd = duration };
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            m_Tracks[trackIndex] = entry;
            Raise(entry, 0);
        }

        void EndEntry(TrackEntry entry)
        {
            Raise(entry, 1);
        }

        void Raise(TrackEntry entry, int kind)
        {
            try
            {
                if (kind == 0) { entry.RaiseStart(); Start?.Invoke(entry); }
                else if (kind == 1) { entry.RaiseEnd(); End?.Invoke(entry); }
                else { entry.RaiseComplete(); Complete?.Invoke(entry); }
            }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.A = color.a;
        }
    }
}

namespace Spine.Unity
{
    /// <summary>The skeleton data of a character. Bundle assets are blank: every animation then lasts 1 s.</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        public const float DefaultAnimationDuration = 1f;

        /// <summary>Stand-in only: the animations' lengths in seconds, for tests and scene builders.</summary>
        public readonly Dictionary<string, float> animationDurations = new Dictionary<string, float>();
        /// <summary>Stand-in only: the bones besides the root.</summary>
        public readonly List<string> boneNames = new List<string>();

        internal static float DurationOf(SkeletonDataAsset asset, string animationName)
        {
            return asset != null && animationName != null && asset.animationDurations.TryGetValue(animationName, out var d) ? d : DefaultAnimationDuration;
        }
    }

    /// <summary>A skeleton played in the world; the engine loop updates it each frame.</summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [SerializeField] string _animationName;
        public bool loop;
        public float timeScale = 1f;

        public Spine.AnimationState state { get; private set; }
        public Skeleton skeleton { get; private set; }
        public bool valid { get { return state != null; } }

        /// <summary>A new object with a MeshFilter, a MeshRenderer and this component, set up from the asset.</summary>
        public static SkeletonAnimation NewSkeletonAnimationGameObject(SkeletonDataAsset skeletonDataAsset)
        {
            var go = new GameObject("New Spine GameObject", typeof(MeshFilter), typeof(MeshRenderer));
            var component = go.AddComponent<SkeletonAnimation>();
            component.skeletonDataAsset = skeletonDataAsset;
            component.Initialize(true);
            return component;
        }

        /// <summary>The animation on track 0; setting it plays it there with the current loop flag.</summary>
        public string AnimationName
        {
            get
            {
                if (!valid) return _animationName;
                var entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (!valid) { _animationName = value; return; }
                var entry = state.GetCurrent(0);
                if (entry != null && entry.Animation.Name == value && entry.Loop == loop) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value)) state.ClearTracks();
                else state.SetAnimation(0, value, loop);
            }
        }

        public void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            var asset = skeletonDataAsset;
            skeleton = new Skeleton(asset != null ? asset.boneNames : new List<string>());
            state = new Spine.AnimationState(name => SkeletonDataAsset.DurationOf(asset, name));
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        /// <summary>Builds the skeleton afresh (a copy made by Instantiate gets its own).</summary>
        protected void Awake() { Initialize(true); }

        public virtual void Update()
        {
            if (valid) state.Update(Time.deltaTime * timeScale);
        }
    }

    /// <summary>A skeleton shown in the UI; the engine loop updates it each frame.</summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;

        public Spine.AnimationState AnimationState { get; private set; }
        public Skeleton Skeleton { get; private set; }
        public bool IsValid { get { return Skeleton != null; } }

        /// <summary>Forgets the skeleton; Initialize builds it again.</summary>
        public void Clear()
        {
            Skeleton = null;
            AnimationState = null;
        }

        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite) return;
            var asset = skeletonDataAsset;
            Skeleton = new Skeleton(asset != null ? asset.boneNames : new List<string>());
            AnimationState = new Spine.AnimationState(name => SkeletonDataAsset.DurationOf(asset, name));
            if (!string.IsNullOrEmpty(startingAnimation)) AnimationState.SetAnimation(0, startingAnimation, startingLoop);
        }

        protected override void Awake() { Initialize(true); }

        public virtual void Update()
        {
            if (AnimationState != null) AnimationState.Update(Time.deltaTime * timeScale);
        }
    }
}
