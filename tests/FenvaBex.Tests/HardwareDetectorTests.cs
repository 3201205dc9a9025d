/*
 * Seeds the registry, a list of display modes and an SMBIOS table file, and reads /proc/meminfo.
 * It then checks HardwareDetector's CPU, GPU and memory readings and the warnings from
 * RunHardwareHealthChecks. The memory checks read SMBIOS type 17 records built byte by byte. Each
 * case therefore sets the module count, the memory type code and the rated and configured speeds.
 */
using FenvaBex.Helpers;
using Microsoft.Win32;

namespace FenvaBex.Tests;

public class HardwareDetectorTests
{
    [Fact]
    public void HardwareInfoAndHealthChecks_ComeFromRegistryAndWindows()
    {
        using (var cpu = Registry.LocalMachine.CreateSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
        {
            // Trailing spaces in the name are expected to be trimmed, and ~MHz 3593 becomes 3593 /
            // 1000 = 3.59 GHz.
            cpu.SetValue("ProcessorNameString", "Test CPU 9000   ");
            cpu.SetValue("~MHz", 3593, RegistryValueKind.DWord);
        }
        using (var adapters = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}"))
        {
            // The basic adapter in 0000 is expected to be passed over in favour of the card in
            // 0001.
            using (var basic = adapters.CreateSubKey("0000"))
                basic.SetValue("DriverDesc", "Microsoft Basic Display Adapter");
            using var card = adapters.CreateSubKey("0001");
            card.SetValue("DriverDesc", "NVIDIA GeForce RTX 4070");
            // 12L << 30 bytes is 12 × 1,073,741,824, reported as 12 GB.
            card.SetValue("HardwareInformation.qwMemorySize", 12L << 30, RegistryValueKind.QWord);
        }
        using (var power = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Power\User\PowerSchemes"))
            power.SetValue("ActivePowerScheme", "a1841308-3541-4fab-bc81-f71556f20b4a");
        // The first mode is the current one; 240 Hz exists only at another resolution.
        Environment.SetEnvironmentVariable("USER32_DISPLAY_MODES", "2560x1440@60,1920x1080@240,2560x1440@165");
        UseSmbiosTable(MemoryDevice(0x1A, 3200, 3200), MemoryDevice(0x1A, 3200, 3200), MemoryDevice(0x1A, 0, 0, installed: false));
        // MemTotal in /proc/meminfo is in kB; dividing by 1024 twice and rounding gives the GB the
        // detector must report.
        double memTotalKb = double.Parse(File.ReadLines("/proc/meminfo").First().Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]);

        Assert.Equal("Test CPU 9000", HardwareDetector.GetCpuName());
        Assert.Equal(3.59, HardwareDetector.GetCpuSpeedInGhz());
        Assert.Equal("NVIDIA GeForce RTX 4070", HardwareDetector.GetGpuName());
        Assert.Equal(12, HardwareDetector.GetGpuVramInGB());
        Assert.Equal("DDR4 3200 MT/s", HardwareDetector.GetRamInfo());
        Assert.Equal(Math.Round(memTotalKb / 1024 / 1024), HardwareDetector.GetTotalMemoryInGB());
        var warnings = HardwareDetector.RunHardwareHealthChecks();
        // With 60 Hz current at 2560x1440, the advice names 165 Hz, the best rate at that
        // resolution, not the 240 Hz mode at 1920x1080.
        Assert.Equal("Monitor at 60 Hz (supports 165 Hz)", Assert.Single(warnings, w => w.Category == "Display").Title);
        Assert.Single(warnings, w => w.Category == "Power");
        // Two matching installed modules at their rated speed raise no RAM warning; the third slot
        // is marked empty.
        Assert.DoesNotContain(warnings, w => w.Category == "RAM");
    }

    [Theory]
    [InlineData(1, 0x1A, 3600, 3600, "RAM running in single channel", HardwareHealthSeverity.Warning)]
    [InlineData(2, 0x1A, 3200, 2133, "RAM below rated speed (2133 of 3200 MT/s)", HardwareHealthSeverity.Warning)]
    [InlineData(2, 0x22, 4800, 4800, "RAM at JEDEC default speed (4800 MT/s)", HardwareHealthSeverity.Info)]
    public void MemoryCheck_FlagsSingleChannelAndSpeedBelowXmp(int modules, byte type, ushort rated, ushort configured, string title, HardwareHealthSeverity severity)
    {
        // Repeating one record gives one or two identical modules.
        UseSmbiosTable(Enumerable.Repeat(MemoryDevice(type, rated, configured), modules).ToArray());

        var warning = Assert.Single(HardwareDetector.RunHardwareHealthChecks(), w => w.Category == "RAM");

        Assert.Equal((title, severity), (warning.Title, warning.Severity));
    }

    /// <summary>An SMBIOS type 17 structure (2.7 layout, 8 GB) with its locator string.</summary>
    private static byte[] MemoryDevice(byte type, ushort rated, ushort configured, bool installed = true)
    {
        // 0x22 is both the array size and the structure length byte at offset 1.
        var device = new byte[0x22];
        device[0] = 17;
        device[1] = 0x22;
        // Offset 0x0C holds the size in MB as a little-endian word; setting only its high byte to
        // 0x20 gives 0x2000 = 8192 MB, and 0 marks an empty slot.
        device[0x0D] = installed ? (byte)0x20 : (byte)0;
        // Offset 0x10 is the locator's string index, 1 meaning the first string after the
        // structure.
        device[0x10] = 1;
        device[0x12] = type;
        BitConverter.GetBytes(rated).CopyTo(device, 0x15);
        BitConverter.GetBytes(configured).CopyTo(device, 0x20);
        // The strings follow the formatted area; the double null ends the string set.
        return [.. device, .. "DIMM_A1\0\0"u8.ToArray()];
    }

    private static void UseSmbiosTable(params byte[][] structures)
    {
        string path = Path.Combine(TestEnvironment.NewFolder("smbios"), "DMI");
        // Type 127 with length 4 is the end-of-table record, followed by its own double null.
        File.WriteAllBytes(path, [.. structures.SelectMany(s => s), 127, 4, 0, 0, 0, 0]);
        // The table path is handed over through KERNEL32_SMBIOS_TABLE, so each test reads its own
        // file.
        Environment.SetEnvironmentVariable("KERNEL32_SMBIOS_TABLE", path);
    }
}
