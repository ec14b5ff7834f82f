using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            DOTween.Play(new PunchTweener(target, () => target.localScale, s => target.localScale = s, punch, duration, vibrato, elasticity));
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Play(new FloatTweener(target, () => target.alpha, a => target.alpha = a, endValue, duration));
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>Kills the tween when the object is destroyed.</summary>
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            t.link = gameObject;
            t.linked = true;
            return t;
        }
    }
}
