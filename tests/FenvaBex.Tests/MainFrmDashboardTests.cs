/*
 * Drives the main window through MainWindow.Run. The body clicks buttons and sets controls on the
 * form, and each later handler answers the next window that opens, whether a message box, file or
 * folder picker, or dialog. Helpers build a Source game folder, set the library to a given list of
 * games and seed the registry with one machine's CPU and GPU. The tests then check what reaches
 * AppSettings, the settings file, the registry and the game folders. They also check the message
 * texts recorded along the way.
 */
using System.Diagnostics;
using FenvaBex.Core;
using FenvaBex.GUI;
using FenvaBex.Helpers;
using FenvaBex.Models;
using Microsoft.Win32;

namespace FenvaBex.Tests;

public class MainFrmDashboardTests
{
    /// <summary>Notes the message box's text, then presses the button.</summary>
    private static Action<Form> Answer(string button, List<string> said) => f =>
    {
        said.Add(Ui.Field<string>(f, "msgbox_text"));
        Ui.Press(button)(f);
    };

    private static GameProfile SourceGame(out string cfg)
    {
        // The game gets hl2/cfg as its config folder and bin/tier0.dll beside it, the file a
        // Source install is recognized by.
        string dir = TestEnvironment.NewFolder("halfbox");
        cfg = Path.Combine(dir, "hl2", "cfg");
        Directory.CreateDirectory(cfg);
        Directory.CreateDirectory(Path.Combine(dir, "bin"));
        File.WriteAllText(Path.Combine(dir, "bin", "tier0.dll"), "");
        return new GameProfile { Name = "HalfBox", ExecutableName = "hl2.exe", ExecutablePath = Path.Combine(dir, "hl2.exe"), InstallDirectory = dir, ConfigDirectory = cfg, Engine = GameEngineType.Source };
    }

    private static void OpenProfiles(MainFrm frm) => Ui.Click(Ui.Field<ROSidebarItem>(frm, "navProfiles"));

    /// <summary>
    /// The first game becomes the active one, so at least one game must be given or games[0]
    /// throws.
    /// </summary>
    private static Action<AppSettings> Library(params GameProfile[] games) => s =>
    {
        s.Games.Clear();
        s.Games.AddRange(games);
        s.ActiveGameId = games[0].Id;
    };

    /// <summary>The same machine as HardwareDetectorTests shows (the detector keeps what it found first).</summary>
    private static void SeedHardware()
    {
        using (var cpu = Registry.LocalMachine.CreateSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
        {
            cpu.SetValue("ProcessorNameString", "Test CPU 9000   ");
            cpu.SetValue("~MHz", 3593, RegistryValueKind.DWord);
        }
        // Only adapter key 0001 is written, matching the card the detector picks in
        // HardwareDetectorTests.
        using var card = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\0001");
        card.SetValue("DriverDesc", "NVIDIA GeForce RTX 4070");
        card.SetValue("HardwareInformation.qwMemorySize", 12L << 30, RegistryValueKind.QWord);
    }

    [Fact]
    public void Library_ScanAddSelectRemove_AndTheGameProfilesPageFollowsTheSelection()
    {
        string steam = TestEnvironment.NewFolder("steam-lib");
        string comet = Path.Combine(steam, "steamapps", "common", "Comet");
        Directory.CreateDirectory(Path.Combine(comet, "Comet_Data"));
        File.WriteAllText(Path.Combine(comet, "Comet.exe"), "exe");
        // The manifest sits in the Steam folder's own steamapps with no libraryfolders.vdf, and
        // Comet_Data beside Comet.exe leads to the Unity module named in the page subtitle.
        File.WriteAllText(Path.Combine(steam, "steamapps", "appmanifest_9.acf"), "\"AppState\"\n{\n \"name\" \"Comet\"\n \"installdir\" \"Comet\"\n}");
        using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Valve\Steam"))
            key.SetValue("InstallPath", steam);
        string manual = Path.Combine(TestEnvironment.NewFolder("manual"), "Manual.exe");
        File.WriteAllText(manual, "exe");
        var said = new List<string>();

        MainWindow.Run(Library(SourceGame(out _)), frm =>
        {
            // Scanning adds Comet but leaves HalfBox active; its result message is answered by the
            // first OK handler.
            Ui.Field<ROModernButton>(frm, "btnScanGames").PerformClick();
            var cometGame = Assert.Single(AppSettings.Current.Games, g => g.Name == "Comet");
            Assert.Equal("HalfBox", frm.ActiveGame!.Name);

            // Adding by file ends with Manual.exe as the active profile, its Id already written to
            // the settings file.
            Ui.Field<ROModernButton>(frm, "btnAddManualGame").PerformClick();
            Assert.Equal(manual, frm.ActiveGame!.ExecutablePath);
            Assert.Contains(frm.ActiveGame.Id, File.ReadAllText(AppSettings.SettingsFilePath));

            // Selecting Comet reloads the Game Profiles page: subtitle, Unity preset list and the
            // launch button's upper-case name.
            Ui.Field<ROComboBox>(frm, "gameDropdown").SelectedItem = cometGame;
            Assert.Equal("Comet - Unity Engine Module", Ui.Field<ROGroupBox>(frm, "grpProfiles").SubTitle);
            Assert.Equal(UnityEngineModule.AvailablePresets, Ui.Field<ROComboBox>(frm, "profileDropdown").Items.Cast<string>());
            Assert.Equal("COMET", Ui.Field<ROLaunchButton>(frm, "launchButton1").SubText);

            // Removing asks for confirmation, answered Yes, and the selection falls back to
            // HalfBox.
            Ui.Field<ROModernButton>(frm, "btnRemoveGame").PerformClick();
            Assert.DoesNotContain(cometGame, AppSettings.Current.Games);
            Assert.Equal("HalfBox", frm.ActiveGame!.Name);
        }, Answer("OK", said), Ui.PickFile(manual), Ui.Press("Yes"));

        // The scan message must list a count per launcher, with Steam among them.
        Assert.Matches(@"^Scan complete! Found \d+ installed games \(\d+ newly added to library\)\.\n\nDetected by launcher:\n(• \w+: \d+\n?)+$", said[0]);
        Assert.Contains("• Steam: ", said[0]);
    }

    [Fact]
    public void HardwarePills_AndHealthDetails_ComeFromTheDetector()
    {
        SeedHardware();
        // The current mode is 60 Hz with 165 Hz available, which yields the Display issue.
        Environment.SetEnvironmentVariable("USER32_DISPLAY_MODES", "2560x1440@60,2560x1440@165");
        double ramGB = Math.Round(double.Parse(File.ReadLines("/proc/meminfo").First().Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) / 1024 / 1024);
        var said = new List<string>();

        MainWindow.Run(Library(SourceGame(out _)), frm =>
        {
            Assert.Equal("Test CPU 9000 (3.59 GHz)", Ui.Field<ROStatPill>(frm, "lblCPUInfo").Text);
            Assert.Equal("NVIDIA GeForce RTX 4070 (12GB VRAM)", Ui.Field<ROStatPill>(frm, "lblGPUInfo").Text);
            Assert.EndsWith($"({ramGB} GB)", Ui.Field<ROStatPill>(frm, "lblRAMInfo").Text);
            var health = Ui.Field<ROStatPill>(frm, "lblHealthStatus");
            // Health checks finish after the form shows, so the test waits for the pill to show an
            // issue count and prints its text if not.
            Assert.True(MainWindow.WaitFor(() => health.Text.Contains(" issue")), health.Text);
            // The details box is answered No, and its text must name the Display warning with its
            // category in brackets.
            Ui.Field<ROModernButton>(frm, "btnHealthDetails").PerformClick();
        }, Answer("No", said));

        Assert.Contains("[Display] Monitor at 60 Hz (supports 165 Hz)", said[0]);
    }

    [Fact]
    public void QuickActions_FlushClearShadersRestorePoint_AndTrayAndBack()
    {
        string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        Directory.CreateDirectory(Path.Combine(local, "NVIDIA", "DXCache"));
        // A file in DXCache gives the shader cache action something to delete and count in its
        // message.
        File.WriteAllText(Path.Combine(local, "NVIDIA", "DXCache", "shader.bin"), "cache");
        var said = new List<string>();

        MainWindow.Run(Library(SourceGame(out _)), frm =>
        {
            Ui.Click(Ui.Field<ROActionCard>(frm, "cardQuickFlush"));
            Ui.Click(Ui.Field<ROActionCard>(frm, "cardQuickShaderCache"));
            // Flush and shader cleanup report later, so the test waits until both messages have
            // been answered.
            Assert.True(MainWindow.WaitFor(() => said.Count == 2));
            Ui.Field<ROModernButton>(frm, "btnDashRestorePoint").PerformClick();
            // The restore point first asks (answered Yes) and then reports, bringing the count to
            // four; said[2] is the question.
            Assert.True(MainWindow.WaitFor(() => said.Count == 4));

            // Sending to the tray hides the form and shows the tray icon, and ShowFormFromTray
            // reverses both.
            Ui.Field<ROModernButton>(frm, "btnDashTray").PerformClick();
            Assert.False(frm.Visible);
            Assert.True(frm.sysTrayIcon.Visible);
            TrayHandler.ShowFormFromTray();
            Assert.True(frm.Visible);
            Assert.False(frm.sysTrayIcon.Visible);
        }, Answer("OK", said), Answer("OK", said), Answer("Yes", said), Answer("OK", said));

        Assert.Equal("Standby memory list flushed.", said[0]);
        Assert.StartsWith("Deleted 1 shader cache file(s)", said[1]);
        Assert.False(File.Exists(Path.Combine(local, "NVIDIA", "DXCache", "shader.bin")));
        Assert.Matches("^Restore point \"FenvaBex \\(.+\\)\" created.$", said[3]);
    }

    [Fact]
    public void PerGameRulesDialog_SetsTheLaunchArguments_ThatLaunchPassesToTheGame()
    {
        string dir = TestEnvironment.NewFolder("runner");
        string exe = Path.Combine(dir, "Runner.exe");
        // Runner.exe is a shell script that writes the arguments it receives into args.txt beside
        // itself; chmod makes it runnable.
        File.WriteAllText(exe, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");
        Process.Start("chmod", "+x " + exe)!.WaitForExit();
        var game = new GameProfile { Name = "Runner", ExecutableName = "Runner.exe", ExecutablePath = exe, InstallDirectory = dir };

        MainWindow.Run(Library(game), frm =>
        {
            OpenProfiles(frm);
            var rules = Ui.Field<ROModernButton>(frm, "btnGameAutoOptimizes");
            rules.PerformClick();
            // Choosing index 1 in the P-cores box stores ForceOn, and the button text then shows
            // Custom.
            Assert.Equal(AutoOptimizeOverride.ForceOn, frm.ActiveGame!.PCoresOverride);
            Assert.Equal("Per-Game Optimizations (Custom)...", rules.Text);
            // The new launch arguments are in the settings file as soon as the dialog saves.
            Assert.Contains("-windowed -fps 144", File.ReadAllText(AppSettings.SettingsFilePath));

            Ui.Click(Ui.Field<ROLaunchButton>(frm, "launchButton1"));
            Assert.True(MainWindow.WaitFor(() => File.Exists(Path.Combine(dir, "args.txt"))));
        }, dlg =>
        {
            Ui.Field<ROComboBox>(dlg, "cmbPCores").SelectedIndex = 1;
            Ui.Field<ROTextBox>(dlg, "txtLaunchArgs").Text = "-windowed -fps 144";
            Ui.Field<Button>(dlg, "btnSave").PerformClick();
        });

        // echo creates args.txt before writing to it, so seeing the file is not enough; this
        // second wait needs the whole line with echo's trailing newline.
        Assert.True(MainWindow.WaitFor(() => File.ReadAllText(Path.Combine(dir, "args.txt")) == "-windowed -fps 144\n"));
    }

    [Fact]
    public void PresetCardsAndDropdown_SelectEachOther_AndAutoDetectPicksByHardware()
    {
        SeedHardware();
        var said = new List<string>();

        MainWindow.Run(Library(SourceGame(out _)), frm =>
        {
            OpenProfiles(frm);
            var presets = Ui.Field<ROComboBox>(frm, "profileDropdown");
            // Clicking a card sets the dropdown text, and choosing index 3 in the dropdown selects
            // only the last card.
            Ui.Click(Ui.Field<ROActionCard>(frm, "cardProfBalanced"));
            Assert.Equal("Balanced (Quality & Speed)", presets.Text);
            presets.SelectedIndex = 3;
            Assert.Equal(new[] { false, false, false, true }, new[] { "cardProfCompetitive", "cardProfBalanced", "cardProfRecommended", "cardProfUltra" }.Select(c => Ui.Field<ROActionCard>(frm, c).Selected));

            // 12 GB VRAM, 3.59 GHz and this machine's memory (16 GB or more) make the Recommended tier.
            Ui.Field<ROModernButton>(frm, "autoDetectBtn").PerformClick();
            Assert.Equal("Recommended (Optimized)", presets.Text);
            Assert.True(Ui.Field<ROActionCard>(frm, "cardProfRecommended").Selected);
        }, Answer("OK", said));

        // The recommendation message starts with the VRAM and ends with the chosen tier.
        Assert.StartsWith("Based on your hardware (12GB VRAM, ", said[0]);
        Assert.EndsWith("we recommend: 'Recommended (Optimized)'.", said[0]);
    }

    [Fact]
    public void BrowsedConfigFolder_GetsThePreset()
    {
        var game = SourceGame(out string cfg);
        string chosen = Path.Combine(game.InstallDirectory, "mod", "cfg");
        Directory.CreateDirectory(chosen);
        var said = new List<string>();

        MainWindow.Run(Library(game), frm =>
        {
            OpenProfiles(frm);
            // The config box starts at the profile's own folder, and the folder picker replaces it
            // with mod/cfg.
            Assert.Equal(cfg, Ui.Field<ROTextBox>(frm, "txtConfigDir").Text);
            Ui.Field<ROModernButton>(frm, "btnBrowseConfigDir").PerformClick();
            Assert.Equal(chosen, Ui.Field<ROTextBox>(frm, "txtConfigDir").Text);
            // Index 0 is the Performance (Max FPS) preset, as the message checked below shows.
            Ui.Field<ROComboBox>(frm, "profileDropdown").SelectedIndex = 0;
            Ui.Field<ROModernButton>(frm, "optimizeBtn").PerformClick();
        }, Ui.PickFolder(chosen), Answer("OK", said));

        Assert.Equal(chosen, AppSettings.Current.Games[0].ConfigDirectory);
        Assert.StartsWith("HalfBox:\n\nApplied Source preset 'Performance (Max FPS)' to autoexec.cfg", said[0]);
        Assert.Contains("r_shadows \"0\"", File.ReadAllText(Path.Combine(chosen, "autoexec.cfg")));
        // The autoexec goes only to the chosen folder; the first folder gets none.
        Assert.DoesNotContain("autoexec.cfg", Directory.GetFiles(cfg).Select(Path.GetFileName));
    }

    [Fact]
    public void Backup_CopiesTheConfigFiles_AndRestoreBringsThemBack()
    {
        var game = SourceGame(out string cfg);
        string file = Path.Combine(cfg, "config.cfg");
        File.WriteAllText(file, "sensitivity 2");
        string json = Path.Combine(cfg, "video.json");
        File.WriteAllText(json, "{\"fps\":60}");
        string backups = TestEnvironment.NewFolder("backups");
        var said = new List<string>();

        // Backups go to a test folder, so exactly one backup folder appears.
        MainWindow.Run(s => { Library(game)(s); s.BackupsPath = backups; }, frm =>
        {
            OpenProfiles(frm);
            Ui.Field<ROModernButton>(frm, "saveBackupBtn").PerformClick();
            File.WriteAllText(file, "sensitivity 9");
            File.WriteAllText(json, "{\"fps\":30}");
            // Restore opens a folder picker; its handler looks up the single backup folder only
            // then, since no backup exists when the handlers are built.
            Ui.Field<ROModernButton>(frm, "restoreBackupBtn").PerformClick();
        }, Answer("OK", said), f => Ui.PickFolder(Directory.GetDirectories(backups).Single())(f), Answer("OK", said));

        string backup = Assert.Single(Directory.GetDirectories(backups));
        Assert.StartsWith("HalfBox-", Path.GetFileName(backup));
        // Both config.cfg and video.json are counted, so the backup takes .json as well as .cfg
        // files.
        Assert.Equal($"Backed up 2 config file(s) to:\n{backup}", said[0]);
        Assert.Equal("Restored 2 config file(s) for HalfBox.", said[1]);
        // Restore puts back the first contents over the edits made in between.
        Assert.Equal("sensitivity 2", File.ReadAllText(file));
        Assert.Equal("{\"fps\":60}", File.ReadAllText(json));
    }

    [Fact]
    public void PerGameOptimizations_WriteIfeoGpuAndQos()
    {
        var game = SourceGame(out _);
        var said = new List<string>();

        MainWindow.Run(Library(game), frm =>
        {
            OpenProfiles(frm);
            // Turning QoS on before applying makes the apply write a QoS policy as well.
            frm.qosDscpToggle.Checked = true;
            Ui.Field<ROModernButton>(frm, "btnApplyGame1").PerformClick();
        }, Answer("OK", said));

        Assert.True(AppSettings.Current.Games[0].QosDscpEnabled);
        Assert.Equal("Saved & applied optimizations for HalfBox (hl2.exe).", said[0]);
        // The apply writes three registry entries keyed on hl2.exe or its full path:
        // CpuPriorityClass 3 under its image options key, GpuPreference=2 among the user's DirectX
        // preferences, and a DSCP value of 46 in a policy named after the exe.
        using (var perf = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Image File Execution Options\hl2.exe\PerfOptions"))
            Assert.Equal(3, perf?.GetValue("CpuPriorityClass"));
        using (var gpu = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\DirectX\UserGpuPreferences"))
            Assert.Equal("GpuPreference=2;", gpu?.GetValue(game.ExecutablePath));
        using (var qos = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows\QoS\FenvaBex hl2.exe"))
            Assert.Equal("46", qos?.GetValue("DSCP Value"));
    }

    [Fact]
    public void PacksFolder_IsMadeForTheShell_AndPackBuilderChangesReloadTheProfilesPage()
    {
        string packs = AppSettings.PacksDirectory;
        // Deleting the packs folder first shows that the Open button creates it.
        if (Directory.Exists(packs)) Directory.Delete(packs, true);
        var said = new List<string>();

        MainWindow.Run(Library(SourceGame(out _)), frm =>
        {
            OpenProfiles(frm);
            // The shell open fails under Mono; the handler shows the error and the program goes on.
            Ui.Field<ROModernButton>(frm, "btnOpenPacksFolder").PerformClick();
            Assert.True(Directory.Exists(packs));

            // BeginInvoke queues the builder's edits and clicks on its message loop rather than
            // running them inside the handler call; saving adds an fps_max pair and shows a saved
            // message.
            Ui.Field<ROModernButton>(frm, "btnPackBuilder").PerformClick();
            // Once the builder closes, the profiles page reloads with the HalfBox JSON pack as its
            // module, Balanced card included.
            Assert.Equal("HalfBox - JSON Pack (HalfBox)", Ui.Field<ROGroupBox>(frm, "grpProfiles").SubTitle);
            Assert.Equal("Balanced", Ui.Field<ROActionCard>(frm, "cardProfBalanced").Title);
        }, Answer("OK", said), builder => builder.BeginInvoke(new Action(() =>
        {
            Ui.Field<ROTextBox>(builder, "txtKey").Text = "fps_max";
            Ui.Field<ROTextBox>(builder, "txtValue").Text = "240";
            Ui.Field<Button>(builder, "btnAddPair").PerformClick();
            Ui.Field<Button>(builder, "btnSaveToLibrary").PerformClick();
            builder.Close();
        })), Answer("OK", said));

        // said[0] is the folder open error and said[1] the save confirmation raised from the
        // builder.
        Assert.StartsWith("Could not open " + packs + ":", said[0]);
        Assert.StartsWith("Saved 'HalfBox' pack to FenvaBex!", said[1]);
    }
}
