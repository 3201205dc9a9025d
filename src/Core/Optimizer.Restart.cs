namespace FenvaBex.Core;

public static partial class Optimizer
{
    /// <summary>
    /// Starts an elevated copy with the same arguments (Program's own restart) and exits this one,
    /// unless the user declined the UAC prompt.
    /// </summary>
    public static void RestartAsAdministrator()
    {
        if (Program.TryRestartAsAdministrator(Environment.GetCommandLineArgs().Skip(1).ToArray()))
            Application.Exit();
    }
}
