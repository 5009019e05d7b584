// Stand-in for the Unity engine: coroutines and yield instructions (null, WaitForSeconds, WaitForEndOfFrame, nested IEnumerator, Coroutine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine }
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Wait m_Wait;
        internal double m_ResumeTime;
        internal Coroutine m_WaitFor;
        internal int m_WaitFrame;
        internal bool m_Done;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static bool CanStart(MonoBehaviour mb)
        {
            if (!mb.m_IsDestroyed && mb.gameObject.activeInHierarchy) return true;
            Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
            return false;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (methodName == null && !CanStart(owner)) return null;
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            owner.m_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Runs the coroutine until its next yield (or its end).</summary>
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                co.m_WaitFrame = Engine.Frame;
                switch (y)
                {
                    case WaitForSeconds w: co.m_Wait = Coroutine.Wait.Seconds; co.m_ResumeTime = Time.m_Time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: co.m_Wait = Coroutine.Wait.EndOfFrame; return;
                    case Coroutine c:
                        if (c.m_Done) continue;
                        co.m_Wait = Coroutine.Wait.Routine; co.m_WaitFor = c; return;
                    case IEnumerator nested: co.m_Stack.Push(nested); continue;
                    // Any other yielded value resumes on the next frame. Unity instead waits on
                    // its own yield types, such as WaitForFixedUpdate or an AsyncOperation, until
                    // they complete.
                    default: co.m_Wait = Coroutine.Wait.NextFrame; return;
                }
            }
        }

        internal static void Finish(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            if (mb.m_Coroutines.Count == 0) return;
            foreach (Coroutine co in mb.m_Coroutines.ToArray()) Finish(co);
        }

        internal static void RunFrame()
        {
            foreach (Coroutine co in s_All.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_IsDestroyed || !co.m_Owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                bool ready;
                switch (co.m_Wait)
                {
                    case Coroutine.Wait.NextFrame: ready = Engine.Frame > co.m_WaitFrame; break;
                    case Coroutine.Wait.Seconds: ready = Engine.Frame > co.m_WaitFrame && Time.m_Time + 1e-6 >= co.m_ResumeTime; break;
                    case Coroutine.Wait.Routine: ready = co.m_WaitFor.m_Done; break;
                    default: ready = false; break;
                }
                if (ready) Advance(co);
            }
        }

        internal static void RunEndOfFrame()
        {
            foreach (Coroutine co in s_All.ToArray())
                if (!co.m_Done && co.m_Wait == Coroutine.Wait.EndOfFrame)
                {
                    if (co.m_Owner.m_IsDestroyed || !co.m_Owner.gameObject.activeInHierarchy) Finish(co);
                    else Advance(co);
                }
        }

        internal static void Compact() { s_All.RemoveAll(c => c.m_Done); }
    }
}
