// Stand-in for CocosSharp (scheduler on virtual time, driven by CCGameView.Tick). Host hooks: none here.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public partial class CCNode
    {
        // Number of the current (or last) frame; timers and actions made during a frame start in the next one.
        internal static long CurrentTick;

        List<Timer> timers;

        sealed class Timer
        {
            public Action<float> Selector;
            public float Interval;
            public float Delay;
            public uint Repeat;
            public bool UseDelay;
            public uint Times;
            public float Elapsed;
            public float SinceLast;
            public long Stamp;
            public bool Removed;
        }

        // Every frame.
        public void Schedule(Action<float> selector) => AddTimer(selector, 0, uint.MaxValue, 0, false);

        // Forever; the first call comes after one interval.
        public void Schedule(Action<float> selector, float interval) => AddTimer(selector, interval, uint.MaxValue, 0, false);

        // First call after delay, then every interval: repeat + 1 calls.
        public void Schedule(Action<float> selector, float interval, uint repeat, float delay) => AddTimer(selector, interval, repeat, delay, true);

        // One call after delay (0: next frame).
        public void ScheduleOnce(Action<float> selector, float delay) => AddTimer(selector, 0, 0, delay, true);

        void AddTimer(Action<float> selector, float interval, uint repeat, float delay, bool useDelay)
        {
            if (selector == null)
            {
                return;
            }
            lock (Sync)
            {
                timers ??= new List<Timer>();
                // Keyed by delegate equality (target + method): scheduling again updates the timer, keeping its elapsed time.
                var timer = timers.Find(t => t.Selector.Equals(selector));
                if (timer == null)
                {
                    timer = new Timer { Selector = selector, Stamp = CurrentTick, UseDelay = useDelay };
                    timers.Add(timer);
                }
                timer.Interval = Math.Max(0, interval);
                timer.Repeat = repeat;
                timer.Delay = Math.Max(0, delay);
            }
        }

        public void Unschedule(Action<float> selector)
        {
            if (selector == null)
            {
                return;
            }
            lock (Sync)
            {
                int i = timers == null ? -1 : timers.FindIndex(t => t.Selector.Equals(selector));
                if (i >= 0)
                {
                    timers[i].Removed = true;
                    timers.RemoveAt(i);
                }
            }
        }

        public void UnscheduleAll()
        {
            lock (Sync)
            {
                if (timers == null)
                {
                    return;
                }
                foreach (var timer in timers)
                {
                    timer.Removed = true;
                }
                timers.Clear();
            }
        }

        internal void RunTimers(float dt)
        {
            Timer[] snapshot;
            lock (Sync)
            {
                if (timers == null || timers.Count == 0)
                {
                    return;
                }
                snapshot = timers.ToArray();
            }
            foreach (var timer in snapshot)
            {
                if (!IsRunning)
                {
                    return;
                }
                float arg = 0;
                bool fire = false;
                lock (Sync)
                {
                    if (timer.Removed || timer.Stamp == CurrentTick)
                    {
                        continue;
                    }
                    timer.Elapsed += dt;
                    timer.SinceLast += dt;
                    float target = timer.UseDelay ? timer.Delay : timer.Interval;
                    if (timer.Elapsed + 1e-5f >= target)
                    {
                        fire = true;
                        arg = timer.SinceLast;
                        timer.SinceLast = 0;
                        timer.Elapsed = Math.Max(0, timer.Elapsed - target);
                        if (timer.Elapsed >= timer.Interval)
                        {
                            timer.Elapsed = 0;
                        }
                        timer.UseDelay = false;
                        if (timer.Repeat != uint.MaxValue && ++timer.Times > timer.Repeat)
                        {
                            timer.Removed = true;
                            timers.Remove(timer);
                        }
                    }
                }
                if (fire)
                {
                    timer.Selector(arg);
                }
            }
        }
    }
}
