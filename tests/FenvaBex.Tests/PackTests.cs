using FenvaBex.Core;
using FenvaBex.Models;

namespace FenvaBex.Tests;

public class PackTests
{
    [Fact]
    public void LoadAllPacks_WritesTheStarterPackAndMatchesItByExe()
    {
        JsonProfilePackManager.LoadAllPacks();

        Assert.True(File.Exists(Path.Combine(AppSettings.PacksDirectory, "rust.json")));
        var pack = JsonProfilePackManager.FindMatchingPack(new GameProfile { ExecutableName = "rustclient.EXE" });
        Assert.NotNull(pack);
        Assert.Equal("rust", pack!.PackId);
        Assert.Null(JsonProfilePackManager.FindMatchingPack(new GameProfile { ExecutableName = "other.exe" }));
    }

    [Fact]
    public void ApplyPack_SpaceDelimited_WritesUniversalPresetAndTokens()
    {
        JsonProfilePackManager.LoadAllPacks();
        string dir = TestEnvironment.NewFolder("rust");
        Directory.CreateDirectory(Path.Combine(dir, "cfg"));
        File.WriteAllText(Path.Combine(dir, "cfg", "client.cfg"), "graphics.vsync \"True\"\nuser.keep \"1\"\n");
        var game = new GameProfile { InstallDirectory = dir, ExecutableName = "RustClient.exe", SelectedPreset = "Competitive (Max FPS)", FpsLimit = 144 };

        var pack = JsonProfilePackManager.FindMatchingPack(game)!;
        JsonProfilePackManager.ApplyPack(game, pack);

        var cfg = JsonProfilePackManager.ParseConfigFile(Path.Combine(dir, "cfg", "client.cfg"), "SpaceDelimited", "");
        Assert.Equal("False", cfg["graphics.vsync"]);
        Assert.Equal("1", cfg["user.keep"]);
        Assert.Equal("500", cfg["graphics.drawdistance"]);
        Assert.Equal("144", cfg["fps.limit"]);
    }

    [Fact]
    public void ApplyPack_Ini_WritesDefaultAndBracketedSections()
    {
        string dir = TestEnvironment.NewFolder("ini");
        File.WriteAllText(Path.Combine(dir, "game.ini"), "[Video]\nShadows=3\n[Other]\nKeep=1\n");
        var pack = new GameProfilePack
        {
            PackId = "initest",
            ConfigFormat = "Ini",
            IniSection = "Video",
            RelativeConfigPath = "game.ini",
            UniversalSettings = { ["Shadows"] = "0", ["[Audio]Volume"] = "80" },
        };

        JsonProfilePackManager.ApplyPack(new GameProfile { InstallDirectory = dir }, pack);

        string ini = File.ReadAllText(Path.Combine(dir, "game.ini"));
        var video = JsonProfilePackManager.ParseConfigFile(Path.Combine(dir, "game.ini"), "Ini", "Video");
        Assert.Equal("0", video["Shadows"]);
        Assert.Contains("[Audio]", ini);
        Assert.Contains("Volume=80", ini);
        Assert.Contains("Keep=1", ini);
    }

    [Fact]
    public void ApplyPack_Json_MergesKeys_AndLeavesAnUnreadableFileAloneOnceABackupExists()
    {
        string dir = TestEnvironment.NewFolder("json");
        string file = Path.Combine(dir, "settings.json");
        File.WriteAllText(file, "{\"graphics\":{\"fps\":30},\"audio\":{\"volume\":80}}");
        var pack = new GameProfilePack { PackId = "jsontest", ConfigFormat = "Json", RelativeConfigPath = "settings.json", UniversalSettings = { ["graphics.fps"] = "144" } };
        var game = new GameProfile { InstallDirectory = dir };

        JsonProfilePackManager.ApplyPack(game, pack);
        var cfg = JsonProfilePackManager.ParseConfigFile(file, "Json", "");
        Assert.Equal("144", cfg["graphics.fps"]);
        Assert.Equal("80", cfg["audio.volume"]);

        // The game has since written a file that does not parse; the backup holds the first one.
        string unreadable = "{\"audio\":{\"volume\":35},}";
        File.WriteAllText(file, unreadable);
        Assert.ThrowsAny<System.Text.Json.JsonException>(() => JsonProfilePackManager.ApplyPack(game, pack));
        Assert.Equal(unreadable, File.ReadAllText(file));
    }
}
