namespace FenvaBex.Core;

/// <summary>
/// A JSON profile pack: the config file a game reads, and the settings written to it.
/// </summary>
public sealed class GameProfilePack
{
    public string PackId { get; set; } = string.Empty;

    public string GameName { get; set; } = string.Empty;

    public string MatchExecutable { get; set; } = string.Empty;

    public string ConfigFormat { get; set; } = "SpaceDelimited";

    public string IniSection { get; set; } = string.Empty;

    public string RelativeConfigPath { get; set; } = string.Empty;

    public Dictionary<string, string> UniversalSettings { get; set; } = new();

    public Dictionary<string, Dictionary<string, string>> Presets { get; set; } = new();
}
