using System.Text.Json.Serialization;

namespace FenvaBex.Models;

/// <summary>
/// Determines the launcher/store ecosystem a game is registered under.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum GameLauncherSource
{
    /// <summary>
    /// Serialized by member name, so renaming a member breaks saved profiles.
    /// </summary>
    Manual,
    Steam,
    Epic,
    Gog,
    Xbox,
    BattleNet,
    EaApp
}

/// <summary>
/// Identifies the engine a game is built on.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum GameEngineType
{
    Generic,
    UnrealEngine,
    Unity,
    Source
}

/// <summary>
/// Per-game override of the global auto-optimize setting.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum AutoOptimizeOverride
{
    /// <summary>
    /// UseGlobal is the default value 0, so an unset override follows the global setting.
    /// </summary>
    UseGlobal,
    ForceOn,
    ForceOff
}
