/*
 * Exercises the FPS overlay through MainWindow.Run, which opens the main form, runs the body
 * against it and answers each further window with the next handler in order. A copy of /bin/sleep
 * under a Windows exe name is started and set in front with a chosen frame rate. Its name decides
 * whether it matches the library's only profile, Orbit Racer. The tests check the live readings,
 * the overlay's size and placement, and the setting each control writes. They also check which
 * game sessions end as saved benchmark reports and which are skipped.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using FenvaBex.Core;
using FenvaBex.GUI;
using FenvaBex.Helpers;
using FenvaBex.Models;

namespace FenvaBex.Tests;

/// <summary>
/// The FPS overlay and its benchmark sessions, through the main window. The advapi32 and user32
/// stand-ins present frames for, and put in front, the process in FENVABEX_STUB_FOREGROUND_PID.
/// </summary>
public class FpsOverlayTests
{
    /// <summary>A copy of sleep named like a Windows exe, in front, presenting fps frames a second.</summary>
    private static Process StartInFront(string exeName, int fps)
    {
        // A fresh folder per call lets the same exe name be copied again without clashing.
        string path = Path.Combine(TestEnvironment.NewFolder("fps"), exeName);
        File.Copy("/bin/sleep", path);
        // The copied file runs with 60 as its argument, so it stays alive for a minute unless
        // killed.
        var process = Process.Start(new ProcessStartInfo(path, "60") { UseShellExecute = false })!;
        Environment.SetEnvironmentVariable("FENVABEX_STUB_FOREGROUND_PID", process.Id.ToString());
        Environment.SetEnvironmentVariable("FENVABEX_STUB_FPS", fps.ToString());
        return process;
    }

    /// <summary>
    /// Replaces the whole library with the single Orbit Racer profile and sets the overlay flag,
    /// position and 1% low display, so every test starts from the same overlay state.
    /// </summary>
    private static Action<AppSettings> Library(bool overlayOn) => s =>
    {
        s.Games.Clear();
        s.Games.Add(new GameProfile { Name = "Orbit Racer", ExecutableName = "OrbitRacer.exe" });
        s.FpsOverlayEnabled = overlayOn;
        s.FpsOverlayPosition = "Top Left";
        s.FpsOverlayShow1PercentLow = true;
    };

    /// <summary>
    /// A condition that never holds makes WaitFor use its full time, so Pump simply waits out the
    /// given milliseconds.
    /// </summary>
    private static void Pump(int milliseconds) => MainWindow.WaitFor(() => false, milliseconds);

    /// <summary>
    /// An empty array when the folder is missing lets a before-and-after comparison work even if no
    /// report was ever written.
    /// </summary>
    private static string[] Reports() =>
        Directory.Exists(AppSettings.BenchmarksDirectory) ? Directory.GetFiles(AppSettings.BenchmarksDirectory) : new string[0];

    private static FpsOverlay Overlay(MainFrm frm) => Ui.Field<FpsOverlay>(frm, "_fpsOverlay");

    [Fact]
    public void Overlay_ShowsTheProcessInFront_FollowsItsSettings_AndSavesTheDraggedPlaceAsCustom()
    {
        // Notepad is never taken for a game, so no benchmark session starts.
        using var front = StartInFront("notepad.exe", 50);
        try
        {
            MainWindow.Run(Library(false), frm =>
            {
                Ui.Click(Ui.Field<ROSidebarItem>(frm, "navTools"));
                var toggle = frm.fpsOverlayToggle;
                toggle.Checked = true;
                var overlay = Overlay(frm);
                // Readings arrive over time, so the test waits until both the frame rate and the
                // 1% low have values before checking their ranges.
                Assert.True(MainWindow.WaitFor(() => Ui.Field<int>(overlay, "_currentFps") >= 45 && Ui.Field<int>(overlay, "_currentOnePercentLow") > 0));
                Assert.InRange(Ui.Field<int>(overlay, "_currentFps"), 45, 55);
                Assert.InRange(Ui.Field<double>(overlay, "_currentMs"), 18, 22.3);
                Assert.InRange(Ui.Field<int>(overlay, "_currentOnePercentLow"), 1, 55);
                Assert.True(overlay.Visible && AppSettings.Current.FpsOverlayEnabled);

                var low = Ui.Field<ROModernButton>(frm, "btnToggle1PercentLow");
                low.PerformClick();
                // Turning 1% low off narrows the overlay from 270 to 264 pixels, and turning it
                // back on restores 270.
                Assert.Equal(("1% Low: OFF", false, 264), (low.Text, AppSettings.Current.FpsOverlayShow1PercentLow, overlay.Width));
                low.PerformClick();
                Assert.Equal(("1% Low: ON", true, 270), (low.Text, AppSettings.Current.FpsOverlayShow1PercentLow, overlay.Width));

                var screen = Screen.PrimaryScreen.Bounds;
                // Edge places keep a 16-pixel margin: right and bottom subtract the overlay size
                // plus 16 from the screen edge, and Top Center uses (screen width − overlay width)
                // / 2.
                int right = screen.Right - overlay.Width - 16, bottom = screen.Bottom - overlay.Height - 16;
                var positions = Ui.Field<ROComboBox>(frm, "fpsPositionDropdown");
                // The list ends with Top Left, so the overlay is back where it started before the
                // drag steps.
                foreach (var (name, at) in new[] { ("Top Right", new Point(right, 16)), ("Top Center", new Point((screen.Width - overlay.Width) / 2, 16)),
                    ("Bottom Left", new Point(16, bottom)), ("Bottom Right", new Point(right, bottom)), ("Top Left", new Point(16, 16)) })
                {
                    positions.SelectedItem = name;
                    Assert.Equal((name, at), (AppSettings.Current.FpsOverlayPosition, overlay.Location));
                }

                Ui.Field<ROComboBox>(frm, "fpsOpacityDropdown").SelectedItem = "50%";
                // Picking 50% stores the number 50 and sets opacity 0.5; rounding absorbs small
                // error in the opacity read back.
                Assert.Equal((50, 0.5), (AppSettings.Current.FpsOverlayOpacity, Math.Round(overlay.Opacity, 2)));

                var move = Ui.Field<ROModernButton>(frm, "btnMoveFpsOverlay");
                move.PerformClick();
                Assert.Equal(("Lock", true), (move.Text, overlay.IsDragMode));
                // Windows' move loop (which the user32 stand-in does not run) leaves the overlay here.
                overlay.Location = new Point(200, 120);
                // A click while in drag mode saves the current place as Custom with X 200 and Y
                // 120, and the position dropdown switches to Custom too.
                Ui.Click(overlay);
                Assert.Equal(("Custom", 200, 120, "Custom"), (AppSettings.Current.FpsOverlayPosition,
                    AppSettings.Current.FpsOverlayCustomX, AppSettings.Current.FpsOverlayCustomY, positions.SelectedItem));
                move.PerformClick();
                Assert.Equal(("Move", false), (move.Text, overlay.IsDragMode));
                // Changing the width after locking must not move a Custom overlay, whereas the
                // edge places above are computed from the width.
                low.PerformClick();
                Assert.Equal(new Point(200, 120), overlay.Location);

                // Unchecking the toggle disposes the overlay window and stores the setting as off.
                toggle.Checked = false;
                Assert.True(overlay.IsDisposed);
                Assert.False(AppSettings.Current.FpsOverlayEnabled);
            }, _ => { } /* the overlay */);
        }
        finally
        {
            front.Kill();
        }
    }

    [Fact]
    public void LibraryGame_IsRecorded_AndSavedAsAReport_WhenTheOverlayTurnsOff_AndWhenTheGameExits()
    {
        using var game = StartInFront("OrbitRacer.exe", 75);
        var balloons = new List<string>();
        var messages = new List<string>();
        // Each failed open shows a message box; this handler records its text and presses OK.
        Action<Form> ok = f => { messages.Add(Ui.Field<string>(f, "msgbox_text")); Ui.Press("OK")(f); };
        string? first = null, second = null;
        try
        {
            MainWindow.Run(Library(true), frm =>
            {
                Ui.Click(Ui.Field<ROSidebarItem>(frm, "navTools"));
                // Because OrbitRacer.exe matches the library profile, the running copy is already
                // the detected game when the Tools page opens.
                Assert.Equal(game.Id, Optimizer.ActiveDetectedGamePid);
                Pump(5500);
                var toggle = frm.fpsOverlayToggle;
                // Turning the overlay off after 5.5 s of recording ends the session and must leave
                // a saved report.
                toggle.Checked = false;
                first = ReportGenerator.GetLatestReportPath();
                Assert.NotNull(first);

                toggle.Checked = true;
                Pump(5500);
                game.Kill();
                // Killing the game ends the second session; the wait holds until a newer report
                // exists and both balloons, one per ended session, have been seen.
                Assert.True(MainWindow.WaitFor(() => (second = ReportGenerator.GetLatestReportPath()) != first && balloons.Count == 2));

                // Both open attempts end in a message box, answered by the two ok handlers.
                Ui.Field<ToolStripMenuItem>(frm, "openLatestBenchmarkToolStripMenuItem").PerformClick();
                Ui.Field<ROModernButton>(frm, "btnOpenBenchmarks").PerformClick();
            },
            // The windows, in turn: overlay, balloon (overlay off), new overlay, balloon (game exit), two messages.
            _ => { },
            f => { balloons.Add(Ui.Field<string>(f, "text")); f.Close(); },
            _ => { },
            f => { balloons.Add(Ui.Field<string>(f, "text")); f.Close(); },
            ok, ok);
        }
        finally
        {
            if (!game.HasExited) game.Kill();
        }

        // The regex takes the number after the Average FPS label in the HTML report; at 75 fps it
        // must fall within 72–78.
        var avgFps = Regex.Match(File.ReadAllText(second!), @"Average FPS</div>\s*<div[^>]*>([\d.]+)<").Groups[1].Value;
        Assert.InRange(double.Parse(avgFps, System.Globalization.CultureInfo.InvariantCulture), 72, 78);
        // Each balloon starts with the game name and a frame rate in the seventies.
        Assert.All(balloons, b => Assert.StartsWith("Orbit Racer: 7", b));
        Assert.Equal(2, balloons.Count);
        // Each message's first line reads "Could not open <target>:", so cutting the prefix and
        // the trailing colon leaves the report path and then the benchmarks folder.
        Assert.Equal(new[] { second, AppSettings.BenchmarksDirectory }, messages.Select(m => m.Split('\n')[0].Substring("Could not open ".Length).TrimEnd(':')));
    }

    [Fact]
    public void GameSessionShorterThanTheMinimum_SavesNoReport_AndLogsNoError()
    {
        using var game = StartInFront("OrbitRacer.exe", 120);
        var reports = Reports();
        // Only log text written after this offset is read later, so earlier runs cannot affect the
        // error check.
        long logStart = File.Exists(ExceptionHandler.LogFilePath) ? new FileInfo(ExceptionHandler.LogFilePath).Length : 0;
        MainWindow.Run(Library(true), frm =>
        {
            var monitor = Ui.Field<EtwFpsMonitor>(Overlay(frm), "_monitor");
            Assert.True(MainWindow.WaitFor(() => monitor.HasActiveSession));
            // About 1.5 s of play is shorter than the minimum for a report.
            Pump(1500);
            game.Kill();
            Assert.True(MainWindow.WaitFor(() => !monitor.HasActiveSession && Optimizer.ActiveDetectedGame == null));
            Pump(1000);
        }, _ => { } /* the overlay */);

        Assert.Equal(reports, Reports());
        string log = File.ReadAllText(ExceptionHandler.LogFilePath).Substring((int)logStart);
        // Starting at this session's first log line ignores anything logged before recording
        // began.
        log = log.Substring(log.IndexOf("[Benchmark] Started session recording for Orbit Racer"));
        Assert.Contains("[Benchmark] Skipped report for Orbit Racer", log);
        Assert.DoesNotContain("[ERROR]", log);
    }
}
