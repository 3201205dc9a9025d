/*
 * Checks the update offer at start against a local HTTP feed, and drives the tray menu to launch a
 * game, hide and restore the window, and exit. Each test reads the exception log only past the
 * length it had before the test acted, so older entries are ignored.
 */
using System.Diagnostics;
using System.Net;
using System.Text;
using FenvaBex.Core;
using FenvaBex.Helpers;
using FenvaBex.Models;

namespace FenvaBex.Tests;

public class TrayAndUpdateTests
{
    /// <summary>
    /// Returns an empty string when no log exists yet, so the starting offset is 0.
    /// </summary>
    private static string Log() => File.Exists(ExceptionHandler.LogFilePath) ? File.ReadAllText(ExceptionHandler.LogFilePath) : "";

    [Theory]
    [InlineData("v1.2.0", true)]
    [InlineData("1.1", false)]
    [InlineData(null, false)]
    public void UpdateCheckAtStart_OffersOnlyANewerRelease(string? tag, bool offered)
    {
        int port = MainFrmSystemTests.ClosedPort();
        using var feed = new HttpListener();
        feed.Prefixes.Add($"http://127.0.0.1:{port}/");
        bool served = false;
        // With a null tag nothing listens on the port, so the update request fails and the failure
        // is logged instead.
        if (tag != null)
        {
            feed.Start();
            // Only one request is answered; served is set once the release JSON carrying the tag
            // is sent.
            feed.BeginGetContext(r =>
            {
                var response = feed.EndGetContext(r).Response;
                byte[] json = Encoding.UTF8.GetBytes($"{{\"tag_name\":\"{tag}\",\"html_url\":\"https://product-site.example/r\"}}");
                response.OutputStream.Write(json, 0, json.Length);
                response.Close();
                served = true;
            }, null);
        }
        int logged = Log().Length;
        Form? owner = null;
        // Answers the update dialog by recording its owner and pressing Download.
        Action<Form> download = dlg => { owner = dlg.Owner; Ui.Field<Button>(dlg, "_btnDownload").PerformClick(); };

        MainWindow.Run(s => (s.UpdateFeedUrl, s.CheckForUpdates) = ($"http://127.0.0.1:{port}/latest", true), frm =>
        {
            // Waits until the feed answered, or the failure was logged, and until a dialog has
            // been seen exactly when one is expected.
            Assert.True(MainWindow.WaitFor(() => (tag != null ? served : Log().IndexOf("[Update] Update check failed", logged) > 0) && (owner != null) == offered));
            // The condition is never true, so this only waits out 500, giving a late dialog time
            // to show before the owner is checked.
            MainWindow.WaitFor(() => false, 500);
            Assert.Equal(offered ? frm : null, owner);
        }, offered ? new[] { download } : Array.Empty<Action<Form>>());

        // The downloads page goes to the shell, which Mono cannot reach: the error is logged.
        Assert.Equal(offered, Log().IndexOf("Helpers.Updates", logged) > 0);
    }

    [Theory]
    [InlineData("tray")]
    [InlineData("menu")]
    public void Tray_LaunchesTheGame_ShowsTheWindowBack_AndExitRestores(string exitFrom)
    {
        string install = TestEnvironment.NewFolder("tray-game");
        string exe = Path.Combine(install, "bin", "TrayGame.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(exe)!);
        // A copy of sleep stands as the game, so the launch starts a real process; GNU sleep adds
        // its arguments, so 30 1 keeps it alive 31 seconds.
        File.Copy("/bin/sleep", exe);
        // ExecutablePath points to a file that does not exist, so the launch has to use
        // LaunchExecutablePath.
        var game = new GameProfile { Name = "Tray", ExecutableName = "TrayGame.exe", ExecutablePath = "/missing/Other.exe", LaunchExecutablePath = exe, InstallDirectory = install, LaunchArguments = "30 1" };
        TrayHandler.LaunchGame(null);

        // Shown as the program shows it, not modally: a modal window ends when it is hidden to the tray.
        Ui.RunAlone(() =>
        {
            AppSettings.Load();
            (AppSettings.Current.UpdateFeedUrl, AppSettings.Current.Games, AppSettings.Current.ActiveGameId) = ("http://127.0.0.1:9/", new() { game }, game.Id);
            AppSettings.Save();
            var frm = new MainFrm();
            frm.Show();
            ToolStripItem TrayItem(string text) => frm.sysTrayIcon.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
            TrayItem("Launch Active Game...").PerformClick();
            Assert.True(MainWindow.WaitFor(() => Optimizer.ActiveDetectedGame?.Id == game.Id));
            int pid = Optimizer.ActiveDetectedGamePid;
            // cmdline is NUL-separated and ends with a NUL; skipping the program name leaves 30, 1
            // and a trailing empty entry.
            Assert.Equal(new[] { "30", "1", "" }, File.ReadAllLines($"/proc/{pid}/cmdline")[0].Split('\0').Skip(1));
            // The working directory is expected to be the install folder, not the bin folder that
            // holds the executable.
            Assert.True(File.Exists($"/proc/{pid}/cwd/bin/TrayGame.exe"));

            frm.WindowState = FormWindowState.Minimized;
            // Minimize to tray hides the window and shows the icon; Open then restores it to
            // Normal and hides the icon again.
            Ui.Field<ToolStripMenuItem>(frm, "minimizeToTrayToolStripMenuItem").PerformClick();
            Assert.Equal((false, true), (frm.Visible, frm.sysTrayIcon.Visible));
            TrayItem("Open").PerformClick();
            Assert.Equal((true, FormWindowState.Normal, false), (frm.Visible, frm.WindowState, frm.sysTrayIcon.Visible));

            // The icon is shown again so the check below proves that exiting hides it.
            frm.sysTrayIcon.Visible = true;
            (exitFrom == "tray" ? TrayItem("Exit") : Ui.Field<ToolStripMenuItem>(frm, "exitToolStripMenuItem1")).PerformClick();
            Assert.Equal((true, false, null), (frm.IsDisposed, frm.sysTrayIcon.Visible, Optimizer.ActiveDetectedGame));
            // The sleep process is killed here; after Exit the detected game is cleared but the
            // process itself is left running.
            Process.GetProcessById(pid).Kill();
        });
    }
}
