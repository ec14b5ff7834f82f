/*
 * Interpol picks a curve by _eq and maps t from 0 to d onto values from b to b + c. Linear, and
 * any value without a case, falls to the default straight line. The Back and Elastic curves pass
 * beyond that range for a while. d must not be 0, because float division then yields infinity or
 * NaN rather than an exception.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Maths
{
    // Robert Penner's easing equations: t = elapsed time, b = start value, c = change, d = duration
    public static class InterpolateFct
    {
        public enum Equations
        {
            Linear,
            QuadEaseIn,
            QuadEaseOut,
            QuadEaseInOut,
            CubicEaseIn,
            CubicEaseOut,
            CubicEaseInOut,
            QuartEaseIn,
            ExpoEaseOut,
            SineEaseIn,
            SineEaseOut,
            CircEaseOut,
            BackEaseIn,
            BackEaseOut,
            ElasticEaseOut,
            ElasticEaseInOut,
            BounceEaseOut
        }

        public static float Interpol(Equations _eq, float t, float b, float c, float d)
        {
            switch (_eq)
            {
                case Equations.QuadEaseIn:
                    // t /= d normalises t in place before the t to its right is read, because C#
                    // evaluates left to right. For example, t = 1, d = 2, c = 10, b = 0 gives 10 *
                    // 0.5 * 0.5 = 2.5.
                    return c * (t /= d) * t + b;
                case Equations.QuadEaseOut:
                    return -c * (t /= d) * (t - 2) + b;
                case Equations.QuadEaseInOut:
                    // Time is measured here in half durations, running from 0 to 2, and in the
                    // second half --t moves it to 0..1. For example, d = 2, t = 1.5, c = 10, b = 0
                    // gives 8.75.
                    if ((t /= d / 2) < 1)
                        return c / 2 * t * t + b;
                    return -c / 2 * ((--t) * (t - 2) - 1) + b;
                case Equations.CubicEaseIn:
                    return c * (t /= d) * t * t + b;
                case Equations.CubicEaseOut:
                    return c * ((t = t / d - 1) * t * t + 1) + b;
                case Equations.CubicEaseInOut:
                    if ((t /= d / 2) < 1)
                        return c / 2 * t * t * t + b;
                    return c / 2 * ((t -= 2) * t * t + 2) + b;
                case Equations.QuartEaseIn:
                    return c * (t /= d) * t * t * t + b;
                case Equations.ExpoEaseOut:
                    // The exponential never reaches 1 exactly, so the case t == d is answered with
                    // b + c.
                    return (t == d) ? b + c : c * (-Mathf.Pow(2, -10 * t / d) + 1) + b;
                case Equations.SineEaseIn:
                    return -c * Mathf.Cos(t / d * (Mathf.PI / 2)) + c + b;
                case Equations.SineEaseOut:
                    return c * Mathf.Sin(t / d * (Mathf.PI / 2)) + b;
                case Equations.CircEaseOut:
                    return c * Mathf.Sqrt(1 - (t = t / d - 1) * t) + b;
                case Equations.BackEaseIn:
                    // The curve dips below b first: at t = d / 2 it gives about b - 0.088 c.
                    return c * (t /= d) * t * ((1.70158f + 1) * t - 1.70158f) + b;
                case Equations.BackEaseOut:
                    return c * ((t = t / d - 1) * t * ((1.70158f + 1) * t + 1.70158f) + 1) + b;
                case Equations.ElasticEaseOut:
                    return ElasticEaseOut(t, b, c, d);
                case Equations.ElasticEaseInOut:
                    return ElasticEaseInOut(t, b, c, d);
                case Equations.BounceEaseOut:
                    return BounceEaseOut(t, b, c, d);
                default:
                    return c * t / d + b;
            }
        }

        private static float ElasticEaseOut(float t, float b, float c, float d)
        {
            // Without this case the end would be off by about 0.0005 c, because the sine is then
            // 0.5. The expression t * d turns t back into elapsed time, since the period p is in
            // time units.
            if ((t /= d) == 1)
                return b + c;

            float p = d * 0.3f;
            float s = p / 4;
            return c * Mathf.Pow(2, -10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) + c + b;
        }

        private static float ElasticEaseInOut(float t, float b, float c, float d)
        {
            if ((t /= d / 2) == 2)
                return b + c;

            float p = d * (0.3f * 1.5f);
            float s = p / 4;
            if (t < 1)
                return -0.5f * (c * Mathf.Pow(2, 10 * (t -= 1)) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p)) + b;
            return c * Mathf.Pow(2, -10 * (t -= 1)) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) * 0.5f + c + b;
        }

        private static float BounceEaseOut(float t, float b, float c, float d)
        {
            // The curve is made of four parabolic arcs. 7.5625 is 2.75 squared, so the first arc
            // reaches c at t = 1 / 2.75. The later arcs dip back down to b + 0.75 c, b + 0.9375 c
            // and b + 0.984375 c.
            if ((t /= d) < (1 / 2.75f))
                return c * (7.5625f * t * t) + b;
            if (t < (2 / 2.75f))
                return c * (7.5625f * (t -= (1.5f / 2.75f)) * t + 0.75f) + b;
            if (t < (2.5f / 2.75f))
                return c * (7.5625f * (t -= (2.25f / 2.75f)) * t + 0.9375f) + b;
            return c * (7.5625f * (t -= (2.625f / 2.75f)) * t + 0.984375f) + b;
        }
    }
}
