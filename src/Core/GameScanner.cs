/*
 * Finds installed games on Windows by reading launcher manifests, registry keys and drive folders,
 * and turns each find into a GameProfile. Each launcher scanner gathers only a name, an install
 * directory and sometimes an explicit executable, then hands them to BuildGameProfile.
 * BuildGameProfile detects the engine, picks the executable to track and the one to launch, and
 * searches for a config directory, in that order. ScanAllInstalledGames merges every scanner's
 * output, drops profiles without an executable and collapses duplicates by install directory.
 * CreateManualProfile and ResolveConfigDirectory are public entry points that reuse the same
 * pipeline for a user-chosen executable.
 */
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Win32;
using FenvaBex.Helpers;
using FenvaBex.Models;

namespace FenvaBex.Core;

/// <summary>
/// Keeps no state between calls apart from the read-only keyword lists, so each call reads the disk
/// and registry afresh.
/// </summary>
public static class GameScanner
{
    /// <summary>
    /// Case-insensitive substrings matched by IsIgnoredExe against the executable's file name only,
    /// so helpers, anti-cheat services and installers are not picked as the game; for example
    /// "MyGame_Updater.exe" is dropped through "updater".
    /// </summary>
    private static readonly string[] IgnoredExeKeywords =
    [
        "unins", "crash", "report", "redist", "vcredist", "dxsetup",
        "easyanticheat", "battleye", "beclient", "beservice", "epicwebhelper",
        "ueprereq", "prereq", "unitycrashhandler", "cleanup", "updater", "installer",
        "eaanticheat", "eadesktop", "eabackground", "ealauncher", "origin",
        "battle.net", "blizzarderror", "agent.exe", "galaxyclient", "gog",
        "gamelaunchhelper", "activationui", "touchup", "support", "benchmark"
    ];

    /// <summary>
    /// Substrings matched case-insensitively against registry display names by
    /// IsIgnoredLauncherApp, so the registry-based scanners do not list the launchers themselves as
    /// games.
    /// </summary>
    private static readonly string[] IgnoredLauncherAppNames =
    [
        "battle.net", "blizzard battle.net", "ea app", "origin", "ea anticheat", "ea javelin", "punkbuster", "gog galaxy", "epic games launcher", "steam"
    ];

    /// <summary>
    /// Extensions that make a folder count as a config folder in HasConfigFiles; they include the
    /// leading dot because Path.GetExtension returns it that way.
    /// </summary>
    private static readonly string[] ConfigExtensions = [".ini", ".cfg", ".json", ".xml"];

    /// <summary>
    /// Runs every launcher scan in a fixed order and merges the results; most per-entry errors are
    /// caught and logged inside the scanners, so one bad entry does not end a scan.
    /// </summary>
    public static List<GameProfile> ScanAllInstalledGames()
    {
        var games = new List<GameProfile>();

        games.AddRange(ScanSteamGames());
        games.AddRange(ScanEpicGames());
        games.AddRange(ScanGogGames());
        games.AddRange(ScanXboxGames());
        games.AddRange(ScanBattleNetGames());
        games.AddRange(ScanEaAppGames());

        // Profiles with no install directory or no resolved executable are dropped. Duplicates are
        // grouped by install directory, ignoring case and a trailing backslash, and the first
        // profile in each group is kept, so scan order sets precedence: a folder found by both the
        // Steam and EA scans keeps the Steam profile. The result is sorted by name, ignoring case.
        return games
            .Where(g => !string.IsNullOrWhiteSpace(g.InstallDirectory) && !string.IsNullOrWhiteSpace(g.ExecutableName))
            .GroupBy(g => g.InstallDirectory.TrimEnd('\\'), StringComparer.OrdinalIgnoreCase)
            .Select(g => g.First())
            .OrderBy(g => g.Name, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Builds a profile for an executable the user picked; the path is made absolute first, so
    /// relative input resolves against the current working directory.
    /// </summary>
    public static GameProfile CreateManualProfile(string exePath, string? displayName = null)
    {
        var fullExe = Path.GetFullPath(exePath);
        var installDir = Path.GetDirectoryName(fullExe) ?? string.Empty;

        // Unreal builds keep the shipping binary under <Project>\Binaries\Win64, and climbing
        // three parents from that folder reaches the game root. Example:
        // C:\Games\X\Foo\Binaries\Win64\Foo-Win64-Shipping.exe gives install directory C:\Games\X.
        // If fewer than three parents exist, the exe's folder stays the install directory.
        if (installDir.Contains(@"\Binaries\Win64", StringComparison.OrdinalIgnoreCase))
        {
            var dir = new DirectoryInfo(installDir);
            if (dir.Parent?.Parent?.Parent != null)
            {
                installDir = dir.Parent.Parent.Parent.FullName;
            }
        }

        // Without a display name, the file stem is used with the "-Win64-Shipping" suffix removed,
        // so the example above is named "Foo".
        var name = string.IsNullOrWhiteSpace(displayName)
            ? Path.GetFileNameWithoutExtension(fullExe).Replace("-Win64-Shipping", "", StringComparison.OrdinalIgnoreCase)
            : displayName.Trim();

        // The chosen exe goes in as the explicit path, so ResolveExecutables uses it as the launch
        // target, and also as the tracked exe unless a client pair or an Unreal shipping build is
        // found first.
        return BuildGameProfile(name, installDir, GameLauncherSource.Manual, fullExe);
    }

    /// <summary>
    /// Reads the main Steam folder plus every extra library listed in libraryfolders.vdf, then one
    /// appmanifest per installed app; each game resolves to steamapps\common\&lt;installdir&gt;
    /// inside the library that holds its manifest.
    /// </summary>
    private static List<GameProfile> ScanSteamGames()
    {
        var games = new List<GameProfile>();
        var steamPath = GetSteamInstallPath();

        if (string.IsNullOrWhiteSpace(steamPath) || !Directory.Exists(steamPath))
            return games;

        // The set ignores case, so a library entry that repeats the main install path is scanned
        // only once.
        var libraries = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { steamPath };
        var vdfPath = Path.Combine(steamPath, "steamapps", "libraryfolders.vdf");
        if (File.Exists(vdfPath))
        {
            // Pulls every quoted "path" value with a regex rather than a full VDF parser, so the
            // file's nesting is ignored.
            foreach (Match match in Regex.Matches(File.ReadAllText(vdfPath), "\"path\"\\s+\"([^\"]+)\"", RegexOptions.IgnoreCase))
            {
                // Stored values use doubled backslashes, so D:\\Games becomes D:\Games before the
                // existence check.
                var path = match.Groups[1].Value.Replace(@"\\", @"\");
                if (Directory.Exists(path))
                    libraries.Add(path);
            }
        }

        foreach (var library in libraries)
        {
            var steamApps = Path.Combine(library, "steamapps");
            if (!Directory.Exists(steamApps))
                continue;

            // Each appmanifest_*.acf describes one app; an unreadable manifest is logged and
            // skipped without ending the library loop.
            foreach (var manifest in Directory.GetFiles(steamApps, "appmanifest_*.acf"))
            {
                try
                {
                    var content = File.ReadAllText(manifest);
                    var name = MatchVdfValue(content, "name");
                    var installDir = MatchVdfValue(content, "installdir");
                    if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(installDir))
                        continue;

                    // Runtimes and compatibility tools install like apps but are not games, so
                    // they are skipped by name.
                    if (name.Contains("Steamworks Common", StringComparison.OrdinalIgnoreCase) ||
                        name.Contains("Proton ", StringComparison.OrdinalIgnoreCase) ||
                        name.Contains("Steam Linux Runtime", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // A manifest can outlive its folder, so only folders that still exist become
                    // profiles.
                    var gameDir = Path.Combine(steamApps, "common", installDir);
                    if (!Directory.Exists(gameDir))
                        continue;

                    games.Add(BuildGameProfile(name, gameDir, GameLauncherSource.Steam));
                }
                catch (Exception ex)
                {
                    ExceptionHandler.LogError(ex);
                }
            }
        }

        return games;
    }

    /// <summary>
    /// Reads the Epic launcher's JSON .item manifests, one per installed app, from the machine-wide
    /// application data folder.
    /// </summary>
    private static List<GameProfile> ScanEpicGames()
    {
        var games = new List<GameProfile>();
        var programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        var manifestsRoot = Path.Combine(programData, "Epic", "EpicGamesLauncher", "Data", "Manifests");

        if (!Directory.Exists(manifestsRoot))
            return games;

        foreach (var file in Directory.GetFiles(manifestsRoot, "*.item"))
        {
            try
            {
                using var document = JsonDocument.Parse(File.ReadAllText(file));
                var root = document.RootElement;

                // Partial installs are skipped; a non-boolean flag makes GetBoolean throw, and the
                // catch below logs the error and skips the file.
                if (root.TryGetProperty("bIsIncompleteInstall", out var incompleteInstall) && incompleteInstall.GetBoolean())
                    continue;

                var displayName = root.TryGetProperty("DisplayName", out var displayNameValue) ? displayNameValue.GetString() : null;
                var installLocation = root.TryGetProperty("InstallLocation", out var installLocationValue) ? installLocationValue.GetString() : null;
                var launchExecutable = root.TryGetProperty("LaunchExecutable", out var launchExecutableValue) ? launchExecutableValue.GetString() : null;

                if (string.IsNullOrWhiteSpace(displayName) || string.IsNullOrWhiteSpace(installLocation) || !Directory.Exists(installLocation))
                    continue;

                // LaunchExecutable is relative to the install location; if it names a missing
                // file, ResolveExecutables ignores it and searches on its own.
                var explicitExePath = !string.IsNullOrWhiteSpace(launchExecutable)
                    ? Path.Combine(installLocation, launchExecutable)
                    : null;

                games.Add(BuildGameProfile(displayName, installLocation, GameLauncherSource.Epic, explicitExePath));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogError(ex);
            }
        }

        return games;
    }

    /// <summary>
    /// Enumerates GOG game keys under HKLM in both the 32-bit and native registry views; a game
    /// registered in both yields two profiles, which ScanAllInstalledGames later merges by install
    /// directory.
    /// </summary>
    private static List<GameProfile> ScanGogGames()
    {
        var games = new List<GameProfile>();
        var roots = new[]
        {
            @"SOFTWARE\WOW6432Node\GOG.com\Games",
            @"SOFTWARE\GOG.com\Games"
        };

        foreach (var root in roots)
        {
            try
            {
                using var rootKey = Registry.LocalMachine.OpenSubKey(root);
                if (rootKey is null)
                    continue;

                foreach (var subKeyName in rootKey.GetSubKeyNames())
                {
                    try
                    {
                        using var gameKey = rootKey.OpenSubKey(subKeyName);
                        if (gameKey is null)
                            continue;

                        var dependsOn = gameKey.GetValue("dependsOn") as string;
                        if (!string.IsNullOrWhiteSpace(dependsOn))
                            continue; // GOG DLC or components (e.g., UE5 Prerequisites)

                        var gameName = (gameKey.GetValue("gameName") ?? gameKey.GetValue("GAMENAME")) as string;
                        var installDir = (gameKey.GetValue("path") ?? gameKey.GetValue("PATH")) as string;
                        var explicitExecutable = (gameKey.GetValue("exe") ?? gameKey.GetValue("EXE")) as string;

                        if (string.IsNullOrWhiteSpace(gameName) || string.IsNullOrWhiteSpace(installDir) || !Directory.Exists(installDir))
                            continue;

                        // A relative exe is anchored at the install directory, and a rooted one is
                        // kept as it is.
                        if (!string.IsNullOrWhiteSpace(explicitExecutable) && !Path.IsPathRooted(explicitExecutable))
                        {
                            explicitExecutable = Path.Combine(installDir, explicitExecutable);
                        }

                        games.Add(BuildGameProfile(gameName.Trim(), installDir.TrimEnd('\\'), GameLauncherSource.Gog, explicitExecutable));
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.LogError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogError(ex);
            }
        }

        return games;
    }

    /// <summary>
    /// Collects Xbox app library folders on every ready fixed drive, both the default XboxGames
    /// folder and any folders listed in a .GamingRoot file at the drive root, then treats each
    /// child folder as one game. Errors while probing a drive are ignored silently.
    /// </summary>
    private static List<GameProfile> ScanXboxGames()
    {
        var games = new List<GameProfile>();
        var roots = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (var drive in DriveInfo.GetDrives())
        {
            try
            {
                // Only ready fixed drives are probed, which skips removable, network and empty
                // drives.
                if (!drive.IsReady || drive.DriveType != DriveType.Fixed)
                    continue;

                var rootDir = drive.RootDirectory.FullName;
                var xboxGamesDir = Path.Combine(rootDir, "XboxGames");
                if (Directory.Exists(xboxGamesDir))
                    roots.Add(xboxGamesDir);

                // Support Game Pass library folders via the .GamingRoot file
                var gamingRoot = Path.Combine(rootDir, ".GamingRoot");
                if (File.Exists(gamingRoot))
                {
                    // The file is read as raw bytes. The first 8 bytes are skipped and the rest is
                    // decoded as UTF-16 and treated as NUL-separated folder paths relative to the
                    // drive root. Files of 10 bytes or fewer are not parsed.
                    var buffer = File.ReadAllBytes(gamingRoot);
                    if (buffer.Length > 10)
                    {
                        var contents = System.Text.Encoding.Unicode.GetString(buffer, 8, buffer.Length - 8);
                        foreach (var token in contents.Split('\0', StringSplitOptions.RemoveEmptyEntries))
                        {
                            // The leading backslash is removed because Path.Combine treats
                            // "\Games" as rooted and would drop the drive; with it removed,
                            // "\Games" on D:\ becomes D:\Games.
                            var relative = token.Trim().TrimStart('\\');
                            if (string.IsNullOrWhiteSpace(relative))
                                continue;

                            var gameRootDir = Path.Combine(rootDir, relative);
                            if (Directory.Exists(gameRootDir))
                                roots.Add(gameRootDir);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        // Each child folder of a library root is treated as one game package; a root that cannot
        // be listed is ignored silently.
        foreach (var root in roots)
        {
            try
            {
                foreach (var dir in Directory.EnumerateDirectories(root))
                {
                    try
                    {
                        // When a Content subfolder exists, that folder rather than the package
                        // folder becomes the install directory.
                        var contentDir = Directory.Exists(Path.Combine(dir, "Content")) ? Path.Combine(dir, "Content") : dir;
                        var configPath = Path.Combine(contentDir, "MicrosoftGame.config");
                        // MicrosoftGame.config is looked for in Content first, then in the package
                        // folder itself.
                        if (!File.Exists(configPath)) configPath = Path.Combine(dir, "MicrosoftGame.config");

                        // The folder name is the fallback name when the config is missing,
                        // unreadable or gives only a resource reference.
                        var displayName = Path.GetFileName(dir);
                        string? explicitExePath = null;

                        if (File.Exists(configPath))
                        {
                            try
                            {
                                var doc = XDocument.Load(configPath);

                                // Extract pretty name under ShellVisuals
                                var rawName = doc.Descendants("ShellVisuals").Select(x => (string?)x.Attribute("DefaultDisplayName")).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
                                // Values starting with ms-resource: are resource references rather
                                // than displayable text, so the folder name is kept in that case.
                                if (!string.IsNullOrWhiteSpace(rawName) && !rawName.StartsWith("ms-resource:", StringComparison.OrdinalIgnoreCase))
                                    displayName = rawName.Trim();

                                // Extract compiled executable path under Executables
                                var execName = doc.Descendants("Executable").Select(x => (string?)x.Attribute("Name")).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s) && s.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
                                // Only the first Executable entry ending in .exe is used, resolved
                                // against the Content folder; if that file is absent,
                                // ResolveExecutables searches instead.
                                if (!string.IsNullOrWhiteSpace(execName))
                                {
                                    var fullPath = Path.Combine(contentDir, execName);
                                    if (File.Exists(fullPath)) explicitExePath = fullPath;
                                }
                            }
                            catch
                            {
                            }
                        }

                        var gameProfile = BuildGameProfile(displayName, contentDir, GameLauncherSource.Xbox, explicitExePath);
                        // Folders where no executable could be resolved are not added.
                        if (!string.IsNullOrWhiteSpace(gameProfile.ExecutablePath))
                        {
                            games.Add(gameProfile);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.LogError(ex);
                    }
                }
            }
            catch
            {
            }
        }

        return games;
    }

    /// <summary>
    /// Finds Battle.net titles among the uninstall entries in both registry views, matching either
    /// the publisher name or the uninstall command text.
    /// </summary>
    private static List<GameProfile> ScanBattleNetGames()
    {
        var games = new List<GameProfile>();
        var roots = new[]
        {
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"
        };

        foreach (var root in roots)
        {
            try
            {
                using var rootKey = Registry.LocalMachine.OpenSubKey(root);
                if (rootKey is null) continue;

                foreach (var subKeyName in rootKey.GetSubKeyNames())
                {
                    try
                    {
                        using var appKey = rootKey.OpenSubKey(subKeyName);
                        if (appKey is null) continue;

                        var publisher = appKey.GetValue("Publisher") as string;
                        var uninstallString = appKey.GetValue("UninstallString") as string;

                        bool isBlizzard = (!string.IsNullOrWhiteSpace(publisher) && publisher.Contains("Blizzard", StringComparison.OrdinalIgnoreCase)) ||
                                          (!string.IsNullOrWhiteSpace(uninstallString) && uninstallString.Contains("Battle.net", StringComparison.OrdinalIgnoreCase));

                        if (!isBlizzard) continue;

                        var displayName = appKey.GetValue("DisplayName") as string;
                        var installLocation = appKey.GetValue("InstallLocation") as string;

                        if (string.IsNullOrWhiteSpace(displayName) || string.IsNullOrWhiteSpace(installLocation) || !Directory.Exists(installLocation))
                            continue;

                        // Drops the launcher itself, whose entry passes the same publisher test.
                        if (IsIgnoredLauncherApp(displayName))
                            continue;

                        var profile = BuildGameProfile(displayName.Trim(), installLocation.TrimEnd('\\'), GameLauncherSource.BattleNet);
                        if (!string.IsNullOrWhiteSpace(profile.ExecutablePath))
                        {
                            games.Add(profile);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.LogError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogError(ex);
            }
        }

        return games;
    }

    /// <summary>
    /// Works in two passes: first the publisher's own registry trees, then uninstall entries whose
    /// publisher matches. The same game can be found by both passes and in both registry views;
    /// ScanAllInstalledGames collapses these duplicates.
    /// </summary>
    private static List<GameProfile> ScanEaAppGames()
    {
        var games = new List<GameProfile>();
        var eaGamesRoots = new[]
        {
            @"SOFTWARE\WOW6432Node\EA Games",
            @"SOFTWARE\EA Games",
            @"SOFTWARE\WOW6432Node\Electronic Arts",
            @"SOFTWARE\Electronic Arts"
        };

        foreach (var root in eaGamesRoots)
        {
            try
            {
                using var rootKey = Registry.LocalMachine.OpenSubKey(root);
                if (rootKey is null) continue;

                foreach (var subKeyName in rootKey.GetSubKeyNames())
                {
                    try
                    {
                        using var gameKey = rootKey.OpenSubKey(subKeyName);
                        if (gameKey is null) continue;

                        // Three value names for the install folder are tried in order. The first
                        // one present wins even if it is not a string; in that case the as-cast
                        // yields null and the key is skipped.
                        var installDir = (gameKey.GetValue("Install Dir") ?? gameKey.GetValue("InstallDir") ?? gameKey.GetValue("InstallLocation")) as string;
                        if (string.IsNullOrWhiteSpace(installDir) || !Directory.Exists(installDir))
                            continue;

                        // These subkeys may have no DisplayName, so the key name itself then
                        // serves as the game name.
                        var displayName = (gameKey.GetValue("DisplayName") as string)?.Trim() ?? subKeyName.Trim();
                        if (IsIgnoredLauncherApp(displayName))
                            continue;

                        var profile = BuildGameProfile(displayName, installDir.TrimEnd('\\'), GameLauncherSource.EaApp);
                        if (!string.IsNullOrWhiteSpace(profile.ExecutablePath))
                        {
                            games.Add(profile);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.LogError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogError(ex);
            }
        }

        var uninstallRoots = new[]
        {
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"
        };

        foreach (var root in uninstallRoots)
        {
            try
            {
                using var rootKey = Registry.LocalMachine.OpenSubKey(root);
                if (rootKey is null) continue;

                foreach (var subKeyName in rootKey.GetSubKeyNames())
                {
                    try
                    {
                        using var appKey = rootKey.OpenSubKey(subKeyName);
                        if (appKey is null) continue;

                        var publisher = appKey.GetValue("Publisher") as string;
                        if (string.IsNullOrWhiteSpace(publisher) || !publisher.Contains("Electronic Arts", StringComparison.OrdinalIgnoreCase))
                            continue;

                        var displayName = appKey.GetValue("DisplayName") as string;
                        var installLocation = appKey.GetValue("InstallLocation") as string;

                        if (string.IsNullOrWhiteSpace(displayName) || string.IsNullOrWhiteSpace(installLocation) || !Directory.Exists(installLocation))
                            continue;

                        if (IsIgnoredLauncherApp(displayName))
                            continue;

                        var profile = BuildGameProfile(displayName.Trim(), installLocation.TrimEnd('\\'), GameLauncherSource.EaApp);
                        if (!string.IsNullOrWhiteSpace(profile.ExecutablePath))
                        {
                            games.Add(profile);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.LogError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogError(ex);
            }
        }

        return games;
    }

    /// <summary>
    /// This is a substring test rather than equality: any display name containing a listed entry
    /// anywhere is treated as a launcher.
    /// </summary>
    private static bool IsIgnoredLauncherApp(string name)
    {
        return IgnoredLauncherAppNames.Any(n => name.Contains(n, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Central pipeline shared by every scanner and by CreateManualProfile. Engine detection runs
    /// first because executable and config resolution both branch on it. Executables are resolved
    /// before the config search because the tracked exe's stem is the first candidate folder name.
    /// </summary>
    private static GameProfile BuildGameProfile(string name, string installDir, GameLauncherSource launcher, string? explicitExePath = null)
    {
        var engine = DetectEngine(installDir);
        var (executablePath, launchExecutablePath) = ResolveExecutables(installDir, engine, explicitExePath);
        var configDir = ResolveConfigDirectory(name, installDir, engine, executablePath);

        // ExecutableName stays empty when nothing was resolved, and ScanAllInstalledGames filters
        // on exactly that.
        var profile = new GameProfile
        {
            Name = name,
            InstallDirectory = installDir,
            Launcher = launcher,
            Engine = engine,
            ExecutablePath = executablePath,
            ExecutableName = string.IsNullOrEmpty(executablePath) ? string.Empty : Path.GetFileName(executablePath),
            LaunchExecutablePath = launchExecutablePath,
            ConfigDirectory = configDir
        };

        // A matching JSON profile pack is recorded by id. Its relative config path is used only
        // when the normal search found no config directory; the parent folder of the resolved path
        // is taken, or the install directory if that path has no parent.
        var pack = JsonProfilePackManager.FindMatchingPack(profile);
        if (pack != null)
        {
            profile.JsonPackId = pack.PackId;
            if (string.IsNullOrWhiteSpace(profile.ConfigDirectory) && !string.IsNullOrWhiteSpace(pack.RelativeConfigPath))
            {
                var resolvedPath = JsonProfilePackManager.ResolvePackConfigPath(profile, pack);
                if (!string.IsNullOrWhiteSpace(resolvedPath))
                {
                    profile.ConfigDirectory = Path.GetDirectoryName(resolvedPath) ?? installDir;
                }
            }
        }

        return profile;
    }

    /// <summary>
    /// Classifies the install folder by marker files in a fixed order: Unreal, Unity, Source,
    /// otherwise Generic. The first match wins, and an exception in any probe, such as an
    /// unreadable subfolder during the recursive Shipping search, ends detection with Generic.
    /// </summary>
    private static GameEngineType DetectEngine(string installDir)
    {
        try
        {
            if (Directory.Exists(Path.Combine(installDir, @"Engine\Binaries")))
                return GameEngineType.UnrealEngine;

            // Searches the whole install tree for a shipping binary; ResolveExecutables runs the
            // same recursive search again for Unreal games.
            if (Directory.EnumerateFiles(installDir, "*-Win64-Shipping.exe", SearchOption.AllDirectories).Any())
                return GameEngineType.UnrealEngine;

            // Either UnityPlayer.dll at the root or any top-level folder ending in _Data is enough
            // to count as Unity.
            if (File.Exists(Path.Combine(installDir, "UnityPlayer.dll")) ||
                Directory.EnumerateDirectories(installDir, "*_Data", SearchOption.TopDirectoryOnly).Any())
            {
                return GameEngineType.Unity;
            }

            if (File.Exists(Path.Combine(installDir, "bin", "tier0.dll")) ||
                File.Exists(Path.Combine(installDir, "game", "bin", "win64", "engine2.dll")))
            {
                return GameEngineType.Source;
            }
        }
        catch
        {
        }

        return GameEngineType.Generic;
    }

    /// <summary>
    /// Returns the executable to track and the one to launch, which differ for client pairs and
    /// protected launchers. Candidates are tried in priority order: a Name/NameClient pair, the
    /// largest Unreal shipping build, the explicit path, the largest root exe, the largest exe up
    /// to two levels down, and finally start_protected_game.exe alone. If anything throws, the
    /// values set so far are returned, possibly only a launch path.
    /// </summary>
    private static (string ExecutablePath, string LaunchExecutablePath) ResolveExecutables(string installDir, GameEngineType engine, string? explicitExePath)
    {
        var executablePath = string.Empty;
        // An explicit path is used only if the file exists; otherwise it is discarded and the
        // search below decides both values.
        var launchExecutablePath = !string.IsNullOrWhiteSpace(explicitExePath) && File.Exists(explicitExePath)
            ? explicitExePath
            : string.Empty;

        try
        {
            // Only the root folder is listed here, minus helper executables that match
            // IgnoredExeKeywords.
            var allExes = Directory.EnumerateFiles(installDir, "*.exe", SearchOption.TopDirectoryOnly)
                .Where(p => !IsIgnoredExe(p))
                .ToList();

            // Pair resolution: a "<Name>Client" executable is tracked while "<Name>" is launched.
            var protectedLauncherExe = allExes.FirstOrDefault(p => Path.GetFileName(p).Equals("start_protected_game.exe", StringComparison.OrdinalIgnoreCase));

            // Only the first exe whose stem ends in "Client" is checked. Example: GameClient.exe
            // and Game.exe at the root track GameClient.exe and launch Game.exe, unless an
            // explicit launch path exists. Without a matching base exe the search moves on.
            var clientExe = allExes.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p).EndsWith("Client", StringComparison.OrdinalIgnoreCase));
            if (clientExe != null)
            {
                var stem = Path.GetFileNameWithoutExtension(clientExe);
                var baseStem = stem[..^6]; // Strip "Client"
                var baseExe = allExes.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p).Equals(baseStem, StringComparison.OrdinalIgnoreCase));
                if (baseExe != null)
                {
                    return (clientExe, string.IsNullOrWhiteSpace(launchExecutablePath) ? baseExe : launchExecutablePath);
                }
            }

            // Unreal Shipping Search (Recursive)
            if (engine == GameEngineType.UnrealEngine)
            {
                // 1. The largest Shipping executable is the one to track
                var shippingExes = Directory.EnumerateFiles(installDir, "*-Win64-Shipping.exe", SearchOption.AllDirectories)
                    .Where(p => !IsIgnoredExe(p))
                    .OrderByDescending(p => new FileInfo(p).Length)
                    .ToList();

                if (shippingExes.Count > 0)
                {
                    executablePath = shippingExes[0];
                    
                    // 2. Without an explicit launcher, prefer the protected launcher, then the first root-level executable.
                    if (string.IsNullOrWhiteSpace(launchExecutablePath))
                    {
                        launchExecutablePath = protectedLauncherExe ?? allExes.FirstOrDefault() ?? executablePath;
                    }

                    return (executablePath, launchExecutablePath);
                }
            }

            // An explicit executable fills both roles unless it is start_protected_game.exe. That
            // file only launches the game, so that case falls through: a real exe gets tracked
            // while the launcher path is kept for launch.
            if (!string.IsNullOrWhiteSpace(launchExecutablePath) && !Path.GetFileName(launchExecutablePath).Equals("start_protected_game.exe", StringComparison.OrdinalIgnoreCase))
            {
                return (launchExecutablePath, launchExecutablePath);
            }

            // Standard Single-Executable Fallback
            var eligibleExes = allExes
                .Where(p => !Path.GetFileName(p).Equals("start_protected_game.exe", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(p => new FileInfo(p).Length)
                .ToList();

            // The largest remaining root exe is tracked; launch falls back to the explicit path,
            // then start_protected_game.exe, then the tracked exe itself.
            if (eligibleExes.Count > 0)
            {
                executablePath = eligibleExes[0];
                return (executablePath, string.IsNullOrWhiteSpace(launchExecutablePath) ? protectedLauncherExe ?? executablePath : launchExecutablePath);
            }

            // With no usable root exe, the root and two levels of subfolders (for example
            // Game\Bin\x64) are searched, and the largest match is taken, with the same launch
            // fallbacks.
            var deepFallbackExes = EnumerateExesShallow(installDir, 2)
                .Where(p => !IsIgnoredExe(p) && !Path.GetFileName(p).Equals("start_protected_game.exe", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(p => new FileInfo(p).Length)
                .ToList();

            if (deepFallbackExes.Count > 0)
            {
                executablePath = deepFallbackExes[0];
                return (executablePath, string.IsNullOrWhiteSpace(launchExecutablePath) ? protectedLauncherExe ?? executablePath : launchExecutablePath);
            }

            // Absolute fallback for protected-only installs
            if (protectedLauncherExe != null)
            {
                return (protectedLauncherExe, protectedLauncherExe);
            }
        }
        catch
        {
        }

        // Reached only when nothing matched or an exception was thrown; the tracked path may be
        // empty, which keeps the profile out of ScanAllInstalledGames and out of the scanners that
        // check ExecutablePath.
        return (executablePath, launchExecutablePath);
    }

    /// <summary>
    /// Walks folders breadth-first and lazily. Depth 0 is rootDir itself, so maxDepth 2 covers the
    /// root, its children and its grandchildren. Folders that cannot be read are skipped one by one
    /// instead of aborting the whole walk.
    /// </summary>
    private static IEnumerable<string> EnumerateExesShallow(string rootDir, int maxDepth)
    {
        var queue = new Queue<(string Path, int Depth)>();
        queue.Enqueue((rootDir, 0));

        while (queue.Count > 0)
        {
            var (currentDir, depth) = queue.Dequeue();

            string[] files;
            try
            {
                files = Directory.GetFiles(currentDir, "*.exe");
            }
            catch
            {
                // A folder whose files cannot be listed is skipped together with all of its
                // subfolders.
                continue;
            }

            foreach (var file in files)
            {
                yield return file;
            }

            if (depth < maxDepth)
            {
                string[] subDirs;
                try
                {
                    subDirs = Directory.GetDirectories(currentDir);
                }
                catch
                {
                    // If the subfolders cannot be listed, the files already yielded are kept and
                    // the walk continues with the folders still queued.
                    continue;
                }

                foreach (var subDir in subDirs)
                {
                    queue.Enqueue((subDir, depth + 1));
                }
            }
        }
    }

    /// <summary>
    /// Finds a folder holding the game's settings, or returns an empty string if none is found.
    /// Candidate folder names come from the exe stem and the game name. Engine-specific locations
    /// are tried first, and any miss falls through to a generic search of user folders.
    /// </summary>
    public static string ResolveConfigDirectory(string? gameName, string installDir, GameEngineType engine, string? targetExe)
    {
        var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        var roaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        var userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        var exeStem = string.IsNullOrWhiteSpace(targetExe) ? string.Empty : Path.GetFileNameWithoutExtension(targetExe).Replace("-Win64-Shipping", "", StringComparison.OrdinalIgnoreCase);
        var safeName = Regex.Replace(gameName ?? string.Empty, @"[™®©:]", "").Trim();

        // Example: name "Foo: Bar™" with FooBar-Win64-Shipping.exe gives "FooBar" and "Foo Bar".
        // The space-free "FooBar" is removed as a duplicate, and the raw name is dropped because
        // ':' is not allowed in file names.
        var names = new[] { exeStem, safeName, safeName.Replace(" ", ""), gameName ?? string.Empty }
            .Where(s => !string.IsNullOrWhiteSpace(s) && s.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        // Unreal saves under LocalAppData\<name>\Saved\Config\<platform>; the first folder that
        // exists wins, with no check for config files inside.
        if (engine == GameEngineType.UnrealEngine)
        {
            var unrealSubPaths = new[]
            {
                Path.Combine("Saved", "Config", "Windows"),
                Path.Combine("Saved", "Config", "WindowsNoEditor"),
                Path.Combine("Saved", "Config", "WinGDK")
            };

            foreach (var name in names)
            {
                foreach (var subPath in unrealSubPaths)
                {
                    var candidate = Path.Combine(localAppData, name, subPath);
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
        }
        else if (engine == GameEngineType.Unity)
        {
            // Unity lookup is delegated to UnityEngineModule, given the exe's file name, and falls
            // back to a cfg folder in the install directory if that folder holds config files.
            var unityConfigDir = UnityEngineModule.ResolveLocalLowConfigDirectory(installDir, string.IsNullOrWhiteSpace(targetExe) ? null : Path.GetFileName(targetExe));
            if (!string.IsNullOrWhiteSpace(unityConfigDir))
            {
                return unityConfigDir;
            }

            var cfgDir = Path.Combine(installDir, "cfg");
            if (Directory.Exists(cfgDir) && HasConfigFiles(cfgDir))
            {
                return cfgDir;
            }
        }
        else if (engine == GameEngineType.Source)
        {
            // Source lookup is delegated entirely to SourceEngineModule; a miss falls through to
            // the generic search.
            var cfgDir = SourceEngineModule.ResolveCfgDirectory(installDir);
            if (!string.IsNullOrWhiteSpace(cfgDir))
            {
                return cfgDir;
            }
        }

        // Generic search order: Documents\My Games, Documents, Saved Games, LocalAppData, then
        // Roaming, skipping roots that do not exist. Within each root every candidate name is
        // tried, and for each existing game folder the settings, config, cfg and Saved subfolders
        // are checked before the game folder itself. A folder counts only if it has config files
        // at its top level.
        var roots = new[] { Path.Combine(documents, "My Games"), documents, Path.Combine(userProfile, "Saved Games"), localAppData, roaming };
        var subdirs = new[] { "settings", "config", "cfg", "Saved" };

        foreach (var root in roots.Where(Directory.Exists))
        {
            foreach (var name in names)
            {
                var gameDir = Path.Combine(root, name);
                if (!Directory.Exists(gameDir)) continue;

                foreach (var subdir in subdirs)
                {
                    var candidate = Path.Combine(gameDir, subdir);
                    if (Directory.Exists(candidate) && HasConfigFiles(candidate))
                    {
                        return candidate;
                    }
                }

                if (HasConfigFiles(gameDir))
                {
                    return gameDir;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Checks only the folder's own files against ConfigExtensions; any access error counts as no
    /// config.
    /// </summary>
    private static bool HasConfigFiles(string directory)
    {
        try
        {
            return Directory.EnumerateFiles(directory, "*.*", SearchOption.TopDirectoryOnly)
                .Any(f => ConfigExtensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase));
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Keywords are matched against the file name only, so a game inside a folder named "Support"
    /// is kept, but "MySupportTool.exe" is excluded.
    /// </summary>
    private static bool IsIgnoredExe(string path)
    {
        var file = Path.GetFileName(path);
        return IgnoredExeKeywords.Any(k => file.Contains(k, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Checks the 32-bit registry view path first, then the native one; returns null when neither
    /// holds a non-blank InstallPath.
    /// </summary>
    private static string? GetSteamInstallPath()
    {
        using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Valve\Steam");
        var val = key?.GetValue("InstallPath") as string;
        if (!string.IsNullOrWhiteSpace(val))
            return val;

        using var key2 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Valve\Steam");
        var val2 = key2?.GetValue("InstallPath") as string;
        return string.IsNullOrWhiteSpace(val2) ? null : val2;
    }

    /// <summary>
    /// Returns the first quoted value that follows the quoted key, or an empty string. The key is
    /// regex-escaped and must appear in quotes, so "name" does not match inside a longer key; a
    /// value cannot contain a quote character.
    /// </summary>
    private static string MatchVdfValue(string content, string key)
    {
        var match = Regex.Match(content, $"\"{Regex.Escape(key)}\"\\s+\"([^\"]+)\"", RegexOptions.IgnoreCase);
        return match.Success ? match.Groups[1].Value : string.Empty;
    }
}
