/*
 * Builds a five-minute FPS session with a two-point timeline and writes its HTML report. The test
 * then checks the file name, that the page carries both figures and an SVG chart, and that the new
 * file is the one reported as latest.
 */
using FenvaBex.Helpers;

namespace FenvaBex.Tests;

public class ReportGeneratorTests
{
    [Fact]
    public void GenerateHtmlReport_WritesTheFiguresAndIsFoundAsLatest()
    {
        var summary = new FpsSessionSummary
        {
            GameName = "Night Run",
            ExecutableName = "hl.exe",
            StartedAt = new DateTime(2026, 12, 1, 20, 0, 0),
            EndedAt = new DateTime(2026, 12, 1, 20, 5, 0),
            Duration = TimeSpan.FromMinutes(5),
            TotalFrames = 43210,
            AvgFps = 143.7,
            OnePercentLowFps = 98.4,
            Timeline = { new FpsTimelinePoint { ElapsedSeconds = 1, AvgFps = 140, OnePercentLowFps = 90 }, new FpsTimelinePoint { ElapsedSeconds = 2, AvgFps = 146, OnePercentLowFps = 99 } },
        };

        string path = ReportGenerator.GenerateHtmlReport(summary);

        // The name is the game name with its space turned into an underscore, followed by the end
        // time (20:05:00 on 2026-12-01), not the start time.
        Assert.Equal("Night_Run_2026-12-01_20-05-00.html", Path.GetFileName(path));
        string html = File.ReadAllText(path);
        Assert.Contains("143.7", html);
        Assert.Contains("98.4", html);
        Assert.Contains("<svg", html);
        Assert.Equal(path, ReportGenerator.GetLatestReportPath());
    }
}
