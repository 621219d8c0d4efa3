// Stand-in for DOTween (DG.Tweening) tweens (headless, for this project): tweens run over game time,
// driven by the stand-in engine's per-frame tick.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InBack, OutBack, Flash }

    public abstract class Tween
    {
        internal float m_duration, m_delay, m_elapsed;
        internal int m_loops = 1, m_loopsDone;
        internal bool m_started, m_active = true;
        /// <summary>
        /// Tweens start Linear in this stub, whereas DOTween's default ease is OutQuad.
        /// </summary>
        internal Ease m_ease = Ease.Linear;
        internal TweenCallback m_onComplete;

        internal Tween(float p_duration) { m_duration = p_duration; DOTween.add(this); }

        internal abstract bool targetGone { get; }
        internal abstract void begin();
        internal abstract void apply(float p_ratio);

        internal float ease(float t)
        {
            const float s = 1.70158f;
            if (m_ease == Ease.InBack) return t * t * ((s + 1) * t - s);
            if (m_ease == Ease.OutBack) { t -= 1; return t * t * ((s + 1) * t + s) + 1; }
            // Flash, like any ease not handled above, runs linear here, whereas DOTween gives
            // Flash its own flashing curve.
            return t;
        }

        internal void update(float dt)
        {
            if (targetGone) { m_active = false; return; }
            if (!m_started)
            {
                m_delay -= dt;
                if (m_delay > 0) return;
                dt = -m_delay;
                m_started = true;
                begin();
            }
            m_elapsed += dt;
            while (m_elapsed >= m_duration)
            {
                if ((m_loops >= 0 && m_loopsDone + 1 >= m_loops) || m_duration <= 0) { finish(); return; }
                apply(1);
                m_loopsDone++;
                m_elapsed -= m_duration;
            }
            apply(ease(m_elapsed / m_duration));
        }

        void finish()
        {
            if (!m_started) { m_started = true; begin(); }
            apply(1);
            m_active = false;
            m_onComplete?.Invoke();
        }

        public bool IsActive() { return m_active; }

        public void Complete(bool withCallbacks = false) { if (m_active) finish(); }

        public void Kill(bool complete = false)
        {
            if (complete) Complete(true);
            m_active = false;
        }
    }

    public class Tweener : Tween
    {
        readonly object m_target;
        readonly Action m_begin;
        readonly Action<float> m_apply;

        internal Tweener(object p_target, float p_duration, Action p_begin, Action<float> p_apply) : base(p_duration)
        {
            m_target = p_target;
            m_begin = p_begin;
            m_apply = p_apply;
        }

        internal override bool targetGone { get { return m_target is UnityEngine.Object o && o == null; } }
        internal override void begin() { m_begin?.Invoke(); }
        internal override void apply(float p_ratio) { m_apply?.Invoke(p_ratio); }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> m_children = new List<Tween>();
        readonly List<float> m_starts = new List<float>();

        internal Sequence() : base(0) { }

        public Sequence Append(Tween t)
        {
            DOTween.remove(t);
            m_starts.Add(m_duration + t.m_delay);
            m_children.Add(t);
            m_duration += t.m_delay + t.m_duration;
            return this;
        }

        internal override bool targetGone { get { return m_children.Exists(c => c.targetGone); } }
        internal override void begin() { }

        internal override void apply(float p_ratio)
        {
            float l_time = p_ratio * m_duration;
            for (int i = 0; i < m_children.Count && l_time >= m_starts[i]; i++)
            {
                Tween c = m_children[i];
                if (!c.m_started) { c.m_started = true; c.begin(); }
                // A child's own OnComplete and loops never run in this stub, whereas DOTween fires
                // a nested tween's callbacks as the sequence passes it.
                c.apply(c.m_duration > 0 ? c.ease(Math.Min(1f, (l_time - m_starts[i]) / c.m_duration)) : 1f);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_tweens = new List<Tween>();

        static DOTween() { UnityEngine.Engine.Resetting += () => s_tweens.Clear(); }

        public static Sequence Sequence() { return new Sequence(); }

        internal static void add(Tween t)
        {
            s_tweens.Add(t);
            UnityEngine.Engine.Ticked -= tick;
            UnityEngine.Engine.Ticked += tick;
        }

        internal static void remove(Tween t) { s_tweens.Remove(t); }

        static void tick(float dt)
        {
            foreach (Tween t in s_tweens.ToArray())
                if (t.m_active) t.update(dt);
            s_tweens.RemoveAll(t => !t.m_active);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            // ignoreTimeScale is ignored here and the call counts the same ticks as every tween,
            // whereas DOTween waits in unscaled time when it is true.
            return new Tweener(null, delay, null, null).OnComplete(callback);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_loops = loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_onComplete = action; return t; }
    }
}
