using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace FenvaBex.Helpers;

/// <summary>
/// Reads the CPU, GPU and RAM from the registry and the Windows API, and runs the hardware health checks.
/// Never throws: an unreadable value is "Unknown" or 0 and is logged. Values found once are cached, since
/// the hardware does not change while the program runs; the health checks read afresh on every scan.
/// </summary>
public static class HardwareDetector
{
    private const double BytesPerGB = 1024.0 * 1024 * 1024;
    private const string DisplayAdapterClassKey = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}";
    private const string PowerSaverScheme = "a1841308-3541-4fab-bc81-f71556f20b4a";
    private const double MinSystemDriveFreeGB = 20;
    private const byte Ddr4 = 0x1A, Ddr5 = 0x22;

    private static (string Name, double Ghz)? _cpu;
    private static (string Name, double VramGB)? _gpu;
    private static string? _ramInfo;
    private static double _totalMemoryGB;

    public static string GetCpuName() => ReadCpu().Name;

    /// <summary>The nominal clock in GHz, rounded to two decimals (e.g. 3.6).</summary>
    public static double GetCpuSpeedInGhz() => ReadCpu().Ghz;

    public static string GetGpuName() => ReadGpu().Name;

    public static double GetGpuVramInGB() => ReadGpu().VramGB;

    /// <summary>Memory type and speed from SMBIOS, e.g. "DDR4 3200 MT/s".</summary>
    public static string GetRamInfo()
    {
        if (_ramInfo != null)
            return _ramInfo;
        try
        {
            if (ReadMemoryModules() is [var m, ..])
                return _ramInfo = m.Configured > 0 ? $"{MemoryTypeName(m.Type)} {m.Configured} MT/s" : MemoryTypeName(m.Type);
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
        }
        return "Unknown";
    }

    /// <summary>
    /// Whole gigabytes: firmware and integrated graphics reserve a little, so a 16 GB machine reports about
    /// 15.8 GB, and the callers' thresholds (8, 16, 32 GB) mean the installed size.
    /// </summary>
    public static double GetTotalMemoryInGB()
    {
        if (_totalMemoryGB > 0)
            return _totalMemoryGB;
        try
        {
            var status = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf<MEMORYSTATUSEX>() };
            if (GlobalMemoryStatusEx(ref status))
                return _totalMemoryGB = Math.Round(status.ullTotalPhys / BytesPerGB);
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
        }
        return 0;
    }

    /// <summary>
    /// Free physical memory now (Windows counts the standby list as available); -1 when unreadable.
    /// </summary>
    public static double GetAvailableMemoryInGB()
    {
        try
        {
            var status = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf<MEMORYSTATUSEX>() };
            if (GlobalMemoryStatusEx(ref status))
                return status.ullAvailPhys / BytesPerGB;
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
        }
        return -1;
    }

    /// <summary>
    /// Display refresh rate, RAM XMP/DOCP/EXPO speed and channels, Power Saver plan, and system drive free
    /// space. Each check stands alone: one that fails is logged and the others still run.
    /// </summary>
    public static List<HardwareHealthWarning> RunHardwareHealthChecks()
    {
        var warnings = new List<HardwareHealthWarning>();
        foreach (Action<List<HardwareHealthWarning>> check in new Action<List<HardwareHealthWarning>>[] { CheckRefreshRate, CheckMemory, CheckPowerPlan, CheckSystemDrive })
        {
            try
            {
                check(warnings);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogError(ex);
            }
        }
        return warnings;
    }

    private static (string Name, double Ghz) ReadCpu()
    {
        if (_cpu is { } cpu)
            return cpu;
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0");
            // Windows pads ProcessorNameString with spaces; ~MHz is the nominal clock.
            if (key?.GetValue("ProcessorNameString") is string name && name.Trim().Length > 0)
                return (_cpu = (name.Trim(), Math.Round((key.GetValue("~MHz") is int mhz ? mhz : 0) / 1000.0, 2))).Value;
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
        }
        return ("Unknown", 0);
    }

    /// <summary>
    /// Of the display adapters (class keys 0000, 0001, ...), the one with the most memory: the discrete card
    /// over the integrated one or the Basic Display Adapter.
    /// </summary>
    private static (string Name, double VramGB) ReadGpu()
    {
        if (_gpu is { } gpu)
            return gpu;
        (string Name, double VramGB)? best = null;
        try
        {
            using var adapters = Registry.LocalMachine.OpenSubKey(DisplayAdapterClassKey);
            foreach (string sub in adapters?.GetSubKeyNames() ?? [])
            {
                // Skips "Configuration" and "Properties" (the latter is not readable on Windows).
                if (sub.Length != 4 || !sub.All(char.IsDigit))
                    continue;
                using var key = adapters!.OpenSubKey(sub);
                if (key?.GetValue("DriverDesc") is not string desc)
                    continue;
                // qwMemorySize (QWORD) holds sizes over 4 GB; older drivers only write MemorySize (DWORD or 4 bytes).
                double vram = (key.GetValue("HardwareInformation.qwMemorySize") ?? key.GetValue("HardwareInformation.MemorySize")) switch
                {
                    long q => (double)q,
                    int d => (uint)d,
                    byte[] { Length: >= 8 } b => BitConverter.ToUInt64(b, 0),
                    byte[] { Length: >= 4 } b => BitConverter.ToUInt32(b, 0),
                    _ => 0
                } / BytesPerGB;
                if (best == null || vram > best.Value.VramGB)
                    best = (desc.Trim(), vram);
            }
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
        }
        return (_gpu = best) ?? ("Unknown", 0);
    }

    /// <summary>
    /// The installed memory devices (SMBIOS type 17 with a size) from the raw SMBIOS table, or null when
    /// Windows gives no table. Configured is the speed the modules run at, Rated the speed they report.
    /// </summary>
    private static List<(byte Type, int Rated, int Configured)>? ReadMemoryModules()
    {
        const uint Rsmb = 0x52534D42; // 'RSMB'
        uint size = GetSystemFirmwareTable(Rsmb, 0, null, 0);
        if (size <= 8)
            return null;
        var table = new byte[size];
        if (GetSystemFirmwareTable(Rsmb, 0, table, size) != size)
            return null;
        // RawSMBIOSData: 4 bytes of version, a DWORD length, then the structures.
        int end = (int)Math.Min(size, 8 + BitConverter.ToUInt32(table, 4));
        var modules = new List<(byte, int, int)>();
        for (int i = 8; i + 4 <= end;)
        {
            byte type = table[i], length = table[i + 1];
            if (type == 127 || length < 4 || i + length > end)
                break;
            if (type == 17 && length >= 0x17 && BitConverter.ToUInt16(table, i + 0x0C) != 0)
            {
                int rated = BitConverter.ToUInt16(table, i + 0x15);
                int configured = length >= 0x22 ? BitConverter.ToUInt16(table, i + 0x20) : 0;
                modules.Add((table[i + 0x12], rated, configured > 0 ? configured : rated));
            }
            // The formatted area is followed by its strings, which end with two zero bytes.
            int j = i + length;
            while (j + 1 < end && (table[j] != 0 || table[j + 1] != 0))
                j++;
            i = j + 2;
        }
        return modules;
    }

    private static string MemoryTypeName(byte type) => type switch
    {
        0x12 => "DDR", 0x13 => "DDR2", 0x18 => "DDR3", Ddr4 => "DDR4", Ddr5 => "DDR5",
        0x1B => "LPDDR", 0x1C => "LPDDR2", 0x1D => "LPDDR3", 0x1E => "LPDDR4", 0x23 => "LPDDR5",
        _ => "RAM"
    };

    /// <summary>Compares the current refresh rate with the highest one of the current resolution.</summary>
    private static void CheckRefreshRate(List<HardwareHealthWarning> warnings)
    {
        var current = new DEVMODE { dmSize = DevModeSize };
        if (!EnumDisplaySettingsW(null, ENUM_CURRENT_SETTINGS, ref current))
            return;
        int max = current.dmDisplayFrequency;
        var mode = new DEVMODE { dmSize = DevModeSize };
        for (int i = 0; EnumDisplaySettingsW(null, i, ref mode); i++)
        {
            if (mode.dmPelsWidth == current.dmPelsWidth && mode.dmPelsHeight == current.dmPelsHeight)
                max = Math.Max(max, mode.dmDisplayFrequency);
        }
        if (max > current.dmDisplayFrequency)
        {
            warnings.Add(new HardwareHealthWarning
            {
                Category = "Display",
                Title = $"Monitor at {current.dmDisplayFrequency} Hz (supports {max} Hz)",
                Details = $"Your {current.dmPelsWidth}x{current.dmPelsHeight} display runs at {current.dmDisplayFrequency} Hz but supports {max} Hz. Select {max} Hz in Settings > System > Display > Advanced display."
            });
        }
    }

    private static void CheckMemory(List<HardwareHealthWarning> warnings)
    {
        if (ReadMemoryModules() is not [var m, ..] modules)
            return;
        if (modules.Count == 1)
        {
            warnings.Add(new HardwareHealthWarning
            {
                Category = "RAM",
                Title = "RAM running in single channel",
                Details = "Only one memory module is installed. Two matched modules run in dual channel and double the memory bandwidth, which lifts minimum FPS in CPU-heavy games."
            });
        }
        string type = MemoryTypeName(m.Type);
        if (m.Configured < m.Rated)
        {
            warnings.Add(new HardwareHealthWarning
            {
                Category = "RAM",
                Title = $"RAM below rated speed ({m.Configured} of {m.Rated} MT/s)",
                Details = $"Your {type} is rated for {m.Rated} MT/s but runs at {m.Configured} MT/s. Enable XMP (Intel), DOCP (ASUS) or EXPO (AMD) in the BIOS."
            });
        }
        // Kits rated faster still report the JEDEC base speed until XMP/DOCP/EXPO is enabled.
        else if (m.Configured > 0 && ((m.Type == Ddr4 && m.Configured <= 2666) || (m.Type == Ddr5 && m.Configured <= 4800)))
        {
            warnings.Add(new HardwareHealthWarning
            {
                Category = "RAM",
                Title = $"RAM at JEDEC default speed ({m.Configured} MT/s)",
                Details = $"{m.Configured} MT/s is a JEDEC default for {type}. If your kit is rated faster, enable XMP (Intel), DOCP (ASUS) or EXPO (AMD) in the BIOS.",
                Severity = HardwareHealthSeverity.Info
            });
        }
    }

    private static void CheckPowerPlan(List<HardwareHealthWarning> warnings)
    {
        using var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Power\User\PowerSchemes");
        if (string.Equals(key?.GetValue("ActivePowerScheme") as string, PowerSaverScheme, StringComparison.OrdinalIgnoreCase))
        {
            warnings.Add(new HardwareHealthWarning
            {
                Category = "Power",
                Title = "Power Saver plan is active",
                Details = "Power Saver holds the CPU at low clocks. Switch to Balanced or High performance in Control Panel > Power Options."
            });
        }
    }

    private static void CheckSystemDrive(List<HardwareHealthWarning> warnings)
    {
        // Environment.SystemDirectory is C:\Windows\system32 on Windows; Mono leaves it empty and has one drive, "/".
        string systemDir = Environment.SystemDirectory;
        var drive = new DriveInfo(string.IsNullOrEmpty(systemDir) ? "/" : Path.GetPathRoot(systemDir));
        double freeGB = drive.AvailableFreeSpace / BytesPerGB;
        if (freeGB < MinSystemDriveFreeGB)
        {
            warnings.Add(new HardwareHealthWarning
            {
                Category = "Storage",
                Title = $"Low space on system drive {drive.Name} ({freeGB:F1} GB free)",
                Details = $"Windows grows the pagefile and GPU drivers keep shader caches on the system drive. With under {MinSystemDriveFreeGB} GB free, games can stutter or crash; free up space."
            });
        }
    }

    private const int ENUM_CURRENT_SETTINGS = -1;
    private const short DevModeSize = 220;

    /// <summary>DEVMODEW, with only the fields read here.</summary>
    [StructLayout(LayoutKind.Explicit, Size = DevModeSize)]
    private struct DEVMODE
    {
        [FieldOffset(68)] public short dmSize;
        [FieldOffset(172)] public int dmPelsWidth;
        [FieldOffset(176)] public int dmPelsHeight;
        [FieldOffset(184)] public int dmDisplayFrequency;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct MEMORYSTATUSEX
    {
        public uint dwLength;
        public uint dwMemoryLoad;
        public ulong ullTotalPhys;
        public ulong ullAvailPhys;
        public ulong ullTotalPageFile;
        public ulong ullAvailPageFile;
        public ulong ullTotalVirtual;
        public ulong ullAvailVirtual;
        public ulong ullAvailExtendedVirtual;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern bool EnumDisplaySettingsW(string? deviceName, int modeNum, ref DEVMODE devMode);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX buffer);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern uint GetSystemFirmwareTable(uint providerSignature, uint tableId, byte[]? buffer, uint bufferSize);
}
