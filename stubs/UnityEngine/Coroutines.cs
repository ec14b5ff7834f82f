// Stand-in for Unity's coroutines and yield instructions (part of the Unity engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
            // The deadline is fixed when the wait is constructed, so setting waitTime later
            // changes nothing here, unlike Unity, which reads waitTime when the wait is first
            // checked.
            until = Time.realtimeSinceStartup + time;
        }

        public float waitTime { get; set; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> completedHandlers;

        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else completedHandlers += value;
            }
            remove => completedHandlers -= value;
        }

        internal void Complete()
        {
            if (isDone) return;
            progress = 1f;
            isDone = true;
            Action<AsyncOperation> handlers = completedHandlers;
            completedHandlers = null;
            handlers?.Invoke(this);
        }
    }

    /// <summary>Unity's obsolete download class: named by UniRx's list of yield types only.</summary>
    public sealed class WWW : CustomYieldInstruction
    {
        public override bool keepWaiting => false;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new();
        internal object waitingOn;
        internal int yieldFrame;
        internal int yieldPass;
        internal float resumeTime;
        internal bool done;
        internal string invokeName;
    }

    internal enum CoroutinePhase { Update, FixedUpdate, EndOfFrame }

    internal sealed class CoroutineScheduler
    {
        readonly List<Coroutine> running = new();
        int pass;

        internal void Clear() => running.Clear();

        internal Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutine.stack.Push(routine);
            running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && coroutine.owner == owner) Finish(coroutine);
        }

        internal void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in running.Where(c => c.owner == owner && c.routine == routine).ToList()) Finish(c);
        }

        internal void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.Where(c => c.owner == owner).ToList()) Finish(c);
        }

        internal void StopInvokes(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in running.Where(c => c.owner == owner && c.invokeName != null && (name == null || c.invokeName == name)).ToList()) Finish(c);
        }

        internal bool IsInvoking(MonoBehaviour owner, string name) =>
            running.Any(c => c.owner == owner && c.invokeName == name && !c.done);

        void Finish(Coroutine coroutine)
        {
            coroutine.done = true;
            running.Remove(coroutine);
        }

        internal void Tick(CoroutinePhase phase)
        {
            pass++;
            foreach (Coroutine coroutine in running.ToList())
            {
                if (!coroutine.done && IsReady(coroutine, phase)) Step(coroutine);
            }
        }

        bool IsReady(Coroutine c, CoroutinePhase phase)
        {
            if (c.yieldPass == pass) return false;
            switch (c.waitingOn)
            {
                case WaitForEndOfFrame _:
                    return phase == CoroutinePhase.EndOfFrame;
                case WaitForFixedUpdate _:
                    return phase == CoroutinePhase.FixedUpdate;
                case WaitForSeconds _:
                    return phase == CoroutinePhase.Update && Time.time >= c.resumeTime;
                case Coroutine other:
                    return other.done;
                case AsyncOperation operation:
                    return phase == CoroutinePhase.Update && operation.isDone;
                default:
                    return phase == CoroutinePhase.Update && Time.frameCount > c.yieldFrame;
            }
        }

        void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingOn = current;
                c.yieldFrame = Time.frameCount;
                c.yieldPass = pass;
                if (current is WaitForSeconds wait) c.resumeTime = Time.time + wait.m_Seconds;
                return;
            }
        }
    }
}
