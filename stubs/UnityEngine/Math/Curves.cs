// Stand-in for Unity's UnityEngine.AnimationCurve, Keyframe, WrapMode, Gradient and its keys: real evaluation (Hermite curves, blended or fixed gradients).
using System;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable, JsonObject(MemberSerialization.Fields)]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable, JsonObject(MemberSerialization.Fields)]
    public class AnimationCurve
    {
        /// <summary>
        /// keys is a plain field in this stub, so writing keys[i] changes the curve at once,
        /// whereas Unity's keys property returns a copy and a change takes effect only once the
        /// array is assigned back.
        /// </summary>
        public Keyframe[] keys = new Keyframe[0];
        public WrapMode preWrapMode = WrapMode.ClampForever, postWrapMode = WrapMode.ClampForever;
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        public int length => keys.Length;
        public Keyframe this[int i] => keys[i];
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            if (keys.Any(k => k.time == key.time)) return -1;
            var list = keys.ToList(); int i = list.FindIndex(k => k.time > key.time); if (i < 0) i = list.Count;
            list.Insert(i, key); keys = list.ToArray(); return i;
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float t = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            timeStart == timeEnd ? new AnimationCurve(new Keyframe(timeStart, valueStart))
            : new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            var first = keys[0]; var last = keys[keys.Length - 1];
            if (keys.Length == 1) return first.value;
            float span = last.time - first.time;
            var mode = time < first.time ? preWrapMode : time > last.time ? postWrapMode : WrapMode.Default;
            if (span > 0f && mode == WrapMode.Loop) time = first.time + Mathf.Repeat(time - first.time, span);
            else if (span > 0f && mode == WrapMode.PingPong) time = first.time + Mathf.PingPong(time - first.time, span);
            if (time <= first.time) return first.value;
            if (time >= last.time) return last.value;
            int i = 1; while (keys[i].time < time) i++;
            Keyframe a = keys[i - 1], b = keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
                + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }

    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable, JsonObject(MemberSerialization.Fields)]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable, JsonObject(MemberSerialization.Fields)]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable, JsonObject(MemberSerialization.Fields)]
    public class Gradient
    {
        /// <summary>
        /// colorKeys and alphaKeys are fields here, so changing an element changes the gradient at
        /// once, whereas Unity's properties return copies.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode = GradientMode.Blend;
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys.OrderBy(k => k.time).ToArray();
            this.alphaKeys = alphaKeys.OrderBy(k => k.time).ToArray();
        }
        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            var c = colorKeys.Length == 0 ? Vector4.one : Sample(colorKeys.Select(k => (k.time, (Vector4)k.color)).ToArray(), time);
            var a = alphaKeys.Length == 0 ? 1f : Sample(alphaKeys.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), time).x;
            return new Color(c.x, c.y, c.z, a);
        }
        Vector4 Sample((float t, Vector4 v)[] k, float time)
        {
            k = k.OrderBy(e => e.t).ToArray();
            if (time <= k[0].t) return k[0].v;
            for (int i = 1; i < k.Length; i++)
                if (time <= k[i].t)
                    return mode == GradientMode.Fixed ? k[i].v : Vector4.Lerp(k[i - 1].v, k[i].v, k[i].t > k[i - 1].t ? (time - k[i - 1].t) / (k[i].t - k[i - 1].t) : 1f);
            return k[k.Length - 1].v;
        }
    }
}
