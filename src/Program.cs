/*
 * Starts the app by initializing WinForms and loading settings. When settings ask for admin rights
 * and the process lacks them, it relaunches itself through the shell's runas verb and exits.
 * Otherwise, or if that relaunch fails, it runs MainFrm in this process. Passing --no-elevate on
 * the command line skips the attempt.
 */
using FenvaBex.Core;
using FenvaBex.Helpers;
using System.ComponentModel;
using System.Diagnostics;

namespace FenvaBex
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            ApplicationConfiguration.Initialize();
            AppSettings.Load();

            bool skipElevation = Array.Exists(args, a => a.Equals("--no-elevate", StringComparison.OrdinalIgnoreCase));
            if (AppSettings.Current.StartAsAdmin && !skipElevation && !Optimizer.IsAdministrator())
            {
                // On success the elevated copy is already running, so this instance returns
                // without showing any form.
                if (TryRestartAsAdministrator(args))
                    return;
            }

            Application.Run(new MainFrm());
        }

        internal static bool TryRestartAsAdministrator(string[] args)
        {
            try
            {
                string exePath = !string.IsNullOrWhiteSpace(Environment.ProcessPath)
                    ? Environment.ProcessPath!
                    : Application.ExecutablePath;

                var psi = new ProcessStartInfo
                {
                    FileName = exePath,
                    WorkingDirectory = AppContext.BaseDirectory,
                    UseShellExecute = true,
                    Verb = "runas"
                };

                // Arguments containing a space are quoted, so [a, b c] becomes: a "b c".
                if (args.Length > 0)
                    psi.Arguments = string.Join(" ", Array.ConvertAll(args, a => a.Contains(' ') ? $"\"{a}\"" : a));

                Process.Start(psi);
                return true;
            }
            catch (Win32Exception ex) when (ex.NativeErrorCode == 1223)
            {
                // Error 1223 means the user declined the UAC prompt, so it is logged as a message
                // rather than an error.
                ExceptionHandler.LogMessage("[Startup] UAC prompt canceled by user, continued in standard mode.");
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogError(ex);
                return false;
            }
        }
    }
}
