// UniRx's main-thread scheduler on the engine's clock. In a player the wall clock (UniRx's Now) and the frames' time go
// together; here the frames run faster than the wall clock, so Now follows the frames' time, as in a player.
using System;
using UniRx;
using UnityEngine;

namespace Start
{
    public sealed class FrameClockScheduler : IScheduler, ISchedulerPeriodic, ISchedulerQueueing
    {
        readonly IScheduler mainThread = Scheduler.MainThread;
        readonly DateTimeOffset boot = DateTimeOffset.UtcNow;

        /// <summary>Makes it the scheduler of UniRx's time-based operators (Delay, Throttle, Timer, ...). A boot is a new
        /// launch for UniRx too: its dispatcher, which the last quit stopped for good, may start again.</summary>
        public static void Install()
        {
            Scheduler.DefaultSchedulers.TimeBasedOperations = new FrameClockScheduler();
            typeof(MainThreadDispatcher).GetField("isQuitting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        }

        public DateTimeOffset Now => boot + TimeSpan.FromSeconds(Time.time);

        public IDisposable Schedule(Action action) => mainThread.Schedule(action);

        public IDisposable Schedule(TimeSpan dueTime, Action action) => mainThread.Schedule(dueTime, action);

        public IDisposable SchedulePeriodic(TimeSpan period, Action action) => ((ISchedulerPeriodic)mainThread).SchedulePeriodic(period, action);

        public void ScheduleQueueing<T>(ICancelable cancel, T state, Action<T> action) => ((ISchedulerQueueing)mainThread).ScheduleQueueing(cancel, state, action);
    }
}
