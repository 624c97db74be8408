// Stand-in for Android.OS (Mono.Android): bundles, build version, StrictMode, the data directory,
// and the main looper: the one queue of work the main (UI) thread runs.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        R = 30
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public sealed class StrictMode
    {
        public static void SetVmPolicy(VmPolicy policy)
        {
        }

        public sealed class VmPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                readonly VmPolicy policy = new VmPolicy();

                public Builder PenaltyDeathOnFileUriExposure()
                {
                    return this;
                }

                public VmPolicy Build()
                {
                    return policy;
                }
            }
        }
    }

    // The main thread's queue. The thread that pumps it (Loop or RunUntilIdle) is the main
    // thread; while it pumps, awaits on it continue through the queue as on Android.
    public sealed class Looper
    {
        readonly Queue<Action> queue = new Queue<Action>();
        readonly HashSet<Timer> timers = new HashSet<Timer>();

        Looper()
        {
        }

        public static Looper MainLooper { get; } = new Looper();

        public Thread Thread { get; private set; }

        public bool IsCurrentThread => Thread == null || Thread == Thread.CurrentThread;

        // Makes the calling thread the main thread, as Android does before the app starts: work
        // it awaits continues through the queue.
        public static void PrepareMainLooper()
        {
            MainLooper.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(MainLooper));
        }

        // Raised on the main thread each time the queue runs dry.
        public event Action Idle;

        public void Post(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(queue);
            }
        }

        public void PostDelayed(Action action, TimeSpan delay)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (timers)
                {
                    timers.Remove(timer);
                }
                timer.Dispose();
                Post(action);
            });
            lock (timers)
            {
                timers.Add(timer);
            }
            timer.Change(delay < TimeSpan.Zero ? TimeSpan.Zero : delay, Timeout.InfiniteTimeSpan);
        }

        // Runs queued work, and work it queues, until none is left; returns how many ran.
        public int RunUntilIdle()
        {
            return Pump(() => false, TimeSpan.Zero);
        }

        // Runs the queue until stop returns true, waiting for work when idle.
        public void Loop(Func<bool> stop)
        {
            Pump(stop, TimeSpan.FromMilliseconds(50));
        }

        int Pump(Func<bool> stop, TimeSpan wait)
        {
            var previous = SynchronizationContext.Current;
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            var count = 0;
            try
            {
                while (true)
                {
                    Action next = null;
                    lock (queue)
                    {
                        if (queue.Count > 0)
                        {
                            next = queue.Dequeue();
                        }
                    }
                    if (next != null)
                    {
                        count++;
                        Run(next);
                        continue;
                    }
                    Idle?.Invoke();
                    if (stop())
                    {
                        return count;
                    }
                    lock (queue)
                    {
                        if (queue.Count == 0)
                        {
                            if (wait == TimeSpan.Zero)
                            {
                                return count;
                            }
                            Monitor.Wait(queue, wait);
                        }
                    }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        // An exception nobody handles ends the pump, as it would end the app.
        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (Android.Runtime.AndroidEnvironment.RaiseThrowable(e))
            {
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (looper.IsCurrentThread)
                {
                    d(state);
                }
                else
                {
                    using (var done = new ManualResetEventSlim())
                    {
                        looper.Post(() =>
                        {
                            try
                            {
                                d(state);
                            }
                            finally
                            {
                                done.Set();
                            }
                        });
                        done.Wait();
                    }
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
