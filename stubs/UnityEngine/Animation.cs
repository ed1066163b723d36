// Stand-in for UnityEngine's Animation, AnimationState, AnimationClip, AnimationCurve and Keyframe (Unity 4 API).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        /// <summary>
        /// Always null in this stub, whereas Unity returns the component's default clip.
        /// </summary>
        public AnimationClip clip { get { return null; } }
        /// <summary>
        /// Always false here, even right after PlayQueued, whereas Unity reports true while any
        /// animation is playing.
        /// </summary>
        public bool isPlaying { get { return false; } }

        public AnimationState this[string name]
        {
            // An unknown name gets a new state holding an empty clip of that name, kept for later
            // lookups. Unity returns null for a name with no clip.
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                    states[name] = s = new AnimationState { clip = new AnimationClip { name = name } };
                return s;
            }
        }

        /// <summary>
        /// Does nothing here, since nothing plays over time, whereas Unity stops every running
        /// animation.
        /// </summary>
        public void Stop() { }

        // Nothing is animated over time: the clip's Transform curves are applied at their end at once.
        public AnimationState PlayQueued(string animation)
        {
            AnimationState s = this[animation];
            foreach (AnimationClip.Binding b in s.clip.bindings)
            {
                if (b.type != typeof(Transform) || b.curve.length == 0) continue;
                string[] p = b.property.Split('.');
                if (p.Length < 2) continue;
                Transform t = b.path.Length == 0 ? transform : transform.Find(b.path);
                float v = b.curve.keys[b.curve.length - 1].value;
                Vector3 value = p[0] == "localPosition" ? t.localPosition : p[0] == "localScale" ? t.localScale : t.localEulerAngles;
                if (p[1] == "x") value.x = v; else if (p[1] == "y") value.y = v; else value.z = v;
                if (p[0] == "localPosition") t.localPosition = value;
                else if (p[0] == "localScale") t.localScale = value;
                else t.localEulerAngles = value;
            }
            return s;
        }
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
    }

    public sealed class AnimationClip : Object
    {
        internal class Binding
        {
            public string path;
            public Type type;
            public string property;
            public AnimationCurve curve;
        }

        internal readonly List<Binding> bindings = new List<Binding>();

        public void ClearCurves() { bindings.Clear(); }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            bindings.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
            if (curve != null) bindings.Add(new Binding { path = relativePath, type = type, property = propertyName, curve = curve });
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0; outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    public sealed class AnimationCurve
    {
        readonly List<Keyframe> list = new List<Keyframe>();

        public Keyframe[] keys { get { return list.ToArray(); } }
        public int length { get { return list.Count; } }

        public int AddKey(Keyframe key)
        {
            if (list.Exists(k => k.time == key.time)) return -1;
            int i = list.FindIndex(k => k.time > key.time);
            if (i < 0) i = list.Count;
            list.Insert(i, key);
            return i;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
            var c = new AnimationCurve();
            c.AddKey(new Keyframe(timeStart, valueStart, 0, slope));
            c.AddKey(new Keyframe(timeEnd, valueEnd, slope, 0));
            return c;
        }

        // Cubic Hermite between neighbouring keys; clamped outside the first and last key.
        public float Evaluate(float time)
        {
            if (list.Count == 0) return 0;
            if (time <= list[0].time) return list[0].value;
            Keyframe last = list[list.Count - 1];
            if (time >= last.time) return last.value;
            int i = list.FindIndex(k => k.time > time);
            Keyframe a = list[i - 1], b = list[i];
            float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt
                + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }
}
