// Stand-in for the Unity engine (part 1, core): coroutines, yield instructions and Invoke.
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
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Wait wait;
        internal double until;
        internal int mark;
        internal object target;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine()
        {
        }
    }

    internal enum Wait
    {
        Frame,
        Seconds,
        Realtime,
        Fixed,
        EndOfFrame,
        Child,
        Custom,
        Async
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
            // The end time is fixed here at construction, and waitTime is not read again, so
            // setting waitTime later has no effect. Unity instead starts the timer from waitTime
            // at the first keepWaiting check.
            until = Time.unscaledTimeD + time;
        }

        public float waitTime { get; set; }
        public override bool keepWaiting => Time.unscaledTimeD < until - 1e-5;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static int fixedCount;
        static int endCount;

        sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double time;
        }

        static readonly List<Invocation> invokes = new List<Invocation>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.owner == (object)owner && !c.done && match(c))
                {
                    c.done = true;
                    running.Remove(c);
                }
            }
        }

        // Runs the routine to its next yield and records what it waits for.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    c.done = true;
                    running.Remove(c);
                    // A throwing routine is ended for good before Host.Fail runs. With
                    // CatchExceptions off, the exception is rethrown out of Advance to whatever
                    // started or resumed the routine. Unity only logs it and goes on with the
                    // frame.
                    Host.Fail(e);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object y = c.routine.Current;
                c.target = y;
                switch (y)
                {
                    case WaitForSeconds w:
                        c.wait = Wait.Seconds;
                        c.until = Time.timeD + w.seconds;
                        c.mark = Time.frameCount;
                        return;
                    case WaitForFixedUpdate _:
                        c.wait = Wait.Fixed;
                        c.mark = fixedCount;
                        return;
                    case WaitForEndOfFrame _:
                        c.wait = Wait.EndOfFrame;
                        c.mark = endCount;
                        return;
                    case Coroutine child:
                        if (child.done)
                        {
                            continue;
                        }
                        c.wait = Wait.Child;
                        child.waiters.Add(c);
                        return;
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting)
                        {
                            continue;
                        }
                        c.wait = Wait.Custom;
                        return;
                    case IEnumerator nested:
                        Coroutine sub = Start(c.owner, nested);
                        if (sub.done)
                        {
                            continue;
                        }
                        c.wait = Wait.Child;
                        c.target = sub;
                        sub.waiters.Add(c);
                        return;
                    case AsyncOperation op:
                        if (op.isDone)
                        {
                            continue;
                        }
                        c.wait = Wait.Async;
                        return;
                    default:
                        c.wait = Wait.Frame;
                        c.mark = Time.frameCount;
                        return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
            foreach (Coroutine w in c.waiters.ToArray())
            {
                if (!w.done && w.wait == Wait.Child && w.target == c)
                {
                    Advance(w);
                }
            }
            c.waiters.Clear();
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (!c.done && ready(c))
                {
                    Advance(c);
                }
            }
        }

        internal static void ResumeFixed()
        {
            fixedCount++;
            Resume(c => c.wait == Wait.Fixed && fixedCount > c.mark);
        }

        // After Update: yield null, WaitForSeconds (scaled time), custom instructions and async operations.
        internal static void ResumeUpdate()
        {
            int frame = Time.frameCount;
            Resume(c => c.wait switch
            {
                Wait.Frame => frame > c.mark,
                Wait.Seconds => frame > c.mark && Time.timeD >= c.until - 1e-5,
                Wait.Custom => !((CustomYieldInstruction)c.target).keepWaiting,
                Wait.Async => ((AsyncOperation)c.target).isDone,
                _ => false
            });
            RunInvokes();
        }

        internal static void ResumeEndOfFrame()
        {
            endCount++;
            Resume(c => c.wait == Wait.EndOfFrame && endCount > c.mark);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.timeD + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (Time.timeD < i.time - 1e-5 || !invokes.Contains(i))
                {
                    continue;
                }
                invokes.Remove(i);
                if (!i.owner.destroyed && World.IsLive(i.owner.go))
                {
                    Messages.Call(i.owner, i.method);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in running)
            {
                c.done = true;
            }
            running.Clear();
            invokes.Clear();
            fixedCount = 0;
            endCount = 0;
        }
    }
}
