/*
 * Runs one recording session of about 5.5 seconds against a sleep process set as the target at 50
 * fps. It then checks the live statistics taken during the session and the summary returned when
 * it ends.
 */
using System.Diagnostics;
using FenvaBex.Helpers;

namespace FenvaBex.Tests;

/// <summary>
/// Runs EtwFpsMonitor on the advapi32 stand-in, which presents frames for the process named by
/// FENVABEX_STUB_FOREGROUND_PID at FENVABEX_STUB_FPS.
/// </summary>
public class EtwFpsMonitorTests
{
    private static Process StartGame(int fps)
    {
        var game = Process.Start("sleep", "60")!;
        // These variables are process-wide, so each call points frames at the newest game.
        Environment.SetEnvironmentVariable("FENVABEX_STUB_FOREGROUND_PID", game.Id.ToString());
        Environment.SetEnvironmentVariable("FENVABEX_STUB_FPS", fps.ToString());
        return game;
    }

    [Fact]
    public void GameSession_LiveStatsAndSummaryFollowTheFrameRate()
    {
        using var game = StartGame(50);
        using var monitor = new EtwFpsMonitor();
        Assert.True(monitor.Start());
        monitor.SetTargetProcessId(game.Id);
        monitor.BeginSession("Sleep Game", "sleep.exe", "sleep", "Balanced", "Unity", game.Id);

        // At 50 fps a frame takes 1000 / 50 = 20 ms, inside 18.8–21.3, and 5.5 s gives about 275
        // frames, inside 250–290.
        Thread.Sleep(5500);
        var (fps, frameMs, onePercentLow) = monitor.GetDetailedStats();
        // Live stats are read while the game still runs; the summary is taken only after it has
        // exited.
        game.Kill();
        game.WaitForExit();
        var summary = monitor.EndSession();

        Assert.InRange(fps, 47, 53);
        Assert.InRange(frameMs, 18.8, 21.3);
        Assert.InRange(onePercentLow, 1, fps);
        Assert.NotNull(summary);
        Assert.InRange(summary!.AvgFps, 48, 52);
        Assert.InRange(summary.MedianFps, 47, 53);
        Assert.InRange(summary.TotalFrames, 250, 290);
        Assert.InRange(summary.Timeline.Count, 4, 6);
    }
}
