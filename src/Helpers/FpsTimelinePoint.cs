/*
 * Immutable FPS sample: average and 1% low at an elapsed second.
 */
namespace FenvaBex.Helpers;

public sealed class FpsTimelinePoint
{
    public int ElapsedSeconds { get; init; }
    public double AvgFps { get; init; }
    public double OnePercentLowFps { get; init; }
}
