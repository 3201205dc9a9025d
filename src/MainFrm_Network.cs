/*
 * Handles the Network and About pages and the window's menu commands. Handlers read their
 * controls, write AppSettings.Current and save it before calling Optimizer, so the choices persist
 * even when applying them fails. The ping test runs asynchronously; the _pingCts field both holds
 * its cancellation and marks a test as running. Intermediate progress and the final result go
 * through one label update, and the toggle handlers skip saving while _isLoadingUi is set.
 */
using FenvaBex.Core;
using FenvaBex.Helpers;

namespace FenvaBex;

/// <summary>
/// The Network and About pages, and the window's menu and tray commands.
/// </summary>
public partial class MainFrm
{
    private void btnApplyNetworkOptimzations_Click(object sender, EventArgs e)
    {
        if (!ConfirmAdministrator("Applying network optimizations"))
            return;

        AppSettings.Current.DisableNicPowerSaving = disableNicPowerToggle.Checked;
        AppSettings.Current.DisableDeliveryOptimization = deliveryOptToggle.Checked;
        var g = ActiveGame;
        if (g != null)
            g.QosDscpEnabled = qosDscpToggle.Checked;
        // Saved before anything is applied, so the toggles' choices survive even if the apply step
        // below throws.
        AppSettings.Save();

        try
        {
            // The returned count of changed Ethernet adapters appears in the summary. The per-game
            // pass runs only when a game is active.
            int adapters = Optimizer.ApplyNetworkSettings(disableNicPowerToggle.Checked, deliveryOptToggle.Checked);
            if (g != null)
                Optimizer.ApplyAllPerGameOptimization(g);
            MessageBox.Show(
                $"Network optimizations applied.\n\nEthernet adapters updated: {adapters}\n" +
                $"Delivery Optimization P2P: {(deliveryOptToggle.Checked ? "disabled" : "Windows default")}\n" +
                $"QoS DSCP 46 for {(g == null ? "no active game" : g.Name)}: {(g?.QosDscpEnabled == true ? "on" : "off")}",
                "Network Optimizations", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
            MessageBox.Show("Could not apply network optimizations:\n" + ex.Message, "Network Optimizations", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    private void btnFlushDns_Click(object sender, EventArgs e)
    {
        if (Optimizer.FlushDnsCache())
            MessageBox.Show("DNS resolver cache flushed.", "Flush DNS", MessageBoxButtons.OK, MessageBoxIcon.Information);
        else
            MessageBox.Show("Could not flush the DNS cache. See the log for details.", "Flush DNS", MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    /// <summary>
    /// Runs the ping test, or stops the one that is running.
    /// </summary>
    private async void btnRunPingTest_Click(object sender, EventArgs e)
    {
        // A click while a test runs only requests cancellation. The running call's finally block
        // then clears _pingCts and resets the button.
        if (_pingCts != null)
        {
            _pingCts.Cancel();
            return;
        }

        string server = txtServerIp.Text.Trim();
        if (server.Length == 0)
        {
            MessageBox.Show("Enter a server IP, IP:port or hostname to test.", "Ping Test", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // The server is remembered even if the test later fails or is stopped.
        AppSettings.Current.LastPingServer = server;
        AppSettings.Save();

        int count = (int)pingCountNumeric.Value;
        _pingCts = new CancellationTokenSource();
        btnRunPingTest.Text = "Stop";
        lblPingAvg.Text = $"Testing {server}...";
        lblPingJitter.Text = "--";
        lblPacketLoss.Text = "--";
        // Progress<T> captures the UI context when it is created here, so reports raised during
        // the test arrive on the UI thread and can set labels.
        var progress = new Progress<PingTestProgress>(ShowPingProgress);

        try
        {
            // The final result goes through the same display as the intermediate reports.
            ShowPingProgress(await Optimizer.RunPingTestAsync(server, count, progress, _pingCts.Token));
        }
        catch (OperationCanceledException)
        {
            // The form may have closed during the await, so labels are touched only while it still
            // exists.
            if (!IsDisposed)
                lblPingAvg.Text += " (stopped)";
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
            if (!IsDisposed)
                lblPingAvg.Text = "Ping test failed: " + ex.Message;
        }
        finally
        {
            // Runs after success, stop and failure alike, so the next click always starts a new
            // test.
            _pingCts.Dispose();
            _pingCts = null;
            if (!IsDisposed)
                btnRunPingTest.Text = "Run Test";
        }
    }

    private void ShowPingProgress(PingTestProgress p)
    {
        if (IsDisposed)
            return;
        // When every sent probe was lost, or none was sent, the timing figures mean nothing and
        // "no reply" is shown. For example, Sent 10 and Lost 10 gives "no reply | 10/10" followed
        // by the probe mode.
        lblPingAvg.Text = p.Sent > p.Lost
            ? $"{p.AvgPingMs:F0} ms (min {p.MinPingMs:F0} / max {p.MaxPingMs:F0}) | {p.Completed}/{p.Total} {p.ProbeMode}"
            : $"no reply | {p.Completed}/{p.Total} {p.ProbeMode}";
        lblPingJitter.Text = $"{p.JitterMs:F1} ms";
        lblPacketLoss.Text = $"{p.PacketLossPercent:F0}% ({p.Lost}/{p.Sent})";
    }

    private void startAsAdminToggle_CheckedChanged(object sender, EventArgs e)
    {
        // _isLoadingUi is set while controls are filled from code, and this check keeps that
        // filling from saving the values again.
        if (_isLoadingUi)
            return;
        AppSettings.Current.StartAsAdmin = startAsAdminToggle.Checked;
        AppSettings.Save();
    }

    private void updateToggle_CheckedChanged(object sender, EventArgs e)
    {
        if (_isLoadingUi)
            return;
        AppSettings.Current.CheckForUpdates = updateToggle.Checked;
        AppSettings.Save();
    }

    private void openLogFileToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (!File.Exists(ExceptionHandler.LogFilePath))
        {
            MessageBox.Show("Nothing has been logged yet.", "Log File", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        OpenInShell(ExceptionHandler.LogFilePath);
    }

    private void openLogFilePathToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // The folder is created first, so the shell has something to open even before anything has
        // been logged.
        Directory.CreateDirectory(ExceptionHandler.LogDirectory);
        OpenInShell(ExceptionHandler.LogDirectory);
    }

    private void openSettingsFilePathToolStripMenuItem_Click(object sender, EventArgs e)
    {
        Directory.CreateDirectory(AppSettings.DataDirectory);
        OpenInShell(AppSettings.DataDirectory);
    }

    private void _lnkWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => OpenInShell("https://studio-site.example/");

    private void supportToolStripMenuItem_Click(object sender, EventArgs e) => OpenInShell(linkDiscord.Url);

    private void launchButton1_Click(object sender, EventArgs e)
    {
        if (ActiveGame == null)
        {
            MessageBox.Show("Select a game on the Dashboard first.", "No Game Selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // ActiveGame is checked here, so the user gets a prompt to pick a game instead of
        // LaunchGame's silent return on null.
        TrayHandler.LaunchGame(ActiveGame);
    }

    /// <summary>
    /// The same exit as the tray menu's: the tray icon goes first and runtime tweaks are rolled back.
    /// </summary>
    private void exitToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        if (sysTrayIcon != null) sysTrayIcon.Visible = false;
        Optimizer.RestoreAllRuntimeStates();
        Application.Exit();
    }
}
