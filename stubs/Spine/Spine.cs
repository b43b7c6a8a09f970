// Stand-in for the Spine runtime and Spine.Unity: skeleton components whose animations "play" for a set time over the engine's frames and fire their events; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class Skeleton
    {
        public float R = 1f, G = 1f, B = 1f, A = 1f;
        public void SetColor(Color c) { R = c.r; G = c.g; B = c.b; A = c.a; }
    }

    /// <summary>One animation on a track. It lasts EndTime seconds of track time.</summary>
    public class TrackEntry
    {
        internal string name;
        internal TrackEntry next;
        public bool Loop;
        public float Time, Delay, TimeScale = 1f, EndTime = AnimationState.AnimationDuration;
        public override string ToString() { return name; }
    }

    /// <summary>Tracks of animations advanced by Update; raises Complete at each end of an animation (each loop) and End when it is replaced.</summary>
    public class AnimationState
    {
        /// <summary>How long every animation lasts, as the skeleton data is not read.</summary>
        public static float AnimationDuration = 1f;
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public event StartEndDelegate End;
        public event CompleteDelegate Complete;
        public float TimeScale = 1f;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

        void SetCurrent(int index, TrackEntry entry)
        {
            while (tracks.Count <= index) tracks.Add(null);
            TrackEntry old = tracks[index];
            tracks[index] = entry;
            if (old != null && End != null) End(this, index);
        }
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry e = new TrackEntry { name = animationName, Loop = loop };
            SetCurrent(trackIndex, e);
            return e;
        }
        /// <summary>Queues an animation after the last one of the track; a delay of 0 or less starts it when that one ends.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animationName, loop);
            while (last.next != null) last = last.next;
            TrackEntry e = new TrackEntry { name = animationName, Loop = loop, Delay = delay <= 0f ? last.EndTime + delay : delay };
            last.next = e;
            return e;
        }
        public void ClearTrack(int trackIndex) { if (GetCurrent(trackIndex) != null) SetCurrent(trackIndex, null); }
        public void ClearTracks() { for (int i = 0; i < tracks.Count; i++) ClearTrack(i); }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry e = tracks[i];
                if (e == null) continue;
                float last = e.Time, end = e.EndTime;
                e.Time += delta * TimeScale * e.TimeScale;
                if (end > 0f && Complete != null)
                {
                    if (e.Loop) for (int n = (int)(last / end) + 1; n <= (int)(e.Time / end) && tracks[i] == e; n++) Complete(this, i, n);
                    else if (last < end && e.Time >= end) Complete(this, i, 1);
                }
                TrackEntry next = e.next;
                if (next != null && tracks[i] == e && e.Time >= next.Delay)
                {
                    next.Time = e.Time - next.Delay;
                    SetCurrent(i, next);
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject { }

    /// <summary>A skeleton in the world: AnimationName plays on track 0; Update advances it by the frame time.</summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public bool loop = true;
        public float timeScale = 1f;
        [SerializeField] string _animationName;
        Spine.AnimationState state = new Spine.AnimationState();
        readonly Skeleton skeleton = new Skeleton();

        public Spine.AnimationState AnimationState { get { return state; } }
        public Skeleton Skeleton { get { return skeleton; } }
        public string AnimationName
        {
            get { TrackEntry e = state.GetCurrent(0); return e == null ? null : e.name; }
            set
            {
                if (AnimationName == value) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0); else state.SetAnimation(0, value, loop);
            }
        }
        /// <summary>Starts again from the data asset: tracks cleared, a new AnimationState (handlers added to the old one stay with it), the set animation played from its start.</summary>
        public void Initialize(bool overwrite)
        {
            state.ClearTracks();
            state = new Spine.AnimationState();
            if (skeletonDataAsset != null && !string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }
        void Update() { state.Update(Time.deltaTime * timeScale); }
    }

    /// <summary>A skeleton on the interface: plays startingAnimation on Initialize; Update advances it by the frame time.</summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        readonly Spine.AnimationState state = new Spine.AnimationState();
        readonly Skeleton skeleton = new Skeleton();

        public Spine.AnimationState AnimationState { get { return state; } }
        public Skeleton Skeleton { get { return skeleton; } }
        public void Initialize(bool overwrite)
        {
            state.ClearTracks();
            if (skeletonDataAsset != null && !string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, startingLoop);
        }
        void Update() { state.Update(Time.deltaTime * timeScale); }
    }

    /// <summary>Keeps a graphic on a bone of a skeleton graphic.</summary>
    public class UIBoneFollower : MonoBehaviour
    {
        public string boneName;
        public void Reset() { }
    }

    /// <summary>Draws some slots of a separated skeleton graphic.</summary>
    [RequireComponent(typeof(UIBoneFollower))]
    public class SkeletonPartsGraphic : MaskableGraphic { }

    /// <summary>A skeleton graphic whose upper slots are drawn by a SkeletonPartsGraphic, made as a child when the object has none.</summary>
    [RequireComponent(typeof(UIBoneFollower))]
    public class SkeletonGraphicSeparator : SkeletonGraphic
    {
        [SerializeField] SkeletonPartsGraphic _skeletonPartsGraphic;
        public SkeletonPartsGraphic skeletonPartsGraphic
        {
            get
            {
                if (_skeletonPartsGraphic == null) _skeletonPartsGraphic = GetComponentInChildren<SkeletonPartsGraphic>(true);
                if (_skeletonPartsGraphic == null)
                {
                    GameObject go = new GameObject("SkeletonPartsGraphic");
                    go.transform.SetParent(transform, false);
                    _skeletonPartsGraphic = go.AddComponent<SkeletonPartsGraphic>();
                }
                return _skeletonPartsGraphic;
            }
            set { _skeletonPartsGraphic = value; }
        }
    }
}

namespace Spine.Unity.Modules
{
    /// <summary>Draws some slots of a skeleton with its own renderer.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonPartsRenderer : MonoBehaviour
    {
        public MeshRenderer MeshRenderer { get { return GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>(); } }
    }
}

namespace Spine.Unity.MeshGeneration
{
    /// <summary>Builds the mesh of a slot range; nothing is drawn here, so the mesh is blank.</summary>
    public class ArraysSimpleMeshGeneratorEx
    {
        public float Scale = 1f;
        readonly Mesh mesh = new Mesh();
        public Mesh GenerateMesh(Skeleton skeleton, int startSlot, int endSlot) { return mesh; }
    }
}
