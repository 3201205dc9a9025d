/*
 * Drives the System and Auto-Flush pages, the FPS overlay controls, and the quick-action buttons
 * and menu items of the main window. Most handlers check Administrator rights where needed, write
 * AppSettings.Current, save it, and then apply the change through Optimizer or the live overlay,
 * reporting failures in the log and a message box. The overlay in _fpsOverlay is touched only
 * while it exists and is not disposed. Its drag and session events come back here to store a
 * custom position or to write a benchmark report. Dropdown numbers are read from item text by
 * ParseNumber, and ConfirmAdministrator and OpenInShell are shared with the other pages.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using FenvaBex.Core;
using FenvaBex.GUI;
using FenvaBex.Helpers;

namespace FenvaBex;

/// <summary>
/// The System and Auto-Flush pages, the FPS overlay and the quick actions.
/// </summary>
public partial class MainFrm
{
    /// <summary>
    /// Shared by the Flush RAM card, the Flush RAM Now button and the menu item.
    /// </summary>
    private void flushRamToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (!ConfirmAdministrator("Flushing the standby memory list"))
            return;

        if (Optimizer.FlushStandbyList())
            MessageBox.Show("Standby memory list flushed.", "Flush RAM", MessageBoxButtons.OK, MessageBoxIcon.Information);
        else
            MessageBox.Show("Could not flush the standby memory list. See the log for details.", "Flush RAM", MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    private async void clearShaderCacheBtn_Click(object sender, EventArgs e)
    {
        // The cache scan runs off the UI thread. The form may close in the meantime, hence the
        // IsDisposed check before the message.
        var (files, bytes) = await Task.Run(Optimizer.ClearShaderCaches);
        if (IsDisposed)
            return;
        // Bytes are shown in MiB with one decimal: 5,242,880 bytes reads "5.0 MB".
        MessageBox.Show($"Deleted {files} shader cache file(s), freeing {bytes / (1024.0 * 1024.0):F1} MB.\n\nFiles in use were skipped.",
            "Shader Cache Cleared", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private void minimizeToTrayToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // The icon is shown before hiding, so the hidden window can still be brought back from the
        // tray.
        sysTrayIcon.Visible = true;
        Hide();
    }

    private void btnEditThrottleList_Click(object sender, EventArgs e)
    {
        // The dialog starts from the stored list. Only an OK result replaces it, with a new list
        // built from UpdatedApps.
        using var dlg = new ThrottleListDlg(AppSettings.Current.ThrottledApps);
        if (dlg.ShowDialog(this) != DialogResult.OK)
            return;
        AppSettings.Current.ThrottledApps = dlg.UpdatedApps.ToList();
        AppSettings.Save();
    }

    /// <summary>
    /// The Save buttons of the System and Auto-Flush pages: both pages are saved and applied.
    /// </summary>
    private void saveAdvancedCfgBtn_Click(object sender, EventArgs e)
    {
        var s = AppSettings.Current;
        // The earlier FSO and Game Mode values are kept, so a tweak that was just switched off is
        // still written back below.
        bool hadFso = s.DisableFSO, hadGameMode = s.GameModeAndDisableDvr;
        s.PCoresOnly = pCoresToggle.Checked;
        s.AutoPowerPlan = autoPowerPlanToggle.Checked;
        s.GameModeAndDisableDvr = gameModeDvrToggle.Checked;
        s.DisableFSO = disabledFSO.Checked;
        s.ThrottleBackgroundApps = throttleAppsToggle.Checked;
        // Unelevated, the toggle shows off whatever is stored (see MainFrm_Load): the stored value stays.
        s.AutoFlushEnabled = autoFlushChk.Checked || (s.AutoFlushEnabled && !Optimizer.IsAdministrator());
        s.SmartFlushEnabled = smartFlushToggle.Checked;
        s.SmartFlushThresholdGB = (int)smartFlushThreshold.Value;
        s.AutoFlushInterval = (int)autoFlushinterval.Value;
        // Any unit text other than exactly "Hours" is stored as Minutes.
        s.AutoFlushUnit = autoFlushMinHour.Text == "Hours" ? "Hours" : "Minutes";
        s.AutoFlushSfx = autoFlushSound.Checked;
        AppSettings.Save();

        try
        {
            // A tweak left off is not written, so saving the Auto-Flush page does not turn Game Mode off.
            if (s.DisableFSO || hadFso)
                Optimizer.ApplyFSOState(s.DisableFSO);
            if (s.GameModeAndDisableDvr || hadGameMode)
                Optimizer.ApplyGameModeAndDvr(s.GameModeAndDisableDvr);
            // The auto-optimizer sync runs on every save. The flush timer is rebuilt only when
            // elevated, which matches the note shown at the end.
            Optimizer.SyncAutoOptimizer();
            if (Optimizer.IsAdministrator())
                Optimizer.InitializeAutoFlushTimer();
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
            MessageBox.Show("Settings were saved, but applying them failed:\n" + ex.Message, "System Optimizations", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // A failure skips the success message; the settings stay saved.
            return;
        }

        // The note appears only when Auto-Flush is on and the process is not elevated.
        string flushNote = s.AutoFlushEnabled && !Optimizer.IsAdministrator() ? "\n\nAuto-Flush runs only when FenvaBex is started as Administrator." : string.Empty;
        MessageBox.Show("System and Auto-Flush settings saved and applied." + flushNote, "Settings Saved", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private void btnOpenGameFolder_Click(object sender, EventArgs e)
    {
        var g = ActiveGame;
        if (g == null || !Directory.Exists(g.InstallDirectory))
        {
            MessageBox.Show("Select a game with an install folder on the Dashboard first.", "No Game Selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        OpenInShell(g.InstallDirectory);
    }

    private void btnOpenBenchmarks_Click(object sender, EventArgs e)
    {
        Directory.CreateDirectory(AppSettings.BenchmarksDirectory);
        OpenInShell(AppSettings.BenchmarksDirectory);
    }

    private void openLatestBenchmarkToolStripMenuItem_Click(object sender, EventArgs e)
    {
        string? latest = ReportGenerator.GetLatestReportPath();
        if (latest == null)
        {
            MessageBox.Show("No benchmark report has been saved yet. Turn on the FPS overlay and play a game to record one.", "Benchmarks", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        OpenInShell(latest);
    }

    private void btnPackBuilder_Click(object sender, EventArgs e)
    {
        // The builder may change packs. Packs are reloaded and the dropdown refilled, with the
        // active game's Id passed along, only when the builder reports a change.
        using var builder = new ProfilePackBuilder(ActiveGame);
        builder.ShowDialog(this);
        if (!builder.PacksChanged)
            return;
        JsonProfilePackManager.LoadAllPacks();
        RefreshGameDropdown(ActiveGame?.Id);
    }

    // ---------------- FPS overlay ----------------

    private void fpsOverlayToggle_CheckedChanged(object sender, EventArgs e)
    {
        if (_isLoadingUi)
            return;

        // Without Administrator rights the toggle is set back to off and nothing is saved or
        // started.
        if (fpsOverlayToggle.Checked && !ConfirmAdministrator("The FPS overlay"))
        {
            fpsOverlayToggle.Checked = false;
            return;
        }

        AppSettings.Current.FpsOverlayEnabled = fpsOverlayToggle.Checked;
        AppSettings.Save();
        if (fpsOverlayToggle.Checked)
            StartFpsOverlay();
        else
            StopFpsOverlay();
    }

    private void btnToggle1PercentLow_Click(object sender, EventArgs e)
    {
        // Flips the stored flag, then brings the button and any live overlay in line with it.
        AppSettings.Current.FpsOverlayShow1PercentLow = !AppSettings.Current.FpsOverlayShow1PercentLow;
        AppSettings.Save();
        Update1PercentLowButtonVisual();
        if (_fpsOverlay != null && !_fpsOverlay.IsDisposed)
            _fpsOverlay.SetShow1PercentLow(AppSettings.Current.FpsOverlayShow1PercentLow);
    }

    private void Update1PercentLowButtonVisual()
    {
        bool on = AppSettings.Current.FpsOverlayShow1PercentLow;
        btnToggle1PercentLow.Text = on ? "1% Low: ON" : "1% Low: OFF";
        // The highlight state follows the same flag as the button text.
        btnToggle1PercentLow.IsPrimaryAction = on;
    }

    private void fpsPositionDropdown_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Skips both form loading and any selection that is not a string item, including no
        // selection.
        if (_isLoadingUi || fpsPositionDropdown.SelectedItem is not string position)
            return;

        AppSettings.Current.FpsOverlayPosition = position;
        AppSettings.Save();
        if (_fpsOverlay != null && !_fpsOverlay.IsDisposed)
            _fpsOverlay.ApplyPosition(position, AppSettings.Current.FpsOverlayCustomX, AppSettings.Current.FpsOverlayCustomY);
    }

    private void fpsOpacityDropdown_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_isLoadingUi)
            return;

        // No selection, or an item without a number, keeps the stored opacity.
        AppSettings.Current.FpsOverlayOpacity = ParseDropdownNumericValue(fpsOpacityDropdown, AppSettings.Current.FpsOverlayOpacity);
        AppSettings.Save();
        if (_fpsOverlay != null && !_fpsOverlay.IsDisposed)
            _fpsOverlay.ApplyOpacity(AppSettings.Current.FpsOverlayOpacity);
    }

    private void btnMoveFpsOverlay_Click(object sender, EventArgs e)
    {
        if (_fpsOverlay == null || _fpsOverlay.IsDisposed)
        {
            MessageBox.Show("Turn on the FPS overlay first, then click Move to drag it into place.", "FPS Overlay", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        // Each click switches the overlay between dragging and locked.
        _fpsOverlay.SetDragMode(!_fpsOverlay.IsDragMode);
    }

    private void OnFpsOverlayDragModeChanged(bool dragging)
    {
        btnMoveFpsOverlay.Text = dragging ? "Lock" : "Move";
    }

    /// <summary>
    /// A dragged overlay reports where it was left; that place becomes the Custom position.
    /// </summary>
    private void OnFpsOverlayCustomPositionSaved(int x, int y)
    {
        AppSettings.Current.FpsOverlayCustomX = x;
        AppSettings.Current.FpsOverlayCustomY = y;
        AppSettings.Current.FpsOverlayPosition = "Custom";
        AppSettings.Save();
        // The overlay keeps this place when it is re-laid out (1% low on or off).
        _fpsOverlay?.ApplyPosition("Custom", x, y);

        // Setting the dropdown from code would otherwise fire its change handler, which would save
        // and apply the position a second time. The finally clears the flag even if the selection
        // throws.
        _isLoadingUi = true;
        try
        {
            fpsPositionDropdown.SelectedItem = "Custom";
        }
        finally
        {
            _isLoadingUi = false;
        }
    }

    private void OnFpsOverlaySessionCompleted(FpsSessionSummary summary) => SaveBenchmarkReport(summary);

    /// <summary>
    /// Ends the session being recorded, if any, and saves its report. A session too short to
    /// measure gives no summary and no report.
    /// </summary>
    private void FinalizeAndSaveBenchmarkSession()
    {
        if (_fpsOverlay == null || _fpsOverlay.IsDisposed)
            return;
        var summary = _fpsOverlay.EndGameSession();
        if (summary != null)
            SaveBenchmarkReport(summary);
    }

    private void SaveBenchmarkReport(FpsSessionSummary summary)
    {
        try
        {
            // The path is kept in _lastSavedReportPath so this report can be opened later.
            _lastSavedReportPath = ReportGenerator.GenerateHtmlReport(summary);
            ExceptionHandler.LogMessage($"[Benchmark] Saved report for {summary.GameName}: {_lastSavedReportPath}");
            // The balloon's click opens the report (see MainFrm_Load).
            if (sysTrayIcon != null)
            {
                // The tray icon is made visible even while the window is open, because a balloon
                // tip needs a visible icon. The 5000 is the requested display time in
                // milliseconds.
                sysTrayIcon.Visible = true;
                sysTrayIcon.ShowBalloonTip(5000, "Benchmark Saved",
                    $"{summary.GameName}: {summary.AvgFps:F0} avg FPS, {summary.OnePercentLowFps:F0} 1% low. Click to open the report.", ToolTipIcon.Info);
            }
        }
        catch (Exception ex)
        {
            // A failed report is only logged; the summary is not kept for another try.
            ExceptionHandler.LogError(ex);
        }
    }

    // ---------------- Shared helpers ----------------

    /// <summary>
    /// Selects the item whose number is value ("Unlimited (0)", "144", "80%"), else fallbackIndex.
    /// </summary>
    private void SelectDropdownByNumericValue(ROComboBox dropdown, int value, int fallbackIndex)
    {
        // The first item whose last number equals value wins. For example, value 0 picks
        // "Unlimited (0)", while value 90 with items "80%" and "100%" matches none and uses the
        // fallback.
        for (int i = 0; i < dropdown.Items.Count; i++)
        {
            if (ParseNumber(dropdown.GetItemText(dropdown.Items[i])) == value)
            {
                dropdown.SelectedIndex = i;
                return;
            }
        }
        // A fallback index past the end clears the selection with -1.
        dropdown.SelectedIndex = fallbackIndex < dropdown.Items.Count ? fallbackIndex : -1;
    }

    private int ParseDropdownNumericValue(ROComboBox dropdown, int fallback) =>
        dropdown.SelectedItem == null ? fallback : ParseNumber(dropdown.GetItemText(dropdown.SelectedItem)) ?? fallback;

    /// <summary>
    /// The last whole number in the text: "Unlimited (0)" gives 0, "80%" gives 80.
    /// </summary>
    private static int? ParseNumber(string text)
    {
        // Null text is treated as empty, so it yields null instead of throwing.
        var matches = Regex.Matches(text ?? string.Empty, @"\d+");
        // Only the last run of digits counts, so "Top 2 (144)" gives 144. A run too large for int,
        // such as "99999999999", fails TryParse and yields null.
        return matches.Count > 0 && int.TryParse(matches[matches.Count - 1].Value, out int n) ? n : null;
    }

    /// <summary>
    /// True when running as Administrator; otherwise offers the restart and returns false.
    /// </summary>
    private bool ConfirmAdministrator(string feature)
    {
        if (Optimizer.IsAdministrator())
            return true;
        if (MessageBox.Show(feature + " requires Administrator privileges.\n\nRestart as Administrator now?",
                "Administrator Required", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
        {
            // False is returned even after the restart is requested, so the caller never goes on
            // in this unelevated process.
            Optimizer.RestartAsAdministrator();
        }
        return false;
    }

    /// <summary>
    /// Opens a folder, file or address the way the other pages do, through the Windows shell.
    /// </summary>
    private static void OpenInShell(string target)
    {
        try
        {
            // With UseShellExecute set, the shell chooses the handler, so folders, files and web
            // addresses all open through this one call.
            Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
            MessageBox.Show("Could not open " + target + ":\n" + ex.Message, "FenvaBex", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
