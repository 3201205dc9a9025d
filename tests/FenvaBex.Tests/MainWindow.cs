using FenvaBex.Core;

namespace FenvaBex.Tests;

/// <summary>
/// Starts the main window as the program does (settings file, then MainFrm) and runs a script in it.
/// </summary>
internal static class MainWindow
{
    /// <summary>
    /// Saves the given settings as the program's settings file (update checks go to a closed loopback
    /// port unless the test names a feed), then shows MainFrm and runs the script once it is on screen.
    /// Each window that opens meanwhile goes to the next of the modals.
    /// </summary>
    public static void Run(Action<AppSettings>? seed, Action<MainFrm> script, params Action<Form>[] modals) => Ui.Run(() =>
    {
        AppSettings.Load();
        AppSettings.Current.UpdateFeedUrl = "http://127.0.0.1:9/releases/latest";
        AppSettings.Current.LastPingServer = "127.0.0.1";
        AppSettings.Current.FpsOverlayEnabled = false;
        seed?.Invoke(AppSettings.Current);
        AppSettings.Save();
        Optimizer.RestoreAllRuntimeStates();

        using var frm = new MainFrm();
        Ui.Show(frm, () => script(frm), modals);
        Optimizer.RestoreAllRuntimeStates();
    });

    /// <summary>Waits, pumping the window's messages, until the condition holds or the time runs out.</summary>
    public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
    {
        var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
        while (!condition())
        {
            if (DateTime.UtcNow > until) return false;
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return true;
    }
}
