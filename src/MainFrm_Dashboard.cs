/*
 * Manages the dashboard's game library and the settings of each game. Games live in
 * AppSettings.Current.Games. RefreshGameDropdown rebuilds the dropdown, and LoadSelectedGameIntoUi
 * copies the active game's fields into the controls, with _isLoadingUi stopping the selection
 * handler from reacting to these changes. The action handlers copy control values back into the
 * GameProfile, call AppSettings.Save, then pass the profile to Optimizer, and several of them call
 * SyncAutoOptimizer afterwards. Presets come from a matching JSON pack when there is one,
 * otherwise from the engine module, and the first four fill the profile cards by index.
 */
using System.Buffers;
using System.Buffers.Binary;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using FenvaBex.Core;
using FenvaBex.Helpers;
using FenvaBex.Models;

namespace FenvaBex;

public partial class MainFrm
{
    private void RefreshGameDropdown(string? selectGameId)
    {
        // While the flag is set, gameDropdown_SelectedIndexChanged returns early, so clearing and
        // refilling the list does not rewrite ActiveGameId or save. Items are added in list order,
        // so an index from Games is also a dropdown index. A null or unknown id selects index 0.
        _isLoadingUi = true;
        try
        {
            gameDropdown.Items.Clear();
            foreach (var g in AppSettings.Current.Games)
            {
                gameDropdown.Items.Add(g);
            }

            if (gameDropdown.Items.Count > 0)
            {
                int toSelect = 0;
                if (!string.IsNullOrWhiteSpace(selectGameId))
                {
                    int match = AppSettings.Current.Games.FindIndex(g => g.Id == selectGameId);
                    if (match >= 0)
                        toSelect = match;
                }
                gameDropdown.SelectedIndex = toSelect;
            }
        }
        finally
        {
            _isLoadingUi = false;
        }
        // Called after the flag is cleared, because LoadSelectedGameIntoUi sets and clears the
        // flag itself.
        LoadSelectedGameIntoUi();
    }

    private void gameDropdown_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (_isLoadingUi)
            return;

        AppSettings.Current.ActiveGameId = ActiveGame?.Id;
        AppSettings.Save();
        LoadSelectedGameIntoUi();
    }

    private void LoadSelectedGameIntoUi()
    {
        var g = ActiveGame;
        if (g == null)
        {
            lblSelectedGameMeta.Text = "No games loaded. Click Scan Games or Add .exe manually.";
            launchButton1.Text = "LAUNCH GAME";
            launchButton1.SubText = "NO GAME SELECTED";
            grpProfiles.SubTitle = "Select a game on Dashboard to tune its engine config";
            lblQosTitle.Text = "QoS DSCP 46 Tagging (No Active Game)";
            btnGameAutoOptimizes.Text = "Per-Game Optimizations...";
            return;
        }

        _isLoadingUi = true;
        try
        {
            // A matching JSON pack takes priority over the engine type for both the mode label and
            // the preset list.
            var pack = JsonProfilePackManager.FindMatchingPack(g);
            string mode;
            if (pack != null)
                mode = "JSON Pack (" + pack.GameName + ")";
            else
                mode = g.Engine switch
                {
                    GameEngineType.UnrealEngine => "Unreal Engine 4/5 Module",
                    GameEngineType.Unity => "Unity Engine Module",
                    GameEngineType.Source => "Source / Source 2 Module",
                    _ => "Universal Module"
                };

            lblSelectedGameMeta.Text = $"Launcher: {g.Launcher}  |  Exe: {g.ExecutableName}  |  Engine: {g.Engine}  |  Mode: {mode}";

            launchButton1.Text = "LAUNCH GAME";
            // Names longer than 20 characters are cut to their first 20, upper-cased, with "..."
            // appended.
            launchButton1.SubText = g.Name.Length > 20 ? g.Name.Substring(0, 20).ToUpperInvariant() + "..." : g.Name.ToUpperInvariant();
            grpProfiles.SubTitle = g.Name + " - " + mode;

            txtConfigDir.Text = g.ConfigDirectory;
            SelectDropdownByNumericValue(fpsLimitDropdown, g.FpsLimit, 0);
            // The index and the stored value are inverted: ScreenMode 0 selects index 1, and any
            // other value selects index 0. optimizeBtn_Click maps index 1 back to 0 and anything
            // else to 1.
            screenModeDropdown.SelectedIndex = g.ScreenMode == 0 ? 1 : 0;

            // The Lumen and fog toggles are shown only for Unreal games without a pack, but their
            // checked state is loaded for every game.
            bool isUe = g.Engine == GameEngineType.UnrealEngine && pack == null;
            lblLumen.Visible = lumenToggle.Visible = isUe;
            lblFog.Visible = fogToggle.Visible = isUe;
            lumenToggle.Checked = g.EnableLumen;
            fogToggle.Checked = g.EnableFog;

            profileDropdown.Items.Clear();
            string[] presets;
            if (pack != null)
            {
                presets = pack.Presets.Keys.ToArray();
            }
            else
            {
                presets = g.Engine switch
                {
                    GameEngineType.UnrealEngine => UnrealEngineModule.AvailablePresets,
                    GameEngineType.Unity => UnityEngineModule.AvailablePresets,
                    GameEngineType.Source => SourceEngineModule.AvailablePresets,
                    _ => new[] { "System Optimizations Only" }
                };
            }

            foreach (var p in presets)
            {
                profileDropdown.Items.Add(p);
            }

            // A saved preset missing from the current list falls back to the first preset.
            int presetIdx = profileDropdown.Items.IndexOf(g.SelectedPreset);
            profileDropdown.SelectedIndex = presetIdx >= 0 ? presetIdx : 0;
            UpdatePresetCardTitles(presets);
            SyncProfileCards();

            gameHighPriorityToggle.Checked = g.HighPriorityIfeo;
            gameGpuBindingToggle.Checked = g.HighPerfGpuBinding;
            lblQosTitle.Text = "QoS DSCP 46 Tagging for " + g.ExecutableName;
            qosDscpToggle.Checked = g.QosDscpEnabled;
            btnGameAutoOptimizes.Text = g.HasCustomAutoOptimizes ? "Per-Game Optimizations (Custom)..." : "Per-Game Optimizations...";
        }
        finally
        {
            _isLoadingUi = false;
        }
    }

    /// <summary>
    /// Cards map to presets by position. With fewer than four presets the trailing cards are
    /// hidden, so the single universal preset leaves only the first card visible. Presets past the
    /// fourth get no card.
    /// </summary>
    private void UpdatePresetCardTitles(string[] presets)
    {
        var cards = new[]
        {
            cardProfCompetitive,
            cardProfBalanced,
            cardProfRecommended,
            cardProfUltra
        };

        for (int i = 0; i < cards.Length; i++)
        {
            if (i < presets.Length)
            {
                cards[i].Visible = true;
                cards[i].Title = presets[i];
            }
            else
            {
                cards[i].Visible = false;
            }
        }
    }

    /// <summary>
    /// An out-of-range index leaves the selection unchanged.
    /// </summary>
    private void SelectPresetIndexIfValid(int index)
    {
        if (index >= 0 && index < profileDropdown.Items.Count)
        {
            profileDropdown.SelectedIndex = index;
        }
    }

    /// <summary>
    /// Each card's selected state mirrors the dropdown index, and an index of -1 clears all four.
    /// </summary>
    private void SyncProfileCards()
    {
        cardProfCompetitive.Selected = profileDropdown.SelectedIndex == 0;
        cardProfBalanced.Selected = profileDropdown.SelectedIndex == 1;
        cardProfRecommended.Selected = profileDropdown.SelectedIndex == 2;
        cardProfUltra.Selected = profileDropdown.SelectedIndex == 3;
    }

    private void btnScanGames_Click(object sender, EventArgs e)
    {
        var found = GameScanner.ScanAllInstalledGames();
        int added = 0;
        foreach (var g in found)
        {
            // A duplicate is detected by install directory, ignoring case. The existing profile is
            // kept, so its saved settings are not replaced by the scanned copy.
            if (!AppSettings.Current.Games.Any(x => x.InstallDirectory.Equals(g.InstallDirectory, StringComparison.OrdinalIgnoreCase)))
            {
                AppSettings.Current.Games.Add(g);
                added++;
            }
        }

        AppSettings.Save();
        RefreshGameDropdown(ActiveGame?.Id);

        // The breakdown groups every found game, including ones already in the library, by
        // launcher, largest group first.
        string breakdown = found.Count > 0
            ? "\n\nDetected by launcher:\n" + string.Join("\n", found
                .GroupBy(g => g.Launcher)
                .OrderByDescending(g => g.Count())
                .Select(g => $"• {g.Key}: {g.Count()}"))
            : string.Empty;

        MessageBox.Show($"Scan complete! Found {found.Count} installed games ({added} newly added to library).{breakdown}", "Game Scanner", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private void btnAddManualGame_Click(object sender, EventArgs e)
    {
        using (var ofd = new OpenFileDialog())
        {
            ofd.Filter = "Game Executables (*.exe)|*.exe";
            ofd.Title = "Select a Game Executable (e.g. Game-Win64-Shipping.exe)";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // A manual add does not check for duplicates, and the new profile becomes the
                // active game.
                var profile = GameScanner.CreateManualProfile(ofd.FileName, null);
                AppSettings.Current.Games.Add(profile);
                AppSettings.Current.ActiveGameId = profile.Id;
                AppSettings.Save();
                RefreshGameDropdown(profile.Id);
            }
        }
    }

    private void btnRemoveGame_Click(object sender, EventArgs e)
    {
        var g = ActiveGame;
        if (g == null)
            return;

        if (MessageBox.Show("Remove '" + g.Name + "' from FenvaBex? (This does not uninstall the game.)", "Remove Game", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            return;

        AppSettings.Current.Games.Remove(g);
        // After removal the first remaining game becomes active, or null when the library is
        // empty.
        AppSettings.Current.ActiveGameId = AppSettings.Current.Games.FirstOrDefault()?.Id;
        AppSettings.Save();
        RefreshGameDropdown(AppSettings.Current.ActiveGameId);
    }

    private void btnBrowseConfigDir_Click(object sender, EventArgs e)
    {
        var g = ActiveGame;
        if (g == null)
            return;

        using (var fbd = new FolderBrowserDialog())
        {
            fbd.Description = "Select config folder for " + g.Name + " (e.g. Saved\\Config\\Windows or cfg):";
            // The browser starts in the folder typed in the text box if it exists, otherwise in
            // the install directory.
            fbd.SelectedPath = Directory.Exists(txtConfigDir.Text) ? txtConfigDir.Text : g.InstallDirectory;
            if (fbd.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
            {
                g.ConfigDirectory = fbd.SelectedPath;
                txtConfigDir.Text = fbd.SelectedPath;
                AppSettings.Save();
            }
        }
    }

    private void autoDetectBtn_Click(object sender, EventArgs e)
    {
        // A tier needs all three values at or above its thresholds. For example, 8 GB VRAM, 32 GB
        // RAM and 3.5 GHz fail Ultra on VRAM and CPU and match Recommended. The top two tiers use
        // fixed names; if that name is not in the list, IndexOf returns -1 and the selection stays
        // as it was.
        double totalRam = HardwareDetector.GetTotalMemoryInGB();
        double vram = HardwareDetector.GetGpuVramInGB();
        double cpu = HardwareDetector.GetCpuSpeedInGhz();

        string preset;
        if (vram >= 12 && totalRam >= 32 && cpu >= 4.0)
            preset = "Ultra (Maximum Visuals)";
        else if (vram >= 8 && totalRam >= 16 && cpu >= 3.0)
            preset = "Recommended (Optimized)";
        else if (vram >= 4 && totalRam >= 8 && cpu >= 2.5)
            preset = FindMatchingPresetName("Balanced");
        else
            preset = FindMatchingPresetName("Performance", "Competitive");

        int index = profileDropdown.Items.IndexOf(preset);
        if (index >= 0)
            profileDropdown.SelectedIndex = index;
        // The message reports the dropdown's current text, which may differ from the computed
        // preset when no match was found.
        MessageBox.Show($"Based on your hardware ({vram:F0}GB VRAM, {totalRam:F0}GB RAM), we recommend: '{profileDropdown.Text}'.", "Profile Recommendation", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Returns the first item, in list order, that starts with any given prefix, ignoring case.
    /// Otherwise it returns the first item, or an empty string when the list is empty.
    /// </summary>
    private string FindMatchingPresetName(params string[] prefixes)
    {
        foreach (var item in profileDropdown.Items)
        {
            string val = item.ToString() ?? string.Empty;
            if (prefixes.Any(p => val.StartsWith(p, StringComparison.OrdinalIgnoreCase)))
                return val;
        }
        return profileDropdown.Items.Count > 0 ? profileDropdown.Items[0].ToString() ?? "" : "";
    }

    private void optimizeBtn_Click(object sender, EventArgs e)
    {
        var g = ActiveGame;
        if (g == null)
        {
            MessageBox.Show("Select a game on the Dashboard first.", "No Game Selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // The control values are saved before applying, so they persist even if
        // ApplyGameConfigPreset throws.
        g.ConfigDirectory = txtConfigDir.Text.Trim();
        g.SelectedPreset = profileDropdown.SelectedItem?.ToString() ?? "Recommended (Optimized)";
        g.FpsLimit = ParseDropdownNumericValue(fpsLimitDropdown, 0);
        g.ScreenMode = screenModeDropdown.SelectedIndex == 1 ? 0 : 1;
        g.EnableLumen = lumenToggle.Checked;
        g.EnableFog = fogToggle.Checked;
        AppSettings.Save();

        try
        {
            string result = Optimizer.ApplyGameConfigPreset(g);
            MessageBox.Show(g.Name + ":\n\n" + result, "Config Applied", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
            MessageBox.Show("Could not apply config:\n" + ex.Message, "Config Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    private void btnApplyGame_Click(object sender, EventArgs e)
    {
        var g = ActiveGame;
        if (g == null)
            return;

        // The prompt appears only when a toggle that needs elevation is on and the process is not
        // elevated. If the user presses Cancel, the handler goes on and applies without
        // restarting.
        if ((gameHighPriorityToggle.Checked || qosDscpToggle.Checked) && !Optimizer.IsAdministrator()
            && MessageBox.Show(
                "CPU High Priority and QoS DSCP 46 require Administrator privileges.\n\nRestart as Administrator now?",
                "Administrator Required",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning) == DialogResult.OK)
        {
            Optimizer.RestartAsAdministrator();
            return;
        }

        g.HighPriorityIfeo = gameHighPriorityToggle.Checked;
        g.HighPerfGpuBinding = gameGpuBindingToggle.Checked;
        g.QosDscpEnabled = qosDscpToggle.Checked;

        AppSettings.Save();
        Optimizer.ApplyAllPerGameOptimization(g);

        Optimizer.SyncAutoOptimizer();

        MessageBox.Show($"Saved & applied optimizations for {g.Name} ({g.ExecutableName}).", "Settings Applied", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private void saveBackupBtn_Click(object sender, EventArgs e)
    {
        var g = ActiveGame;
        if (g == null || string.IsNullOrWhiteSpace(g.ConfigDirectory) || !Directory.Exists(g.ConfigDirectory))
        {
            MessageBox.Show("Set a valid Config Directory for the active game first.", "Backup Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        string date = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss", System.Globalization.CultureInfo.InvariantCulture);
        // Splitting on invalid filename characters and joining the parts removes those characters,
        // so "A:B" becomes "AB".
        string safeName = string.Concat(g.Name.Split(Path.GetInvalidFileNameChars()));
        // The seconds-resolution timestamp gives each backup its own folder under BackupsPath.
        string target = Path.Combine(AppSettings.Current.BackupsPath, safeName + "-" + date);
        Directory.CreateDirectory(target);

        int count = 0;
        // Only the top level of the config directory is searched, and same-named files in the
        // target are overwritten.
        foreach (var file in Directory.GetFiles(g.ConfigDirectory, "*.*")
            .Where(f => f.EndsWith(".ini", StringComparison.OrdinalIgnoreCase) ||
                        f.EndsWith(".cfg", StringComparison.OrdinalIgnoreCase) ||
                        f.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ||
                        f.EndsWith(".config", StringComparison.OrdinalIgnoreCase)))
        {
            File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            count++;
        }

        MessageBox.Show($"Backed up {count} config file(s) to:\n{target}", "Backup Saved", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private void restoreBackupBtn_Click(object sender, EventArgs e)
    {
        var g = ActiveGame;
        if (g == null || string.IsNullOrWhiteSpace(g.ConfigDirectory) || !Directory.Exists(g.ConfigDirectory))
        {
            MessageBox.Show("Set a valid Config Directory for the active game first.", "Restore Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        using (var fbd = new FolderBrowserDialog())
        {
            fbd.Description = "Select a backup folder to restore config files from:";
            fbd.SelectedPath = Directory.Exists(AppSettings.Current.BackupsPath) ? AppSettings.Current.BackupsPath : Application.StartupPath;
            if (fbd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            int count = 0;
            // The .ini, .cfg, .json and .config files that a backup saves are copied back, and they
            // overwrite same-named files in the config directory.
            foreach (var file in Directory.GetFiles(fbd.SelectedPath, "*.*").Where(f => f.EndsWith(".ini", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".cfg", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".json", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".config", StringComparison.OrdinalIgnoreCase)))
            {
                File.Copy(file, Path.Combine(g.ConfigDirectory, Path.GetFileName(file)), true);
                count++;
            }

            MessageBox.Show($"Restored {count} config file(s) for {g.Name}.", "Backup Restored", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    private void btnOpenPacksFolder_Click(object sender, EventArgs e)
    {
        // CreateDirectory does nothing when the folder exists, so the shell always has a folder to
        // open.
        Directory.CreateDirectory(AppSettings.PacksDirectory);
        OpenInShell(AppSettings.PacksDirectory);
    }

    private void btnGameAutoOptimizes_Click(object sender, EventArgs e)
    {
        var g = ActiveGame;
        if (g == null)
        {
            MessageBox.Show("Select a game on the Dashboard first.", "No Game Selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        using (var dlg = new PerGameOptimizationsDlg(g))
        {
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // The dialog's results are copied into the profile only when it closes with OK.
                // Cancel leaves the profile untouched.
                g.MonitorGame = dlg.ResultMonitorGame;
                g.PCoresOverride = dlg.ResultPCoresOverride;
                g.AutoPowerPlanOverride = dlg.ResultAutoPowerPlanOverride;
                g.ThrottleAppsOverride = dlg.ResultThrottleAppsOverride;
                g.LaunchArguments = dlg.ResultLaunchArguments;

                AppSettings.Save();
                Optimizer.SyncAutoOptimizer();
                // The label is refreshed here because LoadSelectedGameIntoUi is not rerun after
                // the dialog.
                btnGameAutoOptimizes.Text = g.HasCustomAutoOptimizes ? "Per-Game Optimizations (Custom)..." : "Per-Game Optimizations...";
            }
        }
    }
}
