/*
 * Applies a graphics preset to a Unity game by rewriting its window-mode launch arguments and,
 * unless anti-cheat files sit in the install folder, merging preset keys into boot.config inside
 * the game's *_Data folder. ApplyProfile drives the flow: it may fill ConfigDirectory from
 * app.info, merges launch tokens, checks HasAntiCheat, locates the data folder, backs up
 * boot.config once and then merges settings. The GameProfile passed in is changed in place
 * (LaunchArguments and possibly ConfigDirectory), and a status message describes how far the run
 * got.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenvaBex.Models;

namespace FenvaBex.Core
{
    public static class UnityEngineModule
    {
        /// <summary>
        /// Each name is probed directly under the install folder as either a file or a directory,
        /// and a single hit is enough for HasAntiCheat to return true.
        /// </summary>
        private static readonly string[] AntiCheatMarkers =
        {
            "EasyAntiCheat",
            "EasyAntiCheat_EOS",
            "BattlEye",
            "EAAntiCheat",
            "start_protected_game.exe",
            "EasyAntiCheat_EOS_Setup.exe",
            "BEService_x64.exe"
        };

        // Launch-arg tokens we manage — see SourceEngineModule.MergeLaunchArguments
        // for why standalone flags and paired flags are handled differently.
        private static readonly HashSet<string> ManagedStandaloneFlags =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "-popupwindow"
            };

        /// <summary>
        /// The token after one of these flags is taken as its value unless it starts with "-", so a
        /// following "+" token is consumed as the value too.
        /// </summary>
        private static readonly HashSet<string> ManagedPairedFlags =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "-window-mode",
                "-screen-fullscreen"
            };

        /// <summary>
        /// A new array is built on each access, and these strings are the ones
        /// BuildBootConfigSettings matches, with "Recommended (Optimized)" reaching its default
        /// arm.
        /// </summary>
        public static string[] AvailablePresets => new[]
        {
            "Performance (Max FPS)",
            "Balanced (Quality & Speed)",
            "Recommended (Optimized)",
            "Ultra (Maximum Visuals)"
        };

        /// <summary>
        /// Returns null for a blank or missing install folder, when no *_Data folder exists, or
        /// when probing throws.
        /// </summary>
        public static string? FindDataDirectory(string installDir, string? exeName = null)
        {
            if (string.IsNullOrWhiteSpace(installDir)) return null;
            if (!Directory.Exists(installDir)) return null;

            try
            {
                if (!string.IsNullOrWhiteSpace(exeName))
                {
                    // Strips any path and extension from exeName, so "Game.exe" or "bin\Game.exe"
                    // both look for "Game_Data".
                    string nameOnly = Path.GetFileNameWithoutExtension(exeName);
                    string candidate = Path.Combine(installDir, nameOnly + "_Data");
                    if (Directory.Exists(candidate))
                        return candidate;
                }

                // Falls back to the first *_Data folder the file system lists, which is the one
                // used when several exist, or null when there are none.
                return Directory.EnumerateDirectories(installDir, "*_Data", SearchOption.TopDirectoryOnly)
                    .FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unity stores a game's user data in
        /// %USERPROFILE%\AppData\LocalLow\{companyName}\{productName}.
        /// Those two names are read from the first two non-empty lines of
        /// the *_Data\app.info file.
        /// </summary>
        public static string ResolveLocalLowConfigDirectory(string installDir, string? exeName = null)
        {
            string? dataDir = FindDataDirectory(installDir, exeName);
            if (string.IsNullOrWhiteSpace(dataDir)) return string.Empty;

            string appInfoPath = Path.Combine(dataDir, "app.info");
            if (!File.Exists(appInfoPath)) return string.Empty;

            try
            {
                // Trimming and dropping blank lines keeps a leading empty line from shifting which
                // lines are taken as company and product.
                string[] lines = File.ReadAllLines(appInfoPath)
                    .Select(l => l.Trim())
                    .Where(l => !string.IsNullOrWhiteSpace(l))
                    .ToArray();

                // With fewer than two usable lines there is no company/product pair, so the method
                // returns empty.
                if (lines.Length >= 2)
                {
                    string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    string candidate = Path.Combine(userProfile, "AppData", "LocalLow", lines[0], lines[1]);
                    // The LocalLow path is returned only if that folder already exists; otherwise
                    // the method ends with an empty string.
                    if (Directory.Exists(candidate)) return candidate;
                }
            }
            catch
            {
                // Fall through — caller just won't get a pre-filled Config Dir.
            }

            return string.Empty;
        }

        public static bool HasAntiCheat(string installDir)
        {
            // A blank or missing folder counts as no anti-cheat, and the catch below also yields
            // false if probing throws.
            if (string.IsNullOrWhiteSpace(installDir) || !Directory.Exists(installDir)) return false;

            try
            {
                foreach (string marker in AntiCheatMarkers)
                {
                    string probe = Path.Combine(installDir, marker);
                    if (File.Exists(probe) || Directory.Exists(probe)) return true;
                }
            }
            catch
            {
            }

            return false;
        }

        public static string ApplyProfile(GameProfile game)
        {
            // This is the only explicit throw; every other early stop returns a message after
            // launch arguments are already updated.
            if (string.IsNullOrWhiteSpace(game.InstallDirectory) || !Directory.Exists(game.InstallDirectory))
                throw new DirectoryNotFoundException("Game install directory not found.");

            // Resolution runs only when ConfigDirectory is blank, and a failed lookup leaves it
            // blank; ApplyProfile itself never reads it afterwards.
            if (string.IsNullOrWhiteSpace(game.ConfigDirectory))
            {
                string resolved = ResolveLocalLowConfigDirectory(game.InstallDirectory, game.ExecutableName);
                if (!string.IsNullOrWhiteSpace(resolved))
                    game.ConfigDirectory = resolved;
            }

            // ScreenMode 1 selects exclusive fullscreen, and any other value selects a borderless
            // popup window; both lists end with "-screen-fullscreen 1" and are appended after the
            // user's kept tokens.
            List<string> launchTokens = game.ScreenMode == 1
                ? new List<string> { "-window-mode", "exclusive", "-screen-fullscreen", "1" }
                : new List<string> { "-popupwindow", "-screen-fullscreen", "1" };
            game.LaunchArguments = MergeLaunchArguments(game.LaunchArguments, launchTokens);

            // Skip boot.config edits when anti-cheat is present instead of
            // risking a ban or a corrupted install. Launch arguments above still apply.
            if (HasAntiCheat(game.InstallDirectory))
            {
                return "Updated Unity launch arguments (" + game.LaunchArguments + ").\n\n" +
                       "Skipped *_Data\\boot.config edits automatically because anti-cheat was detected in this install folder.";
            }

            string? dataDir = FindDataDirectory(game.InstallDirectory, game.ExecutableName);
            if (string.IsNullOrWhiteSpace(dataDir))
            {
                return "Updated Unity launch arguments (" + game.LaunchArguments + ").\n\n" +
                       "No *_Data folder found for boot.config tuning.";
            }

            string bootPath = Path.Combine(dataDir, "boot.config");
            // A missing boot.config is reported rather than created.
            if (!File.Exists(bootPath))
            {
                return $"Updated Unity launch arguments ({game.LaunchArguments}).\n\nNo boot.config file found in {Path.GetFileName(dataDir)}.";
            }

            // The backup is made only when none exists, so it keeps the file as it was before the
            // first apply, and later applies never overwrite it.
            string backupPath = bootPath + ".universal.bak";
            if (!File.Exists(backupPath)) File.Copy(bootPath, backupPath, overwrite: false);

            var updates = BuildBootConfigSettings(game.SelectedPreset);
            MergeBootConfig(bootPath, updates);

            return $"Applied Unity Engine preset '{game.SelectedPreset}' to {Path.GetFileName(dataDir)}\\boot.config (multi-threaded gfx jobs & GC time-slice) and updated launch arguments.";
        }

        private static Dictionary<string, string> BuildBootConfigSettings(string preset)
        {
            // Performance gives 2, Balanced 3, Ultra 4, and "Recommended (Optimized)" or any
            // unknown preset string also gets 3.
            string gcSlice = preset switch
            {
                "Performance (Max FPS)" => "2",
                "Balanced (Quality & Speed)" => "3",
                "Ultra (Maximum Visuals)" => "4",
                _ => "3"
            };

            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["gfx-enable-gfx-jobs"] = "1",
                ["gfx-enable-native-gfx-jobs"] = "1",
                ["wait-for-native-debugger"] = "0",
                ["gc-max-time-slice"] = gcSlice
            };
        }

        private static void MergeBootConfig(string filePath, Dictionary<string, string> updates)
        {
            List<string> lines = File.ReadAllLines(filePath).ToList();
            // A copy is taken so keys can be removed as they are matched, leaving only the keys
            // that still have to be appended.
            var remaining = new Dictionary<string, string>(updates, StringComparer.OrdinalIgnoreCase);

            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                int eq = line.IndexOf('=');
                // Skips lines with no "=", lines starting with "=", and comment lines starting
                // with "#" or ";".
                if (eq <= 0 || line.StartsWith("#") || line.StartsWith(";")) continue;

                string key = line.Substring(0, eq).Trim();
                if (remaining.TryGetValue(key, out string? value))
                {
                    // The line is rewritten without its original spacing, using the file's casing
                    // of the key: under Balanced, "GC-Max-Time-Slice = 5" becomes
                    // "GC-Max-Time-Slice=3". Only the first occurrence of a key is changed,
                    // because the key is then removed from remaining.
                    lines[i] = key + "=" + value;
                    remaining.Remove(key);
                }
            }

            // Any setting that didn't already exist gets appended so this stays
            // an additive tweak, not a destructive replacement of the config.
            foreach (var kvp in remaining)
                lines.Add(kvp.Key + "=" + kvp.Value);

            // The whole file is rewritten, including any lines that were not changed.
            File.WriteAllLines(filePath, lines);
        }

        /// <summary>
        /// Example: "-screen-fullscreen 0 -popupwindow -foo" with the exclusive-mode tokens gives
        /// "-foo -window-mode exclusive -screen-fullscreen 1", because old managed flags and their
        /// values are dropped before the new ones are appended.
        /// </summary>
        private static string MergeLaunchArguments(string existingArgs, List<string> newTokens)
        {
            List<string> tokens = new List<string>();
            List<string> existing = TokenizeArgs(existingArgs);

            for (int i = 0; i < existing.Count; i++)
            {
                string tok = existing[i];
                if (ManagedStandaloneFlags.Contains(tok)) continue;
                if (ManagedPairedFlags.Contains(tok))
                {
                    // A flag at the end of the list, or one followed by a "-" token, is dropped
                    // alone.
                    if (i + 1 < existing.Count &&
                        !existing[i + 1].StartsWith("-"))
                    {
                        i++; // skip this flag's stale value too
                    }
                    continue; // drop the flag and its value together
                }
                tokens.Add(tok);
            }

            tokens.AddRange(newTokens);
            return string.Join(" ", tokens);
        }

        /// <summary>
        /// Splits on whitespace outside double quotes and keeps the quote characters in the token,
        /// so "-a \"C:\My Games\x\" -b" yields three tokens; an unbalanced quote makes the rest of
        /// the string one token.
        /// </summary>
        private static List<string> TokenizeArgs(string raw)
        {
            List<string> tokens = new List<string>();
            if (string.IsNullOrWhiteSpace(raw)) return tokens;

            bool inQuotes = false;
            StringBuilder current = new StringBuilder();
            foreach (char ch in raw)
            {
                if (ch == '"')
                {
                    inQuotes = !inQuotes;
                    current.Append(ch);
                    continue;
                }

                if (char.IsWhiteSpace(ch) && !inQuotes)
                {
                    if (current.Length > 0)
                    {
                        tokens.Add(current.ToString());
                        current.Clear();
                    }
                    continue;
                }

                current.Append(ch);
            }

            // Adds the final token, because no trailing whitespace follows it to trigger the
            // split.
            if (current.Length > 0) tokens.Add(current.ToString());
            return tokens;
        }
    }
}
