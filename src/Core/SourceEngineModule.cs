using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using FenvaBex.Models;

namespace FenvaBex.Core
{
    /// <summary>
    /// Static helper for Source and Source 2 titles. It rewrites the launch-argument string on the
    /// GameProfile and keeps one delimited block in autoexec.cfg.
    /// </summary>
    public static class SourceEngineModule
    {
        // Known Source engine mod folders that ship their own cfg/ directory.
        private static readonly string[] KnownSourceMods =
        {
            "csgo", "dota", "citadel", "tf", "left4dead2", "left4dead",
            "garrysmod", "cstrike", "hl2", "portal2", "portal", "dod",
            "insurgency", "nmrih"
        };

        // Managed start/end markers let us rewrite autoexec.cfg safely without
        // blowing away user-added commands on every Apply.
        private const string BlockStart = "// >>> FENVABEX START";
        /// <summary>
        /// Both markers are matched after trimming, with ordinal case-sensitive comparison.
        /// Changing either string means blocks written by earlier runs are no longer found, and a
        /// second block gets appended.
        /// </summary>
        private const string BlockEnd = "// <<< FENVABEX END";

        // Launch-arg tokens we manage. A standalone flag (no value) that
        // appears here is dropped before the new tokens are added, so
        // "-windowed" can't survive alongside "-fullscreen". +fps_max and
        // +exec take a following value, so the paired-flag lookup skips the
        // value token too; without this the old value would be left dangling
        // in launch arguments.
        private static readonly HashSet<string> ManagedStandaloneFlags =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "-novid", "-fullscreen", "-noborder", "-windowed"
            };

        /// <summary>
        /// A standalone flag drops only itself. A paired flag also drops the next token, unless
        /// that token starts with "-" or "+".
        /// </summary>
        private static readonly HashSet<string> ManagedPairedFlags =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "+fps_max", "+exec"
            };

        /// <summary>
        /// These strings are compared literally in BuildAutoexecLines. Renaming one here without
        /// updating the switch sends it to the Recommended branch.
        /// </summary>
        public static string[] AvailablePresets => new[]
        {
            "Performance (Max FPS)",
            "Balanced (Quality & Speed)",
            "Recommended (Optimized)",
            "Ultra (Maximum Visuals)"
        };

        /// <summary>
        /// Source 2 is detected only by the presence of game\bin\win64\engine2.dll under the
        /// install folder. Null or blank input counts as not Source 2.
        /// </summary>
        public static bool IsSource2(string installDir)
        {
            if (string.IsNullOrWhiteSpace(installDir)) return false;

            string engine2 = Path.Combine(installDir, "game", "bin", "win64", "engine2.dll");
            return File.Exists(engine2);
        }

        /// <summary>
        /// Finds the most likely cfg/ directory for a Source game.
        /// Prefers a known mod folder (csgo, dota, tf, ...) when one exists,
        /// then any other subfolder with a cfg/ directory, and finally the
        /// game folder's own <c>cfg</c>. Returns string.Empty if nothing exists.
        /// </summary>
        public static string ResolveCfgDirectory(string installDir)
        {
            if (string.IsNullOrWhiteSpace(installDir) || !Directory.Exists(installDir))
                return string.Empty;

            // Source 2 layouts keep mod folders under game\. If that folder is absent, the install
            // folder itself is searched.
            string gameDir = IsSource2(installDir) ? Path.Combine(installDir, "game") : installDir;
            if (!Directory.Exists(gameDir))
                gameDir = installDir;

            // Array order decides the result when several known mods have a cfg folder. For
            // example, "left4dead2" is tried before "left4dead".
            foreach (string mod in KnownSourceMods)
            {
                string candidate = Path.Combine(gameDir, mod, "cfg");
                if (Directory.Exists(candidate))
                    return candidate;
            }

            // No exact known-mod match: enumerate the folder itself looking for
            // anything with a cfg/ subfolder that isn't an engine/tool folder.
            try
            {
                // Enumeration order is not sorted, so with several unknown candidates the folder
                // returned depends on the file system.
                foreach (string dir in Directory.EnumerateDirectories(gameDir))
                {
                    string name = Path.GetFileName(dir);
                    // These three names are skipped case-insensitively even when they contain a
                    // cfg folder.
                    if (name.Equals("bin", StringComparison.OrdinalIgnoreCase) ||
                        name.Equals("core", StringComparison.OrdinalIgnoreCase) ||
                        name.Equals("platform", StringComparison.OrdinalIgnoreCase))
                        continue;

                    string candidate = Path.Combine(dir, "cfg");
                    if (Directory.Exists(candidate))
                        return candidate;
                }
            }
            catch
            {
                // A locked folder, missing permissions, or anything else that
                // makes enumeration throw should fall through to the final
                // guess rather than leaving the caller with nothing.
            }

            string fallback = Path.Combine(gameDir, "cfg");
            return Directory.Exists(fallback) ? fallback : string.Empty;
        }

        public static string ApplyProfile(GameProfile game)
        {
            // Detection always uses the install folder, even when a saved cfg folder is reused
            // below.
            bool isSource2 = IsSource2(game.InstallDirectory);

            // Use the saved cfg folder while it still exists; otherwise resolve it again.
            string cfgDir = !string.IsNullOrWhiteSpace(game.ConfigDirectory) && Directory.Exists(game.ConfigDirectory)
                ? game.ConfigDirectory
                : ResolveCfgDirectory(game.InstallDirectory);

            // Only a non-empty result is saved back. A failed lookup leaves the stored
            // ConfigDirectory unchanged.
            if (!string.IsNullOrWhiteSpace(cfgDir))
                game.ConfigDirectory = cfgDir;

            // ScreenMode 1 means fullscreen. Any other value yields -windowed plus -noborder.
            List<string> launchTokens = new List<string>
            {
                "-novid",
                game.ScreenMode == 1 ? "-fullscreen" : "-windowed"
            };
            if (game.ScreenMode != 1) launchTokens.Add("-noborder");

            launchTokens.Add("+fps_max");
            // Negative limits are clamped, so -5 becomes "0".
            launchTokens.Add(Math.Max(0, game.FpsLimit).ToString(CultureInfo.InvariantCulture));
            if (!string.IsNullOrWhiteSpace(cfgDir))
            {
                // Only reference +exec autoexec.cfg when there's actually a
                // cfg dir for it to point at, otherwise launch args would be
                // valid but silently reference a missing file.
                launchTokens.Add("+exec");
                launchTokens.Add("autoexec.cfg");
            }

            // The merge runs before the cfg check, so launch arguments change even when no
            // autoexec.cfg can be written.
            game.LaunchArguments = MergeLaunchArguments(game.LaunchArguments, launchTokens);

            if (string.IsNullOrWhiteSpace(cfgDir))
            {
                return $"Updated {(isSource2 ? "Source 2" : "Source")} launch arguments ({game.LaunchArguments}).\n\n" +
                       "Select the game's cfg folder to also generate autoexec.cfg.";
            }

            string autoexecPath = Path.Combine(cfgDir, "autoexec.cfg");
            if (File.Exists(autoexecPath))
            {
                // The backup is taken once and never overwritten. It keeps the file as it was
                // before the first managed write.
                string backupAuto = autoexecPath + ".universal.bak";
                if (!File.Exists(backupAuto)) File.Copy(autoexecPath, backupAuto, overwrite: false);
            }

            List<string> blockLines = BuildAutoexecLines(game, isSource2);
            WriteManagedAutoexecBlock(autoexecPath, blockLines);

            return $"Applied {(isSource2 ? "Source 2" : "Source")} preset '{game.SelectedPreset}' to autoexec.cfg and updated launch arguments ({game.LaunchArguments}).";
        }

        private static List<string> BuildAutoexecLines(GameProfile game, bool source2)
        {
            int fps = Math.Max(0, game.FpsLimit);

            List<string> lines = new List<string>
            {
                BlockStart,
                "// Preset: " + game.SelectedPreset,
                $"fps_max \"{fps}\""
            };

            if (source2)
            {
                lines.Add($"fps_max_ui \"{Math.Max(30, game.MenuFpsLimit)}\"");
                lines.Add("engine_low_latency_sleep_after_client_tick \"1\"");
                if (game.SelectedPreset == "Performance (Max FPS)")
                {
                    lines.Add("r_drawtracers_firstperson \"0\"");
                    lines.Add("cl_ragdoll_physics_enable \"0\"");
                }
            }
            else
            {
                lines.Add("mat_vsync \"0\"");
                lines.Add("mat_queue_mode \"2\"");
                lines.Add("m_rawinput \"1\"");
                lines.Add("m_customaccel \"0\"");

                switch (game.SelectedPreset)
                {
                    case "Performance (Max FPS)":
                        lines.Add("r_dynamic \"0\"");
                        lines.Add("r_shadows \"0\"");
                        lines.Add("mat_antialias \"0\"");
                        lines.Add("mat_forceaniso \"1\"");
                        lines.Add("mat_motion_blur_enabled \"0\"");
                        lines.Add("mat_hdr_level \"0\"");
                        lines.Add("r_decals \"32\"");
                        break;
                    case "Balanced (Quality & Speed)":
                        lines.Add("r_dynamic \"0\"");
                        lines.Add("r_shadows \"1\"");
                        lines.Add("mat_antialias \"2\"");
                        lines.Add("mat_forceaniso \"4\"");
                        lines.Add("mat_motion_blur_enabled \"0\"");
                        lines.Add("r_decals \"128\"");
                        break;
                    case "Ultra (Maximum Visuals)":
                        lines.Add("r_dynamic \"1\"");
                        lines.Add("r_shadows \"1\"");
                        lines.Add("mat_antialias \"4\"");
                        lines.Add("mat_forceaniso \"16\"");
                        lines.Add("mat_motion_blur_enabled \"0\"");
                        lines.Add("r_decals \"512\"");
                        break;
                    default: // Recommended (Optimized)
                        lines.Add("r_dynamic \"0\"");
                        lines.Add("r_shadows \"1\"");
                        lines.Add("mat_antialias \"2\"");
                        lines.Add("mat_forceaniso \"8\"");
                        lines.Add("mat_motion_blur_enabled \"0\"");
                        lines.Add("r_decals \"200\"");
                        break;
                }
            }

            lines.Add(BlockEnd);
            return lines;
        }

        private static void WriteManagedAutoexecBlock(string filePath, List<string> blockLines)
        {
            List<string> output = File.Exists(filePath)
                ? File.ReadAllLines(filePath).ToList()
                : new List<string>();

            // Only the first start marker counts, and the end marker is searched from it. A start
            // marker with no end is treated as no block: a fresh block is appended and the orphan
            // start line stays.
            int startIdx = output.FindIndex(l => l.Trim().Equals(BlockStart, StringComparison.Ordinal));
            int endIdx = startIdx >= 0
                ? output.FindIndex(startIdx, l => l.Trim().Equals(BlockEnd, StringComparison.Ordinal))
                : -1;

            if (startIdx >= 0 && endIdx >= startIdx)
            {
                // Replace the managed block in place and leave surrounding
                // user-authored commands untouched.
                output.RemoveRange(startIdx, endIdx - startIdx + 1);
                output.InsertRange(startIdx, blockLines);
            }
            else
            {
                // A blank separator is added only when the file ends with non-blank text. For
                // example, a file ending "bind x y" gets one empty line before the block.
                if (output.Count > 0 && !string.IsNullOrWhiteSpace(output[^1]))
                    output.Add(string.Empty);

                output.AddRange(blockLines);
            }

            string? directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            // File.WriteAllLines writes UTF-8 without a BOM and ends the last line with a newline.
            File.WriteAllLines(filePath, output);
        }

        /// <summary>
        /// Removes previously-managed launch tokens (including any trailing
        /// value argument for paired flags like +fps_max / +exec) so a new
        /// profile switch doesn't leave e.g. both "-windowed" and
        /// "-fullscreen" in launch_options, while preserving unrelated
        /// user-added flags.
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
                    // A value is recognised only if it does not start with "-" or "+". So in
                    // "+fps_max +exec", only the flag is dropped and "+exec" is checked next.
                    // Example: "-high +fps_max 144 -windowed" reduces to "-high" before the new
                    // tokens are appended.
                    if (i + 1 < existing.Count &&
                        !existing[i + 1].StartsWith("-") &&
                        !existing[i + 1].StartsWith("+"))
                    {
                        i++; // skip this flag's stale value too
                    }
                    continue;
                }
                tokens.Add(tok);
            }

            // New tokens always go last, so the kept user flags stay ahead of them in their
            // original order.
            tokens.AddRange(newTokens);
            return string.Join(" ", tokens);
        }

        // Mirrors the quote-aware tokenizer UnityEngineModule uses, so a quoted
        // value like "X:\Program Files\game.exe" stays a single token instead
        // of being split on the embedded space (which would corrupt the
        // launch argument string when this result is written back out).
        private static List<string> TokenizeArgs(string raw)
        {
            List<string> tokens = new List<string>();
            if (string.IsNullOrWhiteSpace(raw)) return tokens;

            bool inQuotes = false;
            StringBuilder current = new StringBuilder();
            foreach (char ch in raw)
            {
                // Quote characters stay in the token and toggle quoting. An unbalanced quote turns
                // the rest of the string into one token.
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

            if (current.Length > 0) tokens.Add(current.ToString());
            return tokens;
        }
    }
}
