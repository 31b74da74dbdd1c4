// Stand-in for Unity's (legacy) Animation: named states of clips that play, cross-fade, blend, queue and stop; each frame it advances their time and fades, sends the events their time passes, and ends non-looping ones.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4,
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();
        List<Queued> m_Queue = new List<Queued>();
        HashSet<int> m_SyncedLayers = new HashSet<int>();
        AnimationClip m_Clip;
        WrapMode m_WrapMode = WrapMode.Default;
        // Whether the start-up play of the default clip is settled (done, or overtaken by a script's own call).
        bool m_Started;

        sealed class Queued
        {
            public AnimationState State;
            public float Fade;
            public bool CrossFade;
        }

        /// <summary>Play the default clip when the object first runs.</summary>
        public bool playAutomatically = true;

        /// <summary>The default clip; setting one also adds it as a state of its name.</summary>
        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if (value != null && Find(value.name) == null) AddClip(value, value.name);
            }
        }

        /// <summary>The wrap mode of states that have none (Default); setting it sets every state's.</summary>
        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set
            {
                m_WrapMode = value;
                foreach (AnimationState s in m_States) s.wrapMode = value;
            }
        }

        /// <summary>The state of that name, or null.</summary>
        public AnimationState this[string name] { get { return Find(name); } }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in m_States) if (s.m_Enabled) return true;
                return false;
            }
        }

        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = Find(name);
            return s != null ? s.clip : null;
        }

        /// <summary>Adds the clip as a state of that name; a state of that name already there takes the new clip.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) { Debug.LogError("Animation.AddClip: the clip is null."); return; }
            AnimationState s = Find(newName);
            if (s != null)
            {
                s.clip = clip;
                return;
            }
            m_States.Add(new AnimationState(this, newName, clip));
        }

        AnimationState Find(string name)
        {
            if (name == null) return null;
            foreach (AnimationState s in m_States) if (s.name == name) return s;
            return null;
        }

        AnimationState Require(string name, string call)
        {
            AnimationState s = Find(name);
            if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found! (" + call + " on " + this.name + ")");
            return s;
        }

        IEnumerable<AnimationState> Others(AnimationState state, PlayMode mode)
        {
            foreach (AnimationState s in m_States.ToArray())
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) yield return s;
        }

        /// <summary>Plays the default clip at once, stopping the others of its layer (or all).</summary>
        public bool Play(PlayMode mode = PlayMode.StopSameLayer)
        {
            if (m_Clip == null) return false;
            if (Find(m_Clip.name) == null) AddClip(m_Clip, m_Clip.name);
            return Play(m_Clip.name, mode);
        }

        /// <summary>Plays the state at full weight at once, stopping the others of its layer (or all). A state already playing is not rewound.</summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState s = Require(animation, "Play");
            if (s == null) return false;
            m_Started = true;
            DropQueued(s, mode);
            StartNow(s, mode);
            return true;
        }

        void StartNow(AnimationState s, PlayMode mode)
        {
            foreach (AnimationState o in Others(s, mode)) if (o.m_Enabled) o.StopAndRewind();
            s.m_Enabled = true;
            s.weight = 1f;
        }

        /// <summary>Fades the state in to full weight and the others of its layer (or all) out over the seconds; those stop when faded out.</summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState s = Require(animation, "CrossFade");
            if (s == null) return;
            m_Started = true;
            DropQueued(s, mode);
            FadeIn(s, fadeLength, mode);
        }

        void FadeIn(AnimationState s, float fadeLength, PlayMode mode)
        {
            if (fadeLength <= 0f) { StartNow(s, mode); return; }
            if (!s.m_Enabled) { s.m_Enabled = true; s.weight = 0f; }
            s.FadeTo(1f, fadeLength, false);
            foreach (AnimationState o in Others(s, mode))
                if (o.m_Enabled) o.FadeTo(0f, fadeLength, true);
        }

        /// <summary>Fades the state's weight to the target over the seconds (at once when 0 or less), starting it if it is not playing; other states are untouched.</summary>
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            AnimationState s = Require(animation, "Blend");
            if (s == null) return;
            m_Started = true;
            if (!s.m_Enabled) { s.m_Enabled = true; s.weight = 0f; }
            s.FadeTo(targetWeight, fadeLength, false);
        }

        /// <summary>Plays the state once the others of its layer have finished.</summary>
        public AnimationState PlayQueued(string animation)
        {
            return Enqueue(animation, 0f, false, "PlayQueued");
        }

        /// <summary>Cross-fades to the state once the others of its layer are within the fade of their end.</summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f)
        {
            return Enqueue(animation, fadeLength, true, "CrossFadeQueued");
        }

        AnimationState Enqueue(string animation, float fade, bool crossFade, string call)
        {
            AnimationState s = Require(animation, call);
            if (s == null) return null;
            m_Started = true;
            m_Queue.Add(new Queued { State = s, Fade = fade, CrossFade = crossFade });
            RunQueue();
            return s;
        }

        // A new Play or CrossFade replaces what was queued on the layers it takes over.
        void DropQueued(AnimationState s, PlayMode mode)
        {
            m_Queue.RemoveAll(q => mode == PlayMode.StopAll || q.State.layer == s.layer);
        }

        // Seconds until the state ends by itself (fading out, or reaching the end of a non-looping clip); infinite if never.
        static float Remaining(AnimationState s)
        {
            float left = float.PositiveInfinity;
            if (s.m_Fading && s.m_StopWhenFaded && s.m_FadeTarget <= 0f)
                left = s.m_FadeSpeed > 0f ? s.weight / s.m_FadeSpeed : 0f;
            if (s.EffectiveWrapMode == WrapMode.Once)
            {
                float untilEnd = float.PositiveInfinity;
                if (s.speed > 0f) untilEnd = (s.length - s.time) / s.speed;
                else if (s.speed < 0f) untilEnd = s.time / -s.speed;
                if (untilEnd < left) left = untilEnd;
            }
            return left;
        }

        void RunQueue()
        {
            while (m_Queue.Count > 0)
            {
                Queued q = m_Queue[0];
                float allowed = q.CrossFade ? q.Fade : 0f;
                foreach (AnimationState o in m_States)
                    if (o != q.State && o.m_Enabled && o.layer == q.State.layer && Remaining(o) > allowed) return;
                m_Queue.RemoveAt(0);
                if (q.CrossFade) FadeIn(q.State, q.Fade, PlayMode.StopSameLayer);
                else StartNow(q.State, PlayMode.StopSameLayer);
            }
        }

        /// <summary>Stops every state, rewinding it, and drops what was queued.</summary>
        public void Stop()
        {
            m_Started = true;
            m_Queue.Clear();
            foreach (AnimationState s in m_States) s.StopAndRewind();
        }

        /// <summary>Stops the state, rewinding it.</summary>
        public void Stop(string name)
        {
            m_Started = true;
            AnimationState s = Find(name);
            if (s == null) return;
            m_Queue.RemoveAll(q => q.State == s);
            s.StopAndRewind();
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = Find(name);
            return s != null && s.m_Enabled;
        }

        /// <summary>Keeps the playing states of the layer at one normalised time, moving at their weighted normalised speed.</summary>
        public void SyncLayer(int layer)
        {
            m_SyncedLayers.Add(layer);
        }

        internal override void EngineUpdate()
        {
            if (!m_Started)
            {
                m_Started = true;
                if (playAutomatically && m_Clip != null) Play();
            }
            Advance(Time.deltaTime);
        }

        /// <summary>Moves every playing state on by the seconds: fades, time by speed, the end of non-looping clips, the queue.</summary>
        internal void Advance(float dt)
        {
            AnimationState[] states = m_States.ToArray();
            foreach (AnimationState s in states)
            {
                if (!s.m_Enabled) continue;
                if (s.StepFade(dt)) { s.StopAndRewind(); continue; }
                float before = s.time;
                if (!m_SyncedLayers.Contains(s.layer)) s.time += dt * s.speed;
                FireEvents(s, before);
            }

            foreach (int layer in m_SyncedLayers)
            {
                AnimationState leader = null;
                float weights = 0f, weightedSpeed = 0f, plainSpeed = 0f;
                int count = 0;
                foreach (AnimationState s in states)
                {
                    if (!s.m_Enabled || s.layer != layer) continue;
                    float normalizedSpeed = s.length > 0f ? s.speed / s.length : 0f;
                    weights += s.weight;
                    weightedSpeed += s.weight * normalizedSpeed;
                    plainSpeed += normalizedSpeed;
                    count++;
                    if (leader == null || s.weight > leader.weight) leader = s;
                }
                if (leader == null) continue;
                float speed = weights > 0f ? weightedSpeed / weights : plainSpeed / count;
                float n = leader.normalizedTime + speed * dt;
                foreach (AnimationState s in states)
                    if (s.m_Enabled && s.layer == layer) s.normalizedTime = n;
            }

            foreach (AnimationState s in states)
            {
                if (!s.m_Enabled || s.EffectiveWrapMode != WrapMode.Once) continue;
                bool ended = s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
                if (ended) s.StopAndRewind();
            }

            RunQueue();
        }

        // The clip's events the state's time passed this frame (from its start on the first frame; each pass of a
        // looping clip, the first pass only of others), sent to this object; a speed-0 scrub fires none.
        void FireEvents(AnimationState s, float before)
        {
            if (s.clip == null || s.speed <= 0f || s.length <= 0f) return;
            bool loops = s.EffectiveWrapMode == WrapMode.Loop || s.EffectiveWrapMode == WrapMode.PingPong;
            float last = loops ? s.time : 0f;
            foreach (AnimationEvent e in s.clip.events)
            {
                for (float pass = loops ? Mathf.Floor(before / s.length) * s.length : 0f; pass <= last; pass += s.length)
                {
                    float at = pass + e.time;
                    if ((at > before || (before == 0f && at == 0f)) && at <= s.time)
                        gameObject.SendMessage(e.functionName, SendMessageOptions.RequireReceiver);
                }
            }
        }

        internal override void EngineAfterClone(Component source)
        {
            // The copy gets fresh states of the same clips (as Unity builds them from its clip list), not the original's.
            var original = (Animation)source;
            m_States = new List<AnimationState>();
            m_Queue = new List<Queued>();
            m_SyncedLayers = new HashSet<int>();
            foreach (AnimationState s in original.m_States)
            {
                m_States.Add(new AnimationState(this, s.name, s.clip));
            }
            m_Started = false;
            if (IsLive)
            {
                m_Started = true;
                if (playAutomatically && m_Clip != null) Play();
            }
        }
    }
}
