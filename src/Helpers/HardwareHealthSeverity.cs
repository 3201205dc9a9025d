/*
 * Three ordered health levels, with Ok as the zero default.
 */
namespace FenvaBex.Helpers;

public enum HardwareHealthSeverity
{
    Ok,
    Info,
    Warning
}
