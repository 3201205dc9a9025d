/*
 * Writes engine variables and quality levels into an Unreal Engine game's Engine.ini and
 * GameUserSettings.ini. ApplyProfile checks the config folder and reads the GPU's VRAM once. It
 * uses that VRAM figure to size the texture pool and to pick some texture quality levels. It
 * builds one key/value dictionary per INI section and backs up each file before touching it. It
 * then hands the sections to MergeIniSections, which rewrites keys that already exist and adds the
 * missing ones. Preset names are compared exactly, so callers must pass strings from
 * AvailablePresets.
 */
using System.Globalization;
using FenvaBex.Helpers;
using FenvaBex.Models;

namespace FenvaBex.Core;

/// <summary>
/// Generic Unreal Engine optimization module.
/// Can be used by any UE4/UE5 title to write low-latency engine variables.
/// </summary>
public static class UnrealEngineModule
{
    /// <summary>
    /// A new array is built on each read. Each entry must match the literals in
    /// BuildEngineSystemSettings and BuildScalabilitySettings character for character, because
    /// those checks use == and a switch.
    /// </summary>
    public static string[] AvailablePresets => [
        "Performance (Max FPS)",
        "Balanced (Quality & Speed)",
        "Recommended (Optimized)",
        "Ultra (Maximum Visuals)",
        "Handheld/SteamDeck"
    ];

    /// <summary>
    /// Applies the selected Unreal Engine optimization profile to a game profile.
    /// Sizes the texture streaming pool from the detected VRAM.
    /// </summary>
    public static void ApplyProfile(GameProfile game)
    {
        // Both a blank path and a folder that does not exist throw here, before any file is read,
        // backed up or written.
        if (string.IsNullOrWhiteSpace(game.ConfigDirectory) || !Directory.Exists(game.ConfigDirectory))
        {
            throw new DirectoryNotFoundException("Unreal Engine Saved\\Config\\Windows directory not found. Please select the game's config folder first.");
        }

        // The same VRAM figure feeds both the pool size here and the sg.TextureQuality choices in
        // BuildScalabilitySettings.
        double vramGb = HardwareDetector.GetGpuVramInGB();
        int dynamicPoolSizeMb = CalculateTexturePoolSizeMb(vramGb);
        
        var engineSettings = BuildEngineSystemSettings(game.SelectedPreset, game.EnableLumen, game.EnableFog, dynamicPoolSizeMb);
        var inputSettings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "bEnableMouseSmoothing", "False" },
            { "bViewAccelerationEnabled", "False" }
        };

        string engineIniPath = Path.Combine(game.ConfigDirectory, "Engine.ini");
        // The backup is taken before the merge, so it holds the file as it was before this module
        // wrote to it.
        BackupFile(engineIniPath);
        MergeIniSections(engineIniPath, new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            { "SystemSettings", engineSettings },
            { "/Script/Engine.InputSettings", inputSettings }
        });

        var scalabilitySettings = BuildScalabilitySettings(game.SelectedPreset, game.EnableLumen, vramGb);
        var gameUserSettingsIniMain = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "bUseVSync", "False" },
            { "FullscreenMode", game.ScreenMode == 1 ? "0" : "1" },
            { "LastConfirmedFullscreenMode", game.ScreenMode == 1 ? "0" : "1" },
            { "FrameRateLimit", game.FpsLimit <= 0 ? "0.000000" : game.FpsLimit.ToString("0.000000", CultureInfo.InvariantCulture) }
        };

        string userSettingsIniPath = Path.Combine(game.ConfigDirectory, "GameUserSettings.ini");
        BackupFile(userSettingsIniPath);
        // The section name comes from the file's current text. Because of that, an existing
        // game-specific header is reused instead of a second section being added.
        string dynamicUserSettingsSectionName = FindGameUserSettingsSection(userSettingsIniPath);

        MergeIniSections(userSettingsIniPath, new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            { "ScalabilityGroups", scalabilitySettings },
            { dynamicUserSettingsSectionName, gameUserSettingsIniMain }
        });
    }

    /// <summary>
    /// Calculates the optimal Unreal Engine texture streaming pool size in MB based on available GPU VRAM.
    /// </summary>
    public static int CalculateTexturePoolSizeMb(double vramGb)
    {
        // Thresholds are checked from the top down and the first match wins. An 11.9 GB card fails
        // >= 12 and passes >= 10, giving 6144. Any value below 6, including zero or negative,
        // gives 2560.
        if (vramGb >= 20d) return 14336;
        if (vramGb >= 16d) return 11264;
        if (vramGb >= 12d) return 8192;
        if (vramGb >= 10d) return 6144;
        if (vramGb >= 8d)  return 5120;
        if (vramGb >= 6d)  return 3584;
        return 2560;
    }

    private static Dictionary<string, string> BuildEngineSystemSettings(string preset, bool enableLumen, bool enableFog, int poolSizeMb)
    {
        // These keys are written whatever the preset. Only the three interpolator and shadow-layer
        // keys depend on the Lumen toggle.
        var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "r.Streaming.PoolSize", poolSizeMb.ToString(CultureInfo.InvariantCulture) },
            { "r.Streaming.UseNewMetrics", "1" },
            { "r.Streaming.StressTest.ExtraAsyncLatency", "0" },
            { "r.PSOPrecaching", "1" },
            { "r.PSOPrecache.Components", "1" },
            { "r.PSOPrecache.Resources", "1" },
            { "fx.NiagaraAllowRuntimeScalabilityChanges", "1" },
            { "r.Occlusion.SingleRHIThreadStall", "1" },
            { "r.Shadow.DetectVertexShaderLayerAtRuntime", enableLumen ? "1" : "0" },
            { "D3D12.Bindless.ResourceDescriptorHeapSize", "100000" },
            { "D3D12.Bindless.SamplerDescriptorHeapSize", "2048" },
            { "r.Shaders.RemoveUnusedInterpolators", enableLumen ? "1" : "0" },
            { "r.D3D.RemoveUnusedInterpolators", enableLumen ? "1" : "0" },
            { "r.Shaders.Optimize", "1" },
            { "r.UseShaderCaching", "1" },
            { "r.Shaders.Validation", "0" },
            { "r.CookOutUnusedDetailModeComponents", "1" },
            { "r.DontLimitOnBattery", "1" },
            { "r.ShaderComplexity.CacheShaders", "1" },
            { "r.ShaderPipelineCache.ReportPSO", "0" },
            { "r.ShaderPipelineCache.LogPSO", "0" },
            { "r.AOAsyncBuildQueue", "1" },
            { "r.AsyncPipelineCompile", "1" },
            { "r.UseFastIntersect", "1" },
            { "r.UniformBufferPooling", "1" },
            { "r.Renderer.UseGPUInstancing", "1" },
            { "r.Bloom.AsyncCompute", "1" },
            { "r.ParallelRendering", "1" },
            { "r.ParallelShadows", "1" },
            { "r.ParallelVelocity", "1" },
            { "r.ParallelTranslucency", "1" },
            { "r.ParallelPhysicsScene", "1" },
            { "r.ParallelSceneCapture", "1" },
            { "r.ParallelMeshProcessing", "1" },
            { "p.Chaos.Spring.ISPC", "1" },
            { "p.Chaos.VisualDebuggerEnable", "0" },
            { "gc.CreateGCClusters", "1" },
            { "gc.AllowParallelGC", "1" },
            { "gc.AssetClustreringEnabled", "1" },
            { "vm.OptimizeVMByteCode", "1" },
            { "s.MaxIncomingRequestsToStall", "0" },
            { "s.MaxReadyRequestsToStallMB", "0" },
            { "s.MinBulkDataSizeForAsyncLoading", "1024" },
            { "r.RHICmdCollectRHIThreadStatsFromHighLevel", "0" },
            { "r.GPUCrashDebugging", "0" },
            { "r.GPUCrashDump", "0" },
            { "r.GPUCrashDebugging.Aftermath.Markers", "0" },
            { "r.GPUCrashDebugging.Aftermath.Callstack", "0" },
            { "r.GPUCrashDebugging.Aftermath.TrackAll", "0" },
            { "r.GPUCrash.DataDepth", "0" },
            { "r.GPUCrash.Collectionenable", "0" },
            { "r.D3D11.GPUCrashDebuggingMode", "0" },
            { "r.D3D12.GPUCrashDebuggingMode", "0" },
            { "r.ShaderLibrary.PrintExtendedStats", "0" },
            { "r.CompileShadersForDevelopment", "0" },
            { "r.ShaderDrawDebug", "0" },
            { "memory.logGenericPlatformMemoryStats", "0" },
            { "fx.ParticlePerfStats.Enabled", "False" },
            { "fx.EnableCircularAnimTrailDump", "0" },
        };

        // Fog needs both the toggle and one of three presets. With Performance, Handheld or an
        // unknown preset name it is always "0".
        bool isFogAllowed = enableFog && (preset == "Recommended (Optimized)" || preset == "Ultra (Maximum Visuals)" || preset == "Balanced (Quality & Speed)");
        settings["r.Fog"] = isFogAllowed ? "1" : "0";
        // Volumetric fog is narrower than r.Fog. Balanced with fog enabled gives r.Fog=1 but
        // r.VolumetricFog=0.
        settings["r.VolumetricFog"] = (enableFog && (preset == "Recommended (Optimized)" || preset == "Ultra (Maximum Visuals)")) ? "1" : "0";

        // These keys follow the Lumen toggle, so turning it on again lifts what an earlier apply set.
        settings["r.Lumen.DiffuseIndirect.Allow"] = enableLumen ? "1" : "0";
        settings["r.Lumen.Reflections.Allow"] = enableLumen ? "1" : "0";

        return settings;
    }

    private static Dictionary<string, string> BuildScalabilitySettings(string preset, bool enableLumen, double vramGb)
    {
        var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // Recommended shares its branch with default, so any preset string not listed gets the
        // Recommended levels.
        switch (preset)
        {
            case "Performance (Max FPS)":
                settings["sg.ViewDistanceQuality"] = "0";
                settings["sg.AntiAliasingQuality"] = "0";
                settings["sg.ShadowQuality"] = "0";
                // With Lumen on, global illumination stays at 1 even on this lowest preset.
                settings["sg.GlobalIlluminationQuality"] = enableLumen ? "1" : "0";
                settings["sg.ReflectionQuality"] = "0";
                settings["sg.PostProcessQuality"] = "0";
                // A card with 8 GB or more gets texture level 1, and smaller cards get 0.
                settings["sg.TextureQuality"] = vramGb >= 8d ? "1" : "0";
                settings["sg.EffectsQuality"] = "0";
                settings["sg.FoliageQuality"] = "0";
                settings["sg.ShadingQuality"] = "0";
                settings["sg.LandscapeQuality"] = "0";
                break;

            case "Balanced (Quality & Speed)":
                settings["sg.ViewDistanceQuality"] = "1";
                settings["sg.AntiAliasingQuality"] = "1";
                settings["sg.ShadowQuality"] = "1";
                settings["sg.GlobalIlluminationQuality"] = enableLumen ? "1" : "0";
                settings["sg.ReflectionQuality"] = "1";
                settings["sg.PostProcessQuality"] = "1";
                // Cards of 12 GB or more get texture level 2, and others get 1.
                settings["sg.TextureQuality"] = vramGb >= 12d ? "2" : "1";
                settings["sg.EffectsQuality"] = "1";
                settings["sg.FoliageQuality"] = "1";
                settings["sg.ShadingQuality"] = "1";
                settings["sg.LandscapeQuality"] = "1";
                break;

            case "Ultra (Maximum Visuals)":
                settings["sg.ViewDistanceQuality"] = "3";
                settings["sg.AntiAliasingQuality"] = "3";
                settings["sg.ShadowQuality"] = "3";
                settings["sg.GlobalIlluminationQuality"] = enableLumen ? "3" : "0";
                settings["sg.ReflectionQuality"] = "3";
                settings["sg.PostProcessQuality"] = "3";
                settings["sg.TextureQuality"] = "3";
                settings["sg.EffectsQuality"] = "3";
                settings["sg.FoliageQuality"] = "3";
                settings["sg.ShadingQuality"] = "3";
                settings["sg.LandscapeQuality"] = "3";
                break;

            case "Handheld/SteamDeck":
                settings["sg.ViewDistanceQuality"] = "1";
                settings["sg.AntiAliasingQuality"] = "1";
                settings["sg.ShadowQuality"] = "1";
                // Global illumination is always 0 here, whatever the Lumen toggle says, and
                // foliage is also 0.
                settings["sg.GlobalIlluminationQuality"] = "0";
                settings["sg.ReflectionQuality"] = "1";
                settings["sg.PostProcessQuality"] = "1";
                settings["sg.TextureQuality"] = "1";
                settings["sg.EffectsQuality"] = "1";
                settings["sg.FoliageQuality"] = "0";
                settings["sg.ShadingQuality"] = "1";
                settings["sg.LandscapeQuality"] = "1";
                break;

            case "Recommended (Optimized)":
            default:
                settings["sg.ViewDistanceQuality"] = "3";
                settings["sg.AntiAliasingQuality"] = "3";
                settings["sg.ShadowQuality"] = "2";
                settings["sg.GlobalIlluminationQuality"] = enableLumen ? "2" : "0";
                settings["sg.ReflectionQuality"] = "2";
                settings["sg.PostProcessQuality"] = "2";
                // The texture level jumps straight from 1 to 3 at 12 GB, with no step at 2.
                settings["sg.TextureQuality"] = vramGb < 12d ? "1" : "3";
                settings["sg.EffectsQuality"] = "2";
                settings["sg.FoliageQuality"] = "3";
                settings["sg.ShadingQuality"] = "2";
                settings["sg.LandscapeQuality"] = "3";
                break;
        }

        return settings;
    }

    /// <summary>
    /// Returns the first header whose trimmed text starts with "[/" and ends with
    /// "GameUserSettings]". Trim strips every leading and trailing bracket character. If the file
    /// is missing or has no such header, the default name below is used.
    /// </summary>
    private static string FindGameUserSettingsSection(string filePath)
    {
        if (File.Exists(filePath))
        {
            foreach (var line in File.ReadAllLines(filePath))
            {
                var trim = line.Trim();
                if (trim.StartsWith("[/") && trim.EndsWith("GameUserSettings]", StringComparison.OrdinalIgnoreCase))
                    return trim.Trim('[', ']');
            }
        }
        return "/Script/Engine.GameUserSettings";
    }

    /// <summary>
    /// Does nothing when the source file is absent. An existing .universal.bak is never replaced,
    /// so repeated applies keep the earliest copy.
    /// </summary>
    private static void BackupFile(string filePath)
    {
        if (!File.Exists(filePath)) return;
        var bkPath = filePath + ".universal.bak";
        if (!File.Exists(bkPath))
            File.Copy(filePath, bkPath, overwrite: false);
    }

    /// <summary>
    /// Loads the whole file, or starts from an empty list if it is missing. Each section is then
    /// handled in turn: it is either appended whole or merged key by key into the existing block,
    /// and the full text is written back in one go. Lines outside the named sections are kept as
    /// they are.
    /// </summary>
    public static void MergeIniSections(string filePath, Dictionary<string, Dictionary<string, string>> sectionsToWrite)
    {
        var lines = File.Exists(filePath) ? File.ReadAllLines(filePath).ToList() : [];

        foreach (var section in sectionsToWrite)
        {
            string sectionHeader = $"[{section.Key}]";
            // Header matching ignores case and surrounding whitespace. Only the first matching
            // header is used, so any later duplicate section is left untouched.
            int sectionIndex = lines.FindIndex(l => l.Trim().Equals(sectionHeader, StringComparison.OrdinalIgnoreCase));

            if (sectionIndex == -1)
            {
                // A blank line is added before a new section only when the file is non-empty and
                // its last line has text.
                if (lines.Count > 0 && !string.IsNullOrWhiteSpace(lines[^1])) lines.Add(string.Empty);
                lines.Add(sectionHeader);
                foreach (var kvp in section.Value) lines.Add($"{kvp.Key}={kvp.Value}");
                continue;
            }

            // When no later header follows, the section runs to the end of the file.
            int sectionEndIndex = lines.Count;
            for (int j = sectionIndex + 1; j < lines.Count; j++)
            {
                var trimmed = lines[j].Trim();
                if (trimmed.StartsWith("[") && trimmed.EndsWith("]")) { sectionEndIndex = j; break; }
            }

            // Working on a copy keeps the caller's dictionary intact. Keys are struck off as they
            // are found, so anything left over is truly missing.
            var remaining = new Dictionary<string, string>(section.Value, StringComparer.OrdinalIgnoreCase);
            for (int j = sectionIndex + 1; j < sectionEndIndex; j++)
            {
                var line = lines[j].Trim();
                var eq = line.IndexOf('=');
                // Lines starting with ';' are skipped as comments. The check eq > 0 also skips
                // lines that begin with '='.
                if (eq > 0 && !line.StartsWith(";"))
                {
                    var key = line[..eq].Trim();
                    if (remaining.TryGetValue(key, out var newValue))
                    {
                        // The line is rebuilt from the trimmed key, so "  r.Fog = 1" with a new
                        // value of 0 becomes "r.Fog=0".
                        lines[j] = $"{key}={newValue}";
                        // Removing the key means a second copy of it lower in the same section
                        // keeps its old value.
                        remaining.Remove(key);
                    }
                }
            }

            if (remaining.Count > 0)
            {
                int insertAt = sectionEndIndex;
                while (insertAt > sectionIndex + 1 && string.IsNullOrWhiteSpace(lines[insertAt - 1])) insertAt--;
                foreach (var kvp in remaining)
                {
                    // Each insert shifts later lines down, and insertAt++ keeps the new keys in
                    // enumeration order.
                    lines.Insert(insertAt, $"{kvp.Key}={kvp.Value}");
                    insertAt++;
                }
            }
        }

        var dir = Path.GetDirectoryName(filePath);
        // The parent folder is created if needed, so writing to a path whose folder is missing
        // does not fail on the directory.
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        // The whole file is rewritten from the in-memory list rather than patched in place.
        File.WriteAllLines(filePath, lines);
    }
}
