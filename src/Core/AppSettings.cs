using System.Text.Json;
using FenvaBex.Helpers;
using FenvaBex.Models;

namespace FenvaBex.Core;

/// <summary>
/// The user's settings and game library, kept as one JSON file in the program's data folder.
/// </summary>
public sealed class AppSettings
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    public static string DataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FenvaBex");

    public static string SettingsFilePath => Path.Combine(DataDirectory, "settings.json");

    public static string PacksDirectory => Path.Combine(DataDirectory, "Packs");

    public static string BenchmarksDirectory => Path.Combine(DataDirectory, "Benchmarks");

    public static readonly string[] DefaultThrottledApps =
    {
        "Discord", "Spotify", "steamwebhelper", "EpicWebHelper", "OneDrive", "msedge", "chrome", "firefox", "Teams", "EADesktop"
    };

    // Declared after DefaultThrottledApps, which a new instance copies.
    public static AppSettings Current { get; private set; } = new();

    public List<GameProfile> Games { get; set; } = new();

    public string? ActiveGameId { get; set; }

    public string BackupsPath { get; set; } = Path.Combine(DataDirectory, "Backups");

    public bool CheckForUpdates { get; set; } = true;

    public string UpdateFeedUrl { get; set; } = "https://api.github.com/repos/sampledev/Quabetro-PC-Gaming-Optimizer/releases/latest";

    public bool StartAsAdmin { get; set; }

    public bool PCoresOnly { get; set; }

    public bool AutoPowerPlan { get; set; }

    public bool GameModeAndDisableDvr { get; set; }

    public bool DisableFSO { get; set; }

    public bool ThrottleBackgroundApps { get; set; }

    public List<string> ThrottledApps { get; set; } = new(DefaultThrottledApps);

    public bool AutoFlushEnabled { get; set; }

    public bool SmartFlushEnabled { get; set; }

    public int SmartFlushThresholdGB { get; set; } = 2;

    public int AutoFlushInterval { get; set; } = 30;

    public string AutoFlushUnit { get; set; } = "Minutes";

    public bool AutoFlushSfx { get; set; }

    public bool DisableNicPowerSaving { get; set; }

    public bool DisableDeliveryOptimization { get; set; }

    public string LastPingServer { get; set; } = "1.1.1.1";

    public bool FpsOverlayEnabled { get; set; }

    public bool FpsOverlayShow1PercentLow { get; set; } = true;

    public string FpsOverlayPosition { get; set; } = "Top Left";

    public int FpsOverlayOpacity { get; set; } = 80;

    public int FpsOverlayCustomX { get; set; }

    public int FpsOverlayCustomY { get; set; }

    /// <summary>
    /// A missing or unreadable file gives the defaults.
    /// </summary>
    public static void Load()
    {
        try
        {
            Current = JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(SettingsFilePath), JsonOptions) ?? new AppSettings();
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
            Current = new AppSettings();
        }
    }

    public static void Save()
    {
        try
        {
            Directory.CreateDirectory(DataDirectory);
            File.WriteAllText(SettingsFilePath, JsonSerializer.Serialize(Current, JsonOptions));
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
        }
    }

    /// <summary>
    /// "C:\Games\x.exe" and "x.exe" both give "x".
    /// </summary>
    public static string NormalizeProcessName(string name)
    {
        string trimmed = (name ?? string.Empty).Trim().Trim('"');
        int slash = trimmed.LastIndexOfAny(new[] { '\\', '/' });
        if (slash >= 0) trimmed = trimmed.Substring(slash + 1);
        return trimmed.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? trimmed.Substring(0, trimmed.Length - 4) : trimmed;
    }
}
