using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>From the value at start to the end value.</summary>
    internal sealed class FloatTweener : Tweener
    {
        readonly Func<float> getter;
        readonly Action<float> setter;
        readonly float end;
        float start;

        public FloatTweener(object target, Func<float> getter, Action<float> setter, float end, float duration) : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.end = end;
        }

        protected override void Startup() => start = getter();

        protected override void Evaluate(float position) => setter(Mathf.LerpUnclamped(start, end, OutQuad(position)));
    }

    /// <summary>A punch: out to the start plus the punch, then back and forth around the start with a decaying strength,
    /// ending at the start; the waypoints and their durations are the plug-in's.</summary>
    internal sealed class PunchTweener : Tweener
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3[] offsets;
        readonly float[] ends;
        Vector3 start;

        public PunchTweener(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity) : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            elasticity = Mathf.Clamp01(elasticity);
            float strength = punch.magnitude;
            int count = Math.Max(2, (int)(vibrato * duration));
            float decay = strength / count;
            offsets = new Vector3[count];
            for (int i = 0; i < count - 1; i++)
            {
                offsets[i] = i == 0 ? punch : i % 2 != 0 ? -Vector3.ClampMagnitude(punch, strength * elasticity) : Vector3.ClampMagnitude(punch, strength);
                strength -= decay;
            }
            // Each segment lasts in proportion to its rank; the ends are fractions of the whole.
            float total = count * (count + 1) / 2f, sum = 0f;
            ends = new float[count];
            for (int i = 0; i < count; i++) ends[i] = (sum += i + 1) / total;
        }

        protected override void Startup() => start = getter();

        protected override void Evaluate(float position)
        {
            int i = 0;
            while (i < ends.Length - 1 && position > ends[i]) i++;
            float from = i == 0 ? 0f : ends[i - 1];
            float t = (position - from) / (ends[i] - from);
            Vector3 previous = i == 0 ? Vector3.zero : offsets[i - 1];
            setter(start + Vector3.LerpUnclamped(previous, offsets[i], OutQuad(Mathf.Clamp01(t))));
        }
    }
}
