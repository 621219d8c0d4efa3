// Stand-in for DOTween's shortcut extensions (headless, for this project): only the ones the game calls.
// Each moves its target's value from the value at the tween's start to the end value.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener to(object p_target, float p_duration, Func<float> p_get, Action<float> p_set, float p_end)
        {
            float l_from = 0;
            return new Tweener(p_target, p_duration, () => l_from = p_get(), t => p_set(t == 1 ? p_end : l_from + (p_end - l_from) * t));
        }

        static Tweener to(object p_target, float p_duration, Func<Vector3> p_get, Action<Vector3> p_set, Vector3 p_end)
        {
            Vector3 l_from = Vector3.zero;
            return new Tweener(p_target, p_duration, () => l_from = p_get(), t => p_set(t == 1 ? p_end : l_from + (p_end - l_from) * t));
        }

        static Color alpha(Color p_color, float p_alpha) { p_color.a = p_alpha; return p_color; }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return to(target, duration, () => target.color.a, a => target.color = alpha(target.color, a), endValue);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return to(target, duration, () => target.color.a, a => target.color = alpha(target.color, a), endValue);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return to(target, duration, () => target.alpha, a => target.alpha = a, endValue);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return to(target, duration, () => target.volume, v => target.volume = v, endValue);
        }

        public static Tweener DOColor(this Camera target, Color endValue, float duration)
        {
            Color l_from = endValue;
            return new Tweener(target, duration, () => l_from = target.backgroundColor, t => target.backgroundColor = new Color(
                l_from.r + (endValue.r - l_from.r) * t, l_from.g + (endValue.g - l_from.g) * t,
                l_from.b + (endValue.b - l_from.b) * t, l_from.a + (endValue.a - l_from.a) * t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return to(target, duration, () => target.localScale, s => target.localScale = s, Vector3.one * endValue);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return to(target, duration, () => target.position, p => target.position = p, endValue);
        }

        /// <summary>Shakes the local position along the punch, dying out and ending where it started.</summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 l_from = Vector3.zero;
            // elasticity is ignored in this stub, whereas DOTween uses it to set how far the shake
            // swings back past the starting position.
            return new Tweener(target, duration, () => l_from = target.localPosition,
                t => target.localPosition = l_from + punch * ((float)Math.Sin(t * Math.PI * vibrato) * (1 - t)));
        }

        /// <summary>Moves in a straight line to the end value, with numJumps arcs of jumpPower height on top.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 l_from = Vector3.zero;
            return DOTween.Sequence().Append(new Tweener(target, duration, () => l_from = target.position,
                t => target.position = t == 1 ? endValue : l_from + (endValue - l_from) * t + Vector3.up * (jumpPower * Math.Abs((float)Math.Sin(t * Math.PI * numJumps)))));
        }
    }
}
