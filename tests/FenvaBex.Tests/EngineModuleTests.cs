/*
 * Drives Optimizer.ApplyGameConfigPreset with a GameProfile of each engine type and checks the
 * files, launch arguments and saved settings it leaves behind. Each case builds its own folder
 * with TestEnvironment.NewFolder and seeds the config files a real install would have. It then
 * applies the preset and reads the results back. It often uses
 * JsonProfilePackManager.ParseConfigFile for this, so keys are checked within their section rather
 * than found anywhere in the raw text.
 */
using FenvaBex.Core;
using FenvaBex.Helpers;
using FenvaBex.Models;

namespace FenvaBex.Tests;

/// <summary>
/// The engine presets, each reached the way the Game Profiles page applies them.
/// </summary>
public class EngineModuleTests
{
    [Fact]
    public void Unreal_WritesEngineAndUserSettingsIni()
    {
        string cfg = TestEnvironment.NewFolder("ue-config");
        // The seeded section and bUseVSync=True let the test see the preset edit an existing file,
        // turning VSync to False inside the same section.
        File.WriteAllText(Path.Combine(cfg, "GameUserSettings.ini"), "[/Script/Foo.FooGameUserSettings]\nbUseVSync=True\n");
        var game = new GameProfile { Engine = GameEngineType.UnrealEngine, ExecutableName = "Foo-Win64-Shipping.exe", ConfigDirectory = cfg, FpsLimit = 144, ScreenMode = 1, EnableLumen = false };

        Optimizer.ApplyGameConfigPreset(game);
        Assert.Equal("0", JsonProfilePackManager.ParseConfigFile(Path.Combine(cfg, "Engine.ini"), "Ini", "SystemSettings")["r.Lumen.Reflections.Allow"]);
        // Applying once with Lumen off and again with it on checks that the second apply
        // overwrites the Lumen keys already in Engine.ini rather than keeping the first values.
        game.EnableLumen = true;
        Optimizer.ApplyGameConfigPreset(game);

        string engine = File.ReadAllText(Path.Combine(cfg, "Engine.ini"));
        var system = JsonProfilePackManager.ParseConfigFile(Path.Combine(cfg, "Engine.ini"), "Ini", "SystemSettings");
        Assert.Equal(("1", "1"), (system["r.Lumen.DiffuseIndirect.Allow"], system["r.Lumen.Reflections.Allow"]));
        Assert.Contains("[SystemSettings]", engine);
        // The expected pool size is computed from the VRAM the detector reports, so this check
        // holds whatever the machine's card.
        Assert.Contains("r.Streaming.PoolSize=" + UnrealEngineModule.CalculateTexturePoolSizeMb(HardwareDetector.GetGpuVramInGB()), engine);
        // An FpsLimit of 144 is expected back in the float form 144.000000.
        var user = JsonProfilePackManager.ParseConfigFile(Path.Combine(cfg, "GameUserSettings.ini"), "Ini", "/Script/Foo.FooGameUserSettings");
        Assert.Equal("False", user["bUseVSync"]);
        Assert.Equal("144.000000", user["FrameRateLimit"]);
    }

    [Fact]
    public void Unity_TunesBootConfigAndLaunchArguments()
    {
        string dir = TestEnvironment.NewFolder("unity");
        // The folder name Runner_Data matches ExecutableName Runner.exe with _Data in place of
        // .exe, and boot.config is expected there.
        Directory.CreateDirectory(Path.Combine(dir, "Runner_Data"));
        File.WriteAllText(Path.Combine(dir, "Runner_Data", "boot.config"), "gfx-enable-gfx-jobs=0\nkeep-me=1\n");
        var game = new GameProfile { Engine = GameEngineType.Unity, InstallDirectory = dir, ExecutableName = "Runner.exe", SelectedPreset = "Performance (Max FPS)", ScreenMode = 0 };

        string message = Optimizer.ApplyGameConfigPreset(game);

        string boot = File.ReadAllText(Path.Combine(dir, "Runner_Data", "boot.config"));
        // The seeded gfx-enable-gfx-jobs=0 must come back as 1 while the unrelated keep-me line
        // survives, and the original file is kept as boot.config.universal.bak.
        Assert.Contains("gfx-enable-gfx-jobs=1", boot);
        Assert.Contains("gc-max-time-slice=2", boot);
        Assert.Contains("keep-me=1", boot);
        Assert.True(File.Exists(Path.Combine(dir, "Runner_Data", "boot.config.universal.bak")));
        Assert.Equal("-popupwindow -screen-fullscreen 1", game.LaunchArguments);
        Assert.StartsWith("Applied Unity Engine preset", message);
    }

    [Fact]
    public void Source_WritesAutoexecBlockOnceAndSavesTheProfile()
    {
        // Loading first gives AppSettings.Current a game list to add the profile to, so the
        // preset's save has this game to write.
        AppSettings.Load();
        string dir = TestEnvironment.NewFolder("source");
        Directory.CreateDirectory(Path.Combine(dir, "bin"));
        File.WriteAllText(Path.Combine(dir, "bin", "tier0.dll"), "");
        Directory.CreateDirectory(Path.Combine(dir, "tf", "cfg"));
        File.WriteAllText(Path.Combine(dir, "tf", "cfg", "autoexec.cfg"), "bind x kill\n");
        var game = new GameProfile { Name = "Fortress", Engine = GameEngineType.Source, InstallDirectory = dir, FpsLimit = 240, LaunchArguments = "-windowed -high" };
        AppSettings.Current.Games.Add(game);

        Optimizer.ApplyGameConfigPreset(game);
        // Applying twice and then finding the start marker exactly once shows the block is
        // replaced on the second run, not appended again, while the user's own bind line is kept.
        Optimizer.ApplyGameConfigPreset(game);

        string autoexec = File.ReadAllText(Path.Combine(dir, "tf", "cfg", "autoexec.cfg"));
        Assert.Contains("bind x kill", autoexec);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(autoexec, ">>> FENVABEX START").Cast<object>());
        Assert.Contains("fps_max \"240\"", autoexec);
        Assert.Equal(Path.Combine(dir, "tf", "cfg"), game.ConfigDirectory);
        // Reloading and looking the game up by Id reads the saved copy, proving that -windowed was
        // swapped for -fullscreen and -high kept on disk and not only in memory.
        AppSettings.Load();
        var saved = AppSettings.Current.Games.Single(g => g.Id == game.Id);
        Assert.Contains("-fullscreen", saved.LaunchArguments);
        Assert.DoesNotContain("-windowed", saved.LaunchArguments);
        Assert.Contains("-high", saved.LaunchArguments);
    }

    [Fact]
    public void GenericGame_GetsSystemOptimizationsOnly()
    {
        // A profile with only an executable name keeps the default engine, for which the preset
        // reports system optimizations alone.
        Assert.Equal("System Optimizations Only", Optimizer.ApplyGameConfigPreset(new GameProfile { ExecutableName = "plain.exe" }));
    }
}
