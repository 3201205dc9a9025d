/*
 * Holds the two tray-icon commands. LaunchGame prefers the game's launch executable over its
 * tracked one, warns when that file is missing, and starts it without the shell, logging and
 * reporting any failure to start. ShowFormFromTray brings back the main window held by
 * MainFrm.Instance and hides the tray icon once that window is shown again.
 */
using System.Diagnostics;
using FenvaBex.Models;

namespace FenvaBex.Helpers;

/// <summary>
/// The tray icon's commands: launch the active game, and bring the main window back.
/// </summary>
public static class TrayHandler
{
    /// <summary>
    /// Starts the game's launcher executable, else the tracked one, with its launch arguments.
    /// </summary>
    public static void LaunchGame(GameProfile? game)
    {
        if (game == null)
            return;

        // A blank LaunchExecutablePath falls back to ExecutablePath, but a launcher path that is
        // set and missing on disk is still chosen and ends in the warning below.
        string exe = !string.IsNullOrWhiteSpace(game.LaunchExecutablePath) ? game.LaunchExecutablePath : game.ExecutablePath;
        if (string.IsNullOrWhiteSpace(exe) || !File.Exists(exe))
        {
            MessageBox.Show($"The executable for {game.Name} was not found.", "Launch Game", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        try
        {
            // The working directory is the install folder when it exists, otherwise the
            // executable's own folder.
            Process.Start(new ProcessStartInfo(exe, game.LaunchArguments)
            {
                WorkingDirectory = Directory.Exists(game.InstallDirectory) ? game.InstallDirectory : Path.GetDirectoryName(exe),
                UseShellExecute = false
            });
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
            MessageBox.Show($"Could not launch {game.Name}:\n{ex.Message}", "Launch Game", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// Does nothing once the main window is gone. The tray icon is hidden only after the window is
    /// shown, restored from minimized and activated.
    /// </summary>
    public static void ShowFormFromTray()
    {
        var form = MainFrm.Instance;
        if (form == null || form.IsDisposed)
            return;

        form.Show();
        if (form.WindowState == FormWindowState.Minimized)
            form.WindowState = FormWindowState.Normal;
        form.Activate();
        if (form.sysTrayIcon != null)
            form.sysTrayIcon.Visible = false;
    }
}
