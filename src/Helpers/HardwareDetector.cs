namespace FenvaBex.Helpers;

// PLACEHOLDER: replaced by the hardware helper's real implementation.
public static class HardwareDetector
{
    public static string GetCpuName() => throw new NotImplementedException();
    public static double GetCpuSpeedInGhz() => throw new NotImplementedException();
    public static string GetGpuName() => throw new NotImplementedException();
    public static double GetGpuVramInGB() => throw new NotImplementedException();
    public static string GetRamInfo() => throw new NotImplementedException();
    public static double GetTotalMemoryInGB() => throw new NotImplementedException();
    public static List<HardwareHealthWarning> RunHardwareHealthChecks() => throw new NotImplementedException();
}
