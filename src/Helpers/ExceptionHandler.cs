namespace FenvaBex.Helpers;

/// <summary>
/// Appends errors and messages to the program's log file. Never throws.
/// </summary>
public static class ExceptionHandler
{
    private static readonly object LogLock = new();

    public static string LogDirectory => Path.Combine(Core.AppSettings.DataDirectory, "Logs");

    public static string LogFilePath => Path.Combine(LogDirectory, "FenvaBex.log");

    public static void LogError(Exception ex) => Write($"[ERROR] {ex}");

    public static void LogMessage(string message) => Write(message);

    private static void Write(string text)
    {
        try
        {
            lock (LogLock)
            {
                Directory.CreateDirectory(LogDirectory);
                File.AppendAllText(LogFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {text}{Environment.NewLine}");
            }
        }
        catch
        {
            // Logging must never take the program down.
        }
    }
}
