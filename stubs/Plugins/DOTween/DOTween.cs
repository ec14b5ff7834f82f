// Stand-in for the DOTween plug-in: tweens that interpolate their target over the engine's scaled time, updated once a
// frame by a persistent "[DOTween]" object as the plug-in does, killed by target or when their linked object is destroyed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static DOTweenComponent runner;

        /// <summary>Kills the tweens of the target, where they stand; returns how many.</summary>
        public static int Kill(object targetOrId)
        {
            if (!runner) return 0;
            return runner.tweens.RemoveAll(t => Equals(t.target, targetOrId));
        }

        internal static T Play<T>(T tween) where T : Tween
        {
            if (!runner)
            {
                var gameObject = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(gameObject);
                runner = gameObject.AddComponent<DOTweenComponent>();
            }
            runner.tweens.Add(tween);
            return tween;
        }
    }

    /// <summary>Updates the tweens in the frame's Update, by the scaled delta time.</summary>
    internal class DOTweenComponent : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new();

        void Update()
        {
            foreach (Tween tween in tweens.ToList())
            {
                if (!tweens.Contains(tween)) continue;
                if (tween.linked && tween.link == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                if (tween.Advance(Time.deltaTime)) tweens.Remove(tween);
            }
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal GameObject link;
        internal bool linked;
        readonly float duration;
        float elapsed;
        bool started;

        protected Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
        }

        /// <summary>Moves the tween on; true once it is complete.</summary>
        internal bool Advance(float deltaTime)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed += deltaTime;
            Evaluate(duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration));
            return elapsed >= duration;
        }

        /// <summary>Reads the start value when the tween starts playing.</summary>
        protected abstract void Startup();

        protected abstract void Evaluate(float position);

        /// <summary>DOTween's default ease.</summary>
        internal static float OutQuad(float t) => -t * (t - 2f);
    }

    public abstract class Tweener : Tween
    {
        protected Tweener(object target, float duration) : base(target, duration) { }
    }
}
