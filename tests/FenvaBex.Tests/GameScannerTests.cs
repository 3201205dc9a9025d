/*
 * Builds Steam and GOG installs on disk and in the registry. It then checks what
 * GameScanner.ScanAllInstalledGames and CreateManualProfile make of them: name, launcher, engine,
 * executable and config folder. Steam is reached from the registry install path through
 * libraryfolders.vdf to a second library. There, app manifests give each game's name and install
 * folder under steamapps/common.
 */
using FenvaBex.Core;
using FenvaBex.Models;
using Microsoft.Win32;

namespace FenvaBex.Tests;

public class GameScannerTests
{
    [Fact]
    public void ScanAllInstalledGames_FindsSteamLibraryAndGogGames()
    {
        // A Steam folder whose libraryfolders.vdf names a second library holding a Source game.
        string steam = TestEnvironment.NewFolder("steam");
        string library = TestEnvironment.NewFolder("steamlib");
        Directory.CreateDirectory(Path.Combine(steam, "steamapps"));
        // The vdf names the second library by path, so its games can only be found by following
        // this file.
        File.WriteAllText(Path.Combine(steam, "steamapps", "libraryfolders.vdf"),
            "\"libraryfolders\"\n{\n \"1\"\n {\n  \"path\"  \"" + library + "\"\n }\n}");
        string apps = Path.Combine(library, "steamapps");
        Directory.CreateDirectory(apps);
        File.WriteAllText(Path.Combine(apps, "appmanifest_10.acf"), "\"AppState\"\n{\n \"name\" \"Frag Arena\"\n \"installdir\" \"FragArena\"\n}");
        // A redistributables manifest with its own folder sits beside the game; the scan is
        // expected to leave it out.
        File.WriteAllText(Path.Combine(apps, "appmanifest_11.acf"), "\"AppState\"\n{\n \"name\" \"Steamworks Common Redistributables\"\n \"installdir\" \"Redist\"\n}");
        string game = Path.Combine(apps, "common", "FragArena");
        Directory.CreateDirectory(Path.Combine(game, "bin"));
        Directory.CreateDirectory(Path.Combine(apps, "common", "Redist"));
        // bin/tier0.dll is what the scan is expected to recognize as a Source engine game.
        File.WriteAllText(Path.Combine(game, "bin", "tier0.dll"), "");
        File.WriteAllText(Path.Combine(game, "FragArena.exe"), "exe");
        // An uninstaller sits next to the game exe, and the scan must still pick FragArena.exe.
        File.WriteAllText(Path.Combine(game, "unins000.exe"), "uninstaller is ignored");
        Directory.CreateDirectory(Path.Combine(game, "cstrike", "cfg"));
        // config.cfg under cstrike/cfg gives the folder the scan reports as the config directory.
        File.WriteAllText(Path.Combine(game, "cstrike", "cfg", "config.cfg"), "");
        using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Valve\Steam"))
            key.SetValue("InstallPath", steam);

        // A GOG game with its exe named in the registry.
        string gog = TestEnvironment.NewFolder("gog");
        File.WriteAllText(Path.Combine(gog, "Quest.exe"), "exe");
        using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\GOG.com\Games\1207"))
        {
            // The trailing space in gameName is expected to be trimmed, giving Quest.
            key.SetValue("gameName", "Quest ");
            key.SetValue("path", gog);
            key.SetValue("exe", "Quest.exe");
        }

        var games = GameScanner.ScanAllInstalledGames();

        var frag = Assert.Single(games, g => g.Name == "Frag Arena");
        Assert.Equal(GameLauncherSource.Steam, frag.Launcher);
        Assert.Equal(GameEngineType.Source, frag.Engine);
        Assert.Equal("FragArena.exe", frag.ExecutableName);
        Assert.Equal(Path.Combine(game, "cstrike", "cfg"), frag.ConfigDirectory);
        var quest = Assert.Single(games, g => g.Name == "Quest");
        Assert.Equal(GameLauncherSource.Gog, quest.Launcher);
        Assert.Equal(GameEngineType.Generic, quest.Engine);
        Assert.Equal(Path.Combine(gog, "Quest.exe"), quest.LaunchExecutablePath);
        Assert.DoesNotContain(games, g => g.Name.StartsWith("Steamworks"));
    }

    [Fact]
    public void CreateManualProfile_NamesTheGameAfterTheExe()
    {
        string dir = TestEnvironment.NewFolder("manual");
        // Racer_Data sits beside the exe, yet the expected engine is Unreal and the name drops the
        // -Win64-Shipping suffix.
        Directory.CreateDirectory(Path.Combine(dir, "Racer_Data"));
        string exe = Path.Combine(dir, "Racer-Win64-Shipping.exe");
        File.WriteAllText(exe, "exe");

        var profile = GameScanner.CreateManualProfile(exe);

        Assert.Equal("Racer", profile.Name);
        Assert.Equal(GameLauncherSource.Manual, profile.Launcher);
        Assert.Equal(GameEngineType.UnrealEngine, profile.Engine);
        Assert.Equal(exe, profile.ExecutablePath);
        Assert.Equal(dir, profile.InstallDirectory);
    }
}
