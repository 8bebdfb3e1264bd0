// Stand-in for Unity's coroutine scheduler, yield instructions and MonoBehaviour.Invoke, on game time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_WaitUntil;
        internal int m_SteppedFrame;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSecondsRealtime(float time)
        {
            m_Seconds = time;
        }
    }

    // Waits while keepWaiting is true; Unity runs it as a nested enumerator, and so does the scheduler here.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            isDone = true;
            progress = 1f;
            completed?.Invoke(this);
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, double time)> s_Invokes = new List<(MonoBehaviour, string, double)>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner || owner.m_GameObject == null || owner.m_GameObject.m_IsAsset || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && c.m_Owner == owner)
            {
                c.m_Done = true;
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Running)
            {
                if (c.m_Owner == owner && c.m_Routine == routine)
                {
                    c.m_Done = true;
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running)
            {
                if (c.m_Owner == owner)
                {
                    c.m_Done = true;
                }
            }
        }

        // Runs the coroutine until its next yield (nested enumerators run inside it) and records what it waits for.
        static void Advance(Coroutine c)
        {
            c.m_SteppedFrame = Time.frameCount;
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0)
                {
                    c.m_Done = true;
                    return;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    return;
                }
                if (c.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Wait = y;
                if (y is WaitForSeconds w)
                {
                    c.m_WaitUntil = Time.s_Time + w.m_Seconds;
                }
                else if (y is WaitForSecondsRealtime r)
                {
                    c.m_WaitUntil = Time.s_Unscaled + r.m_Seconds;
                }
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.m_Wait)
            {
                case WaitForSeconds _:
                    // The 1e-6 margin, which Unity lacks, lets a wait that ends on this frame's
                    // time resume despite rounding.
                    return Time.s_Time + 1e-6 >= c.m_WaitUntil;
                case WaitForSecondsRealtime _:
                    return Time.s_Unscaled + 1e-6 >= c.m_WaitUntil;
                case Coroutine other:
                    return other.m_Done;
                case AsyncOperation op:
                    return op.isDone;
                // Any other yielded value, null included, resumes at the next Step; unlike Unity,
                // there is no separate end-of-frame or fixed-update timing.
                default:
                    return true;
            }
        }

        // Resumes the coroutines whose wait is over (each at most once a frame), then drops the finished ones.
        internal static void Step()
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done || c.m_SteppedFrame == Time.frameCount)
                {
                    continue;
                }
                if (!c.m_Owner || !c.m_Owner.m_GameObject.activeInHierarchy)
                {
                    c.m_Done = true;
                    continue;
                }
                if (Ready(c))
                {
                    Advance(c);
                    ResumeWaiters(c);
                }
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        // A coroutine that waited on one that just ended goes on in the same frame, as in Unity.
        static void ResumeWaiters(Coroutine done)
        {
            if (!done.m_Done)
            {
                return;
            }
            foreach (Coroutine w in s_Running.ToArray())
            {
                if (!w.m_Done && w.m_Wait == done && w.m_Owner && w.m_Owner.m_GameObject.activeInHierarchy)
                {
                    Advance(w);
                    ResumeWaiters(w);
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            if (!Lifecycle.HasMethod(owner, method))
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_Invokes.Add((owner, method, Time.s_Time + Math.Max(0f, time)));
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        internal static void RunInvokes()
        {
            List<(MonoBehaviour owner, string method, double time)> due = s_Invokes.FindAll(x => Time.s_Time + 1e-6 >= x.time);
            s_Invokes.RemoveAll(x => Time.s_Time + 1e-6 >= x.time);
            foreach ((MonoBehaviour owner, string method, double _) in due)
            {
                if (owner)
                {
                    Lifecycle.Send(owner, method);
                }
            }
        }

        internal static void Reset()
        {
            s_Running.Clear();
            s_Invokes.Clear();
        }
    }
}
