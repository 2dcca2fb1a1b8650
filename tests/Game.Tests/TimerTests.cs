/*
 * Drives MCTimer and PeriodTimer by advancing frames of a fixed length and sampling them after
 * each frame. The checks cover completion, elapsed fractions, remaining time, restart, and real
 * time versus scaled game time.
 */
using UnityEngine;
using Xunit;

public class TimerTests : Scene
{
    [Fact]
    public void OneShotTimerCountsGameTimeDownToZeroAndStaysThere()
    {
        var timer = new MCTimer(1f);
        bool[] runs = new bool[5];
        float[] intervals = new float[5], inOut = new float[5];
        for (int i = 0; i < 5; i++)
        {
            // Quarter-second frames: a 1 s timer completes on the fourth sample and then stays
            // complete.
            Frames(1, 0.25f);
            runs[i] = timer.Run();
            intervals[i] = timer.timeAsInterval;
            inOut[i] = timer.timeAsInOutInterval;
        }

        Assert.Equal(new[] { false, false, false, true, true }, runs);
        Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1f, 1f }, intervals);
        // The in-out value stays 0 through the first half and then rises to 1, e.g. 0.75 elapsed
        // gives 0.5.
        Assert.Equal(new[] { 0f, 0f, 0.5f, 1f, 1f }, inOut);
        Assert.Equal(0f, timer.time);
        Assert.True(timer.isComplete);
        timer.Restart();
        // Right after Restart no time has passed, so a scaled run is not complete.
        Assert.False(timer.Run(false));
    }

    [Fact]
    public void RealTimeTimerRunsWhileGameTimeIsPaused()
    {
        // Game time is frozen; only the timer run with true keeps counting.
        Time.timeScale = 0f;
        var real = new MCTimer(1f);
        var game = new MCTimer(1f);

        Frames(2, 0.25f);
        Assert.False(real.Run(true));
        Assert.False(game.Run(false));
        // After 0.5 s of frames, the real-time timer has 0.5 left while the scaled one still has
        // its full second.
        Assert.Equal(0.5f, real.time, 5);
        Assert.Equal(1f, game.time, 5);

        Frames(2, 0.25f);
        Assert.True(real.Run(true));
        Assert.True(real.isComplete);
        Assert.False(game.Run(false));
    }

    [Fact]
    public void PeriodTimerFiresOncePerPeriodDroppingTheOvershoot()
    {
        var timer = new PeriodTimer(0.5f);
        var firedAt = new System.Collections.Generic.List<int>();
        for (int frame = 1; frame <= 8; frame++)
        {
            // At 0.3 s per frame, the counter reaches 0.6 on every second frame, fires, and drops
            // the 0.1 over.
            Frames(1, 0.3f);
            if (timer.Run()) firedAt.Add(frame);
        }
        // Each firing restarts the full period, so 0.3 s frames fire every second frame (every 0.6 s).
        Assert.Equal(new[] { 2, 4, 6, 8 }, firedAt);
    }
}
