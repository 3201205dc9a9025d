/*
 * Holds one hardware health finding as read-only data: a category, a title, details text and a
 * severity that defaults to Warning when not set.
 */
namespace FenvaBex.Helpers;

/// <summary>
/// A scanned hardware health warning.
/// </summary>
public sealed class HardwareHealthWarning
{
    public string Category { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
    public string Details { get; init; } = string.Empty;
    public HardwareHealthSeverity Severity { get; init; } = HardwareHealthSeverity.Warning;
}
