// Stand-in for the Android platform: the one main (UI) thread of the stand-in device, with a virtual clock.
// Everything Android posts to the main thread (Handler, RunOnUiThread, View.Post, awaits resumed by the
// SynchronizationContext, timers) is queued here and run by the device's thread in time order.
using System;
using System.Collections.Generic;
using System.Threading;

namespace StandIn
{
    public static class MainLoop
    {
        private sealed class Item
        {
            public long Due;
            public long Seq;
            public Action Action;
            public object Token;
        }

        private static readonly object Gate = new();
        private static readonly List<Item> Queue = new();
        private static long seq;
        private static int pendingExternal;

        /// <summary>The device's virtual time in milliseconds since start; it moves on with <see cref="Wait"/>.</summary>
        public static long Now { get; private set; }

        /// <summary>How long (real time) nothing must arrive before the loop counts as idle.</summary>
        public static int QuietMillis { get; set; } = 40;

        /// <summary>The device's thread, which runs the queue.</summary>
        public static Thread Thread { get; private set; }

        public static SynchronizationContext Context { get; } = new MainLoopSynchronizationContext();

        public static bool IsMainThread => Thread.CurrentThread == Thread;

        /// <summary>Makes the calling thread the main thread and clears the queue and the clock.</summary>
        public static void Attach()
        {
            lock (Gate)
            {
                Queue.Clear();
                Now = 0;
                pendingExternal = 0;
            }
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        public static void Post(Action action, long delayMillis = 0, object token = null)
        {
            lock (Gate)
            {
                Queue.Add(new Item { Due = Now + Math.Max(0, delayMillis), Seq = seq++, Action = action, Token = token });
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>Removes the queued actions posted with this token (or this action when token is null).</summary>
        public static void Remove(object token, Action action = null)
        {
            lock (Gate)
            {
                Queue.RemoveAll(i => (token != null && Equals(i.Token, token)) || (action != null && i.Action == action));
            }
        }

        /// <summary>Removes the queued actions for which match(token, action) holds.</summary>
        public static void RemoveWhere(Func<object, Action, bool> match)
        {
            lock (Gate)
            {
                Queue.RemoveAll(i => match(i.Token, i.Action));
            }
        }

        /// <summary>Work started off the main thread (a request, a timer) that will post back: the loop waits for it.</summary>
        public static void BeginExternal()
        {
            lock (Gate) { pendingExternal++; }
        }

        public static void EndExternal()
        {
            lock (Gate)
            {
                pendingExternal--;
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>Runs everything that is due now, waiting for outstanding external work, until nothing is due.</summary>
        public static void RunUntilIdle(int realTimeoutMillis = 30000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(realTimeoutMillis);
            bool quiet = false;
            while (true)
            {
                Item next = null;
                lock (Gate)
                {
                    foreach (var i in Queue)
                    {
                        if (i.Due <= Now && (next == null || i.Due < next.Due || (i.Due == next.Due && i.Seq < next.Seq)))
                        {
                            next = i;
                        }
                    }
                    if (next != null)
                    {
                        Queue.Remove(next);
                    }
                    else if (pendingExternal > 0 && DateTime.UtcNow < deadline)
                    {
                        Monitor.Wait(Gate, 50);
                        continue;
                    }
                    else if (!quiet && DateTime.UtcNow < deadline)
                    {
                        // Work the app started on other threads (Task.Run, a task's continuation) posts back a
                        // moment later: the loop is idle only once nothing arrives for a short while.
                        quiet = true;
                        Monitor.Wait(Gate, QuietMillis);
                        continue;
                    }
                    else
                    {
                        return;
                    }
                }
                quiet = false;
                next.Action();
            }
        }

        /// <summary>Lets virtual time pass, running each queued action when its time comes.</summary>
        public static void Wait(long millis)
        {
            long end = Now + millis;
            RunUntilIdle();
            while (true)
            {
                long nextDue;
                lock (Gate)
                {
                    nextDue = long.MaxValue;
                    foreach (var i in Queue)
                    {
                        nextDue = Math.Min(nextDue, i.Due);
                    }
                    if (nextDue > end)
                    {
                        Now = end;
                        return;
                    }
                    Now = Math.Max(Now, nextDue);
                }
                RunUntilIdle();
            }
        }

        private sealed class MainLoopSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                }
                else
                {
                    using var done = new ManualResetEventSlim();
                    MainLoop.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
