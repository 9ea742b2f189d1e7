// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip and AnimationEvent (Unity engine): clips and states keep
// their settings; Play marks a state playing (it stops after its clip length unless looping). Nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public string functionName = "";
        public float time;
        public SendMessageOptions messageOptions;
    }

    public sealed class AnimationClip : Object
    {
        public float length;
        public float frameRate = 30f;
        public WrapMode wrapMode;
        public bool legacy = true;
        public Bounds localBounds;
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); } }
        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
        /// <summary>
        /// These three do nothing in this stub; in Unity they clear the clip's curves, fix its
        /// rotation curves and pose the object as the clip stands at the given time.
        /// </summary>
        public void ClearCurves() { }
        public void EnsureQuaternionContinuity() { }
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class AnimationState
    {
        internal Animation m_Owner;
        internal bool m_Playing;
        internal float m_StartTime;

        public string name = "";
        public AnimationClip clip;
        public bool enabled;
        public float weight;
        public WrapMode wrapMode;
        public float time;
        public float speed = 1f;
        public int layer;
        public AnimationBlendMode blendMode;

        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }

        public void AddMixingTransform(Transform mix) { }
        public void AddMixingTransform(Transform mix, bool recursive) { }
        public void RemoveMixingTransform(Transform mix) { }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        internal readonly List<AnimationState> m_States = new List<AnimationState>();
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public bool animatePhysics;
        public AnimationCullingType cullingType;
        public Bounds localBounds;

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in m_States) if (s.name == name) return s;
                return null;
            }
        }

        AnimationState StateFor(string name)
        {
            AnimationState s = this[name];
            if (s == null && clip != null && clip.name == name) { AddClip(clip, name); s = this[name]; }
            return s;
        }

        /// <summary>
        /// Unity advances each state's time, but here time never moves and a non-looping state ends
        /// by wall time since Play: length 2 at speed 0.5 runs for 4 seconds, and a speed of zero
        /// counts as 1.
        /// </summary>
        static bool Running(AnimationState s)
        {
            if (!s.m_Playing) return false;
            WrapMode w = s.wrapMode;
            if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
            return Time.time - s.m_StartTime < s.length / (s.speed != 0f ? Mathf.Abs(s.speed) : 1f);
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in m_States) if (Running(s)) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && Running(s);
        }

        public bool Play() { return clip != null && Play(clip.name, PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return clip != null && Play(clip.name, mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = StateFor(animation);
            if (s == null) return false;
            foreach (AnimationState o in m_States)
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.m_Playing = false; o.enabled = false; }
            s.m_Playing = true;
            s.enabled = true;
            s.weight = 1f;
            s.time = 0f;
            s.m_StartTime = Time.time;
            return true;
        }

        /// <summary>
        /// Unlike Unity, CrossFade, Blend and the queued plays all start the state at once through
        /// Play, with no fade, weight blend or queue, so Blend also stops the other states on its
        /// layer.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
        public void Blend(string animation) { Play(animation); }
        public void Blend(string animation, float targetWeight) { Play(animation); }
        public void Blend(string animation, float targetWeight, float fadeLength) { Play(animation); }
        public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }
        public AnimationState PlayQueued(string animation, QueueMode queue) { Play(animation); return this[animation]; }
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode) { Play(animation, mode); return this[animation]; }
        public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return PlayQueued(animation); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) { return PlayQueued(animation, queue, mode); }

        public void Stop() { foreach (AnimationState s in m_States) { s.m_Playing = false; s.enabled = false; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.m_Playing = false; s.enabled = false; } }
        public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
        public void Sample() { }
        public void SyncLayer(int layer) { }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            RemoveClip(newName);
            AnimationState s = new AnimationState();
            s.m_Owner = this;
            s.name = newName;
            s.clip = clip;
            s.wrapMode = clip.wrapMode;
            m_States.Add(s);
        }
        /// <summary>
        /// The frame range is ignored and the whole clip is added, where Unity adds a clip cut to
        /// those frames.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName); }
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame) { AddClip(clip, newName); }
        public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); }
        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }
        public int GetClipCount() { return m_States.Count; }
        public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }

        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
    }
}
