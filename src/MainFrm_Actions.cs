/*
 * Runs the main form's dashboard actions: creating a Windows System Restore Point, updating the
 * header for the detected game, and starting and stopping the FPS overlay. The restore-point
 * handler checks for elevation, asks for confirmation, then blocks re-entry with
 * _isCreatingRestorePoint and disables its button while it awaits
 * Optimizer.CreateSystemRestorePointAsync. The game and session callbacks check that the form
 * handle exists and post their UI work through BeginInvoke. A new FpsOverlay gets three event
 * handlers, and StopFpsOverlay removes them after saving any open benchmark session.
 */
using System.Diagnostics;
using FenvaBex.Core;
using FenvaBex.Helpers;
using FenvaBex.Models;

namespace FenvaBex;

public partial class MainFrm
{
    private async void btnDashRestorePoint_Click(object sender, EventArgs e)
    {
        // The flag is set before the await below, so a click that arrives while a restore point is
        // still being created returns here.
        if (_isCreatingRestorePoint)
            return;

        // Without elevation the only choice offered is to restart as Administrator, and the
        // handler returns whichever button is pressed.
        if (!Optimizer.IsAdministrator())
        {
            if (MessageBox.Show(
                "Creating a Windows System Restore Point requires Administrator privileges.\n\nRestart as Administrator now?",
                "Administrator Required",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning) == DialogResult.OK)
            {
                Optimizer.RestartAsAdministrator();
            }
            return;
        }

        if (MessageBox.Show(
            "Create a Windows System Restore Point now so you can safely roll back power, registry, or network optimizations later?",
            "One-Click System Restore Point",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }

        // The button text is saved so the finally block can put it back after the await.
        _isCreatingRestorePoint = true;
        string originalText = btnDashRestorePoint.Text;
        btnDashRestorePoint.Text = "Creating...";
        btnDashRestorePoint.Enabled = false;

        try
        {
            // Invariant culture keeps the digits and separators of the description's timestamp the
            // same under any user locale.
            string date = DateTime.Now.ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            // The third tuple item sets a failure caused by disabled System Protection apart from
            // other failures. The first kind offers to open the protection settings, and the
            // second shows a plain warning.
            var (success, message, protectionDisabled) = await Optimizer.CreateSystemRestorePointAsync(
                "FenvaBex (" + date + ")");

            if (success)
            {
                MessageBox.Show(
                    message,
                    "System Restore Point Created",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            else
            {
                if (protectionDisabled)
                {
                    if (MessageBox.Show(
                        message + "\n\nOpen Windows System Protection settings now?",
                        "System Protection Disabled",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        try
                        {
                            // UseShellExecute lets the shell resolve the bare executable name. A
                            // launch failure is only logged.
                            Process.Start(new ProcessStartInfo("SystemPropertiesProtection.exe") { UseShellExecute = true });
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.LogError(ex);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(
                        message,
                        "System Restore Point",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
        }
        finally
        {
            // Runs even if the awaited call throws. The button is left alone if the form was
            // disposed during the await.
            _isCreatingRestorePoint = false;
            if (!IsDisposed)
            {
                btnDashRestorePoint.Text = originalText;
                btnDashRestorePoint.Enabled = true;
            }
        }
    }

    /// <summary>
    /// An empty or whitespace name shows the idle text. Otherwise the name is upper-cased, so "Foo"
    /// gives "v" + version + "  |  ACTIVE: FOO".
    /// </summary>
    private void GameChanged(string runningGameName)
    {
        string versionString = GetVersionString();
        // BeginInvoke needs a window handle, so the update is dropped before the handle exists or
        // after disposal.
        if (IsDisposed || !IsHandleCreated)
            return;

        BeginInvoke(new Action(() =>
        {
            roThemeContainer1.SubHeader = string.IsNullOrWhiteSpace(runningGameName)
                ? "v" + versionString + "  |  IDLE: NO GAME RUNNING..."
                : "v" + versionString + "  |  ACTIVE: " + runningGameName.ToUpperInvariant();
        }));
    }

    /// <summary>
    /// Acts only while an overlay exists and its ETW tracing runs. The current benchmark session is
    /// saved first, so a switch between games stores the old session before the new one starts. A
    /// null game or a pid of zero or less just ends the session.
    /// </summary>
    private void GameSessionChanged(GameProfile? runningGame, int pid)
    {
        if (IsDisposed || !IsHandleCreated)
            return;

        BeginInvoke(new Action(() =>
        {
            if (_fpsOverlay == null || _fpsOverlay.IsDisposed || !_fpsOverlay.IsEtwRunning)
                return;

            FinalizeAndSaveBenchmarkSession();

            if (runningGame != null && pid > 0)
            {
                _fpsOverlay.BeginGameSession(runningGame, pid);
            }
        }));
    }

    /// <summary>
    /// An existing, undisposed overlay is reused, and handlers are attached only when a new one is
    /// made, so repeated starts do not subscribe twice.
    /// </summary>
    private void StartFpsOverlay()
    {
        if (_fpsOverlay == null || _fpsOverlay.IsDisposed)
        {
            _fpsOverlay = new FpsOverlay();
            _fpsOverlay.CustomPositionSaved += OnFpsOverlayCustomPositionSaved;
            _fpsOverlay.DragModeChanged += OnFpsOverlayDragModeChanged;
            _fpsOverlay.SessionCompleted += OnFpsOverlaySessionCompleted;
        }

        // A false return from StartOverlay shows the Administrator warning instead of starting a
        // session.
        if (_fpsOverlay.StartOverlay(
            AppSettings.Current.FpsOverlayPosition,
            AppSettings.Current.FpsOverlayCustomX,
            AppSettings.Current.FpsOverlayCustomY,
            AppSettings.Current.FpsOverlayOpacity,
            AppSettings.Current.FpsOverlayShow1PercentLow))
        {
            Optimizer.SyncAutoOptimizer();

            // If a game is already detected when the overlay starts, its session begins here
            // instead of waiting for GameSessionChanged.
            if (Optimizer.ActiveDetectedGame != null && Optimizer.ActiveDetectedGamePid > 0)
            {
                _fpsOverlay.BeginGameSession(Optimizer.ActiveDetectedGame, Optimizer.ActiveDetectedGamePid);
            }
        }
        else
        {
            MessageBox.Show(
                "Could not start FPS tracing. Make sure FenvaBex is running as Administrator.",
                "FPS Overlay",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// The session is saved before the handlers are removed and the overlay is closed. The field is
    /// set to null so the next StartFpsOverlay builds a fresh overlay. The Move button text is
    /// reset even when no overlay existed.
    /// </summary>
    private void StopFpsOverlay()
    {
        if (_fpsOverlay != null)
        {
            FinalizeAndSaveBenchmarkSession();

            _fpsOverlay.CustomPositionSaved -= OnFpsOverlayCustomPositionSaved;
            _fpsOverlay.DragModeChanged -= OnFpsOverlayDragModeChanged;
            _fpsOverlay.SessionCompleted -= OnFpsOverlaySessionCompleted;

            if (!_fpsOverlay.IsDisposed)
            {
                _fpsOverlay.StopOverlay();
                _fpsOverlay.Close();
                _fpsOverlay.Dispose();
            }
            _fpsOverlay = null;
        }

        btnMoveFpsOverlay.Text = "Move";
    }
}
