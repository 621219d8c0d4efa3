// Stand-in for Unity's coroutines and yield instructions, AsyncOperation and WWW (headless, for this project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly List<IEnumerator> m_stack = new List<IEnumerator>();
        internal bool m_done;
        object m_wait;
        int m_waitFrame;
        double m_waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Add(routine);
        }

        internal void Stop()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
        }

        // Runs the innermost enumerator until it yields something to wait for.
        internal void Step()
        {
            while (!m_done)
            {
                if (m_stack.Count == 0)
                {
                    // Finished: a coroutine waiting on this one goes on at once, as in the engine.
                    Stop();
                    foreach (Coroutine c in Engine.s_coroutines.ToArray())
                        if (c.m_wait == this && !c.m_done && Engine.FrameCount > c.m_waitFrame) c.Step();
                    return;
                }
                IEnumerator l_top = m_stack[m_stack.Count - 1];
                bool l_moved;
                try { l_moved = l_top.MoveNext(); }
                catch (Exception e) { Engine.ReportException(e); Stop(); return; }
                if (m_done) return;
                if (!l_moved) { m_stack.RemoveAt(m_stack.Count - 1); continue; }
                object l_yield = l_top.Current;
                if (l_yield is IEnumerator nested) { m_stack.Add(nested); continue; }
                m_wait = l_yield;
                m_waitFrame = Engine.FrameCount;
                if (l_yield is WaitForSeconds w) m_waitUntil = Time.s_time + w.m_seconds;
                if (l_yield is WaitForEndOfFrame) Engine.s_endOfFrame.Add(this);
                return;
            }
        }

        internal void Resume(bool endOfFrame)
        {
            if (m_done) return;
            if (m_owner.m_destroyed || !m_owner.gameObject.isLive) { Stop(); return; }
            if (m_wait is WaitForEndOfFrame != endOfFrame) return;
            if (!endOfFrame)
            {
                if (Engine.FrameCount <= m_waitFrame) return;
                if (m_wait is WaitForSeconds && Time.s_time < m_waitUntil - 1e-5) return;
                if (m_wait is Coroutine c && !c.m_done) return;
                if (m_wait is AsyncOperation op && !op.isDone) return;
            }
            Step();
        }
    }

    /// <summary>Reads file:// (or plain path) URLs synchronously; done at once, with text or error.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string text { get; private set; }
        public string error { get; private set; }

        public WWW(string url)
        {
            // Any URL, http ones included, is read as a local file path. Unity's WWW fetches
            // network URLs asynchronously.
            string l_path = url.StartsWith("file://") ? url.Substring(7) : url;
            try { text = File.ReadAllText(l_path); }
            catch (Exception e)
            {
                error = e.Message;
                text = "";
            }
        }

        public override bool keepWaiting { get { return false; } }

        /// <summary>Releases the text read, as the engine frees the request's buffers.</summary>
        public void Dispose() { text = error = null; }
    }
}
