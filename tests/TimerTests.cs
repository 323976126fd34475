/*
 * Tests timers and the trusted clock. The first two tests take a TimingManager from World.Manager,
 * which makes a fresh world with an initialiser that acquires it. They mix frames with real
 * waiting, because the timers go by wall-clock durations. The pause test makes a fresh world
 * without a manager and runs on frame time only: 60 frames of 1/60 s count as one second. The last
 * test uses TrustedTime alone, with acquisitions completed by hand.
 */
using System;
using System.Diagnostics;
using System.Threading;
using DallaVo.Timing;
using DallaVo.Timing.Timer;
using Xunit;

namespace Tests
{
    /// <summary>Timers through the TimingManager (fire, repeat, cancel, pause) and the trusted clock.</summary>
    public class TimerTests
    {
        [Fact]
        public void OneShotFiresOnceAfterItsDurationAndACancelledOneNever()
        {
            var timing = World.Manager<TimingManager>();
            int fired = 0, cancelledFired = 0;
            // The stopwatch starts right after this timer is made, so the elapsed check shows it
            // did not fire before its 80 ms.
            var timer = new OneShotTimer(TimeSpan.FromMilliseconds(80), new OneShotTimer.Callbacks(t => fired++));
            var cancelled = new OneShotTimer(TimeSpan.FromMilliseconds(40), new OneShotTimer.Callbacks(t => cancelledFired++));
            var clock = Stopwatch.StartNew();
            timing.StartTimer(timer);
            timing.StartTimer(cancelled);
            // Cancel returns true for a timer that was started and has not fired yet.
            Assert.True(cancelled.Cancel());

            Assert.True(World.FramesUntil(() => fired > 0));
            Assert.True(clock.ElapsedMilliseconds >= 80);
            // A few more frames show that the one-shot does not fire a second time.
            World.Frames(3);

            Assert.Equal(1, fired);
            Assert.Equal(0, cancelledFired);
        }

        [Fact]
        public void FiniteRepeatFiresEachRepeatThenCompletes()
        {
            var timing = World.Manager<TimingManager>();
            int fired = 0, completed = 0;
            var timer = new FiniteRepeatTimer(TimeSpan.FromMilliseconds(20), 2,
                new FiniteRepeatTimer.Callbacks(t => fired++, t => completed++));
            timing.StartTimer(timer);

            // 100 ms covers the 20 ms interval several times over, and the two frames let the
            // manager handle what is due. A repeat count of 2 gives three fires, the first one
            // plus two repeats, and then one completion.
            Thread.Sleep(100);
            World.Frames(2);

            Assert.Equal(3, fired);
            Assert.Equal(1, completed);
            Assert.Equal(0, timer.repeatsRemaining);
        }

        [Fact]
        public void PausedUpdateDependentTimerKeepsItsRemainingTime()
        {
            World.Fresh();
            var timer = new UpdateDependentTimer(TimeSpan.FromSeconds(10), new UpdateDependentTimer.Callbacks(t => { }));
            // 60 frames of 1/60 s are one second, so 10 s drops to about 9. The range allows for
            // float rounding.
            World.Frames(60);
            Assert.InRange(timer.timeRemaining.TotalSeconds, 8.9, 9.1);

            timer.PauseTimer(true);
            // Two seconds of frames while paused leave the remaining time where it was.
            World.Frames(120);
            Assert.InRange(timer.timeRemaining.TotalSeconds, 8.9, 9.1);

            timer.PauseTimer(false);
            World.Frames(60);
            // Once unpaused, one more second of frames brings it to about 8.
            Assert.InRange(timer.timeRemaining.TotalSeconds, 7.9, 8.1);
        }

        [Fact]
        public void TrustedTimeFollowsTheFastestAcquisition()
        {
            var trusted = new TrustedTime();
            // Until an acquisition completes, no real time is known.
            Assert.False(trusted.TryGetRealTime(out _));

            var quick = trusted.StartAcquisition();
            // The completed answer becomes the real time, and it advances from there. The upper
            // bound allows for the time since then plus 0.01 s.
            quick.Complete(1000000.0);
            var sinceQuick = Stopwatch.StartNew();
            Assert.True(trusted.TryGetRealTime(out double real));
            Assert.InRange(real, 1000000.0, 1000000.01 + sinceQuick.Elapsed.TotalSeconds);

            // A slower round trip is less precise: its answer is not taken.
            var slow = trusted.StartAcquisition();
            // The 300 ms wait makes this round trip slower than the quick one.
            Thread.Sleep(300);
            slow.Complete(5000000.0);
            Assert.True(trusted.TryGetRealTime(out real));
            Assert.InRange(real, 1000000.0, 1000000.01 + sinceQuick.Elapsed.TotalSeconds);

            // synchronisedMonotonicNow, read as Unix seconds, follows the same adopted time.
            Assert.InRange(trusted.synchronisedMonotonicNow.ToUnix().TotalSeconds, 1000000.0, 1000000.01 + sinceQuick.Elapsed.TotalSeconds);
        }
    }
}
