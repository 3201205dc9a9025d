/*
 * Holds one user-defined game profile as a settable data object, with defaults for new profiles.
 * It derives two values: the process name, taken from the executable name, and whether monitoring
 * is off or any per-profile override is set. ResolveAutoOptimize turns an override into an
 * effective on or off, falling back to a global value.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using System.Windows.Forms;

namespace FenvaBex.Models;

/// <summary>
/// Represents a custom game profile created and managed by the user.
/// </summary>
public sealed class GameProfile {
    /// <summary>
    /// Format "N" gives each new profile 32 hex digits with no hyphens.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString("N");

    public string Name { get; set; } = string.Empty;

    public string ExecutableName { get; set; } = string.Empty;

    public string ExecutablePath { get; set; } = string.Empty;

    public string LaunchExecutablePath { get; set; } = string.Empty;

    public string InstallDirectory { get; set; } = string.Empty;

    public string ConfigDirectory { get; set; } = string.Empty;

    public string LaunchArguments { get; set; } = string.Empty;

    public GameLauncherSource Launcher { get; set; }

    public GameEngineType Engine { get; set; }

    public string? JsonPackId { get; set; }

    public bool MonitorGame { get; set; } = true;

    public bool HighPriorityIfeo { get; set; } = true;

    public bool HighPerfGpuBinding { get; set; } = true;

    public AutoOptimizeOverride PCoresOverride { get; set; }

    public AutoOptimizeOverride AutoPowerPlanOverride { get; set; }

    public AutoOptimizeOverride ThrottleAppsOverride { get; set; }

    public string SelectedPreset { get; set; } = "Recommended (Optimized)";

    public bool QosDscpEnabled { get; set; } = false;

    public bool EnableFog { get; set; } = false;

    public bool EnableLumen { get; set; } = true;

    public int MenuFpsLimit { get; set; } = 60;

    public int FpsLimit { get; set; } = 0;

    public int ScreenMode { get; set; } = 1;

    /// <summary>
    /// A blank name yields an empty string; otherwise "game.exe" yields "game".
    /// </summary>
    public string ProcessNameWithoutExtension => string.IsNullOrWhiteSpace(ExecutableName)
        ? string.Empty 
        : Path.GetFileNameWithoutExtension(ExecutableName);

    /// <summary>
    /// Any override other than the enum's default value counts, as does monitoring being switched
    /// off.
    /// </summary>
    public bool HasCustomAutoOptimizes => !MonitorGame || 
        PCoresOverride != default || 
        AutoPowerPlanOverride != default || 
        ThrottleAppsOverride != default;

    /// <summary>
    /// ForceOn and ForceOff win over the global value. Any other value passes it through, so
    /// (ForceOff, true) gives false.
    /// </summary>
    public static bool ResolveAutoOptimize(AutoOptimizeOverride rule, bool globalValue) {
        return rule switch {
            AutoOptimizeOverride.ForceOn => true,
            AutoOptimizeOverride.ForceOff => false,
            _ => globalValue
        };
    }

    public override string ToString() => $"{Name} [{Engine}]";
}
