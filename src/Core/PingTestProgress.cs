/*
 * Holds one snapshot of a ping test's progress and latency statistics as init-only values, fixed
 * once the object is created.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace FenvaBex.Core;

public sealed class PingTestProgress
{
    public int Completed { get; init; }
    public int Total { get; init; }
    public double AvgPingMs { get; init; }
    public double MinPingMs { get; init; }
    public double MaxPingMs { get; init; }
    public double JitterMs { get; init; }
    public double PacketLossPercent { get; init; }
    public int Sent { get; init; }
    public int Lost { get; init; }
    /// <summary>
    /// Stays "ICMP" unless an object initializer sets another mode.
    /// </summary>
    public string ProbeMode { get; init; } = "ICMP";
}
