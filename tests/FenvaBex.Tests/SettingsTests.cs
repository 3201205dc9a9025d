/*
 * Checks that AppSettings values survive a save and reload, that an unreadable settings file
 * yields defaults without throwing, and how process names are normalised. All tests share the one
 * settings file under the scratch data folder, so each one begins with Load.
 */
using FenvaBex.Core;
using FenvaBex.Models;

namespace FenvaBex.Tests;

public class SettingsTests
{
    [Fact]
    public void SaveThenLoad_RoundTripsTheValues()
    {
        AppSettings.Load();
        AppSettings.Current.Games.Add(new GameProfile { Name = "Round Trip", ExecutableName = "rt.exe", Engine = GameEngineType.Unity });
        AppSettings.Current.StartAsAdmin = true;
        AppSettings.Current.FpsOverlayOpacity = 60;
        AppSettings.Current.AutoFlushUnit = "Hours";
        // Save and the Load that follows pass the values only through the settings file, so each
        // assertion below checks a field the file keeps.
        AppSettings.Save();

        AppSettings.Load();

        Assert.Contains(AppSettings.Current.Games, g => g.Name == "Round Trip" && g.Engine == GameEngineType.Unity);
        Assert.True(AppSettings.Current.StartAsAdmin);
        Assert.Equal(60, AppSettings.Current.FpsOverlayOpacity);
        Assert.Equal("Hours", AppSettings.Current.AutoFlushUnit);
    }

    [Fact]
    public void Load_UnreadableFile_GivesDefaults()
    {
        Directory.CreateDirectory(AppSettings.DataDirectory);
        // Invalid JSON where Load reads: the expected outcome is plain defaults, with update
        // checks on, the overlay at Top Left and no games.
        File.WriteAllText(AppSettings.SettingsFilePath, "{ not json");

        AppSettings.Load();

        Assert.True(AppSettings.Current.CheckForUpdates);
        Assert.Equal("Top Left", AppSettings.Current.FpsOverlayPosition);
        Assert.Empty(AppSettings.Current.Games);
    }

    /// <summary>
    /// Cases: a full path loses its folders and extension, the .EXE match ignores case, and
    /// surrounding spaces are trimmed.
    /// </summary>
    [Theory]
    [InlineData(@"C:\Games\Foo\Foo.exe", "Foo")]
    [InlineData("discord.EXE", "discord")]
    [InlineData(" Spotify ", "Spotify")]
    public void NormalizeProcessName_StripsFolderAndExe(string raw, string expected)
    {
        Assert.Equal(expected, AppSettings.NormalizeProcessName(raw));
    }
}
