/*
 * Provides a Windows Forms editor for a game settings pack. A pack holds metadata (pack id, game
 * name, executable to match, config format, INI section and config path), one universal key/value
 * dictionary and any number of named preset dictionaries. The form keeps one GameProfilePack in
 * _pack. The grid shows whichever dictionary the scope dropdown selects, and grid or key/value
 * edits write straight into that dictionary. The metadata text boxes reach _pack only through
 * SyncMetadataFromInputs, which preview, key pulling and validation call before they use the pack.
 * A pack can start blank, come from a library game, an installed pack or a JSON file, and leaves
 * through preview, export to a file, or a library save that also links matching library games.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FenvaBex.Core;
using FenvaBex.GUI;
using FenvaBex.Helpers;
using FenvaBex.Models;

namespace FenvaBex
{
    /// <summary>
    /// Edits one pack at a time. _isSyncingUi lets code fill the controls without the change
    /// handlers reacting as if the user had made the change.
    /// </summary>
    public class ProfilePackBuilder : Form
    {
        /// <summary>
        /// This label is always item 0 of cmbScope. Adding or renaming a preset rejects this text,
        /// so no preset can share the universal slot's name.
        /// </summary>
        private const string UniversalScopeLabel = "Universal Settings (All Presets)";
        /// <summary>
        /// Always item 0 of the token dropdown. Selecting it does nothing, and the handler returns
        /// to it after each insert.
        /// </summary>
        private const string TokenPlaceholder = "-- Select Token --";

        /// <summary>
        /// Replaced as a whole by LoadPackIntoEditor. Its UniversalSettings and Presets
        /// dictionaries are changed in place by the grid and key buttons.
        /// </summary>
        private GameProfilePack _pack = new GameProfilePack();
        /// <summary>
        /// Set while code fills combos or the grid. SelectedIndexChanged, SelectionChanged and
        /// CellEndEdit handlers return early while it is true, so programmatic changes don't
        /// auto-fill fields or rebuild dictionaries.
        /// </summary>
        private bool _isSyncingUi = false;
        /// <summary>
        /// The absolute path picked in Browse. ResolveBrowsableConfigPath prefers it over resolving
        /// the portable path. It is cleared whenever another game or pack is loaded, so Pull Keys
        /// can't read a file that belongs to the previous one.
        /// </summary>
        private string lastBrowsedFullConfigPath = null;

        private IContainer components;
        private ROModernButton btnLoadInstalledPack;
        private ROModernButton btnImportJson;
        private ROModernButton btnNewPack;
        private ROGroupBox grpPackMeta;
        private Label lblPickGame;
        private ROComboBox cmbLibraryGame;
        private Label lblPackId;
        private ROTextBox txtPackId;
        private Label lblMatchExe;
        private ROTextBox txtMatchExe;
        private Label lblGameName;
        private ROTextBox txtGameName;
        private Label lblConfigFormat;
        private ROComboBox cmbConfigFormat;
        private Label lblIniSection;
        private ROTextBox txtIniSection;
        private Label lblConfigPath;
        private ROTextBox txtConfigPath;
        private ROModernButton btnBrowseConfig;
        private ROModernButton btnReadConfigKeys;
        private ROGroupBox grpPackSettings;
        private Label lblScope;
        private ROComboBox cmbScope;
        private ROModernButton btnAddPreset;
        private ROModernButton btnRenamePreset;
        private ROModernButton btnDeletePreset;
        private Label lblEntryCount;
        private Label lblKey;
        private ROTextBox txtKey;
        private Label lblValue;
        private ROTextBox txtValue;
        private Label lblToken;
        private ROComboBox cmbDynamicToken;
        private ROModernButton btnAddPair;
        private DataGridView dgvSettings;
        private DataGridViewTextBoxColumn colKey;
        private DataGridViewTextBoxColumn colValue;
        private ROModernButton btnRemoveSelectedKey;
        private ROModernButton btnPreviewJson;
        private ROModernButton btnClose;
        private ROModernButton btnExportJson;
        private ROModernButton btnSaveToLibrary;
        private ROThemeContainer roThemeContainer1;

        /// <summary>
        /// Set to true only after a successful library save, so the caller can tell after closing
        /// whether installed packs changed.
        /// </summary>
        public bool PacksChanged { get; private set; } = false;
        public ProfilePackBuilder(GameProfile initialGame = null)
        {
            // Controls must exist before styling and filling. PopulateLibraryGames selects the
            // initial game under the sync flag, so the auto-fill handler doesn't run, and the pack
            // load below fills the text boxes itself.
            InitializeComponent();
            StyleDataGrid();
            PopulateDynamicTokens();
            PopulateLibraryGames(initialGame);

            if (initialGame != null)
            {
                // A pack matching the game is edited through ClonePack. When there is none, a
                // blank pack is seeded from the game's name, executable and engine.
                var existing = JsonProfilePackManager.FindMatchingPack(initialGame);
                if (existing != null)
                {
                    LoadPackIntoEditor(JsonProfilePackManager.ClonePack(existing));
                }
                else
                {
                    CreateBlankPackForGame(initialGame);
                }
            }
            else
            {
                CreateBlankPackForGame(null);
            }
        }

        /// <summary>
        /// Applies the grid's colours and fonts in code. It also wires the inline-editor styling
        /// and the Delete key, which InitializeComponent does not handle.
        /// </summary>
        private void StyleDataGrid()
        {
            dgvSettings.DefaultCellStyle.BackColor = ROPalette.SurfaceCard;
            dgvSettings.DefaultCellStyle.ForeColor = ROPalette.TextPrimary;
            dgvSettings.DefaultCellStyle.SelectionBackColor = Color.FromArgb(66, 22, 32);
            dgvSettings.DefaultCellStyle.SelectionForeColor = Color.White;
            dgvSettings.DefaultCellStyle.Font = new Font("Segoe UI", 8.75f);
            dgvSettings.DefaultCellStyle.Padding = new Padding(6, 0, 6, 0);
            dgvSettings.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(18, 18, 25);
            dgvSettings.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(28, 28, 38);
            dgvSettings.ColumnHeadersDefaultCellStyle.ForeColor = ROPalette.TextPrimary;
            dgvSettings.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            dgvSettings.ColumnHeadersDefaultCellStyle.SelectionBackColor = Color.FromArgb(28, 28, 38);
            // Fixed 26-pixel rows. AllowUserToResizeRows is off in InitializeComponent, so this
            // height holds.
            dgvSettings.RowTemplate.Height = 26;

            // Style inline editors appearing inside cells
            dgvSettings.EditingControlShowing += (_, e) =>
            {
                if (e.Control is TextBox tb)
                {
                    tb.BackColor = Color.FromArgb(30, 30, 40);
                    tb.ForeColor = Color.White;
                    tb.BorderStyle = BorderStyle.None;
                }
            };

            dgvSettings.KeyDown += (_, e) =>
            {
                // Delete removes whole rows only when no cell is being edited, so Delete inside an
                // inline editor still deletes text. Setting Handled stops the grid's own key
                // processing.
                if (e.KeyCode == Keys.Delete && !dgvSettings.IsCurrentCellInEditMode)
                {
                    RemoveSelectedRows();
                    e.Handled = true;
                }
            };
        }

        /// <summary>
        /// Fills the token list with the placeholder first and then each token. Index 0 is selected
        /// under the sync flag, so the insert handler doesn't fire for the placeholder.
        /// </summary>
        private void PopulateDynamicTokens()
        {
            _isSyncingUi = true;
            try
            {
                cmbDynamicToken.Items.Clear();
                cmbDynamicToken.Items.Add(TokenPlaceholder);
                foreach (var token in JsonProfilePackManager.DynamicTokens)
                    cmbDynamicToken.Items.Add(token);

                cmbDynamicToken.SelectedIndex = 0;
            }
            finally { _isSyncingUi = false; }
        }

        /// <summary>
        /// Item 0 is a plain string, so SelectedLibraryGame is null for it. Game i therefore sits
        /// at index i + 1: if the initial game is the third library entry (i = 2), index 3 is
        /// selected. If no Id matches, the manual entry stays selected.
        /// </summary>
        private void PopulateLibraryGames(GameProfile initialGame)
        {
            _isSyncingUi = true;
            try
            {
                cmbLibraryGame.Items.Clear();
                cmbLibraryGame.Items.Add("(Manual / Custom Game)");

                int targetIndex = 0;
                for (int i = 0; i < AppSettings.Current.Games.Count; i++)
                {
                    var game = AppSettings.Current.Games[i];
                    cmbLibraryGame.Items.Add(game);
                    if (initialGame != null && game.Id == initialGame.Id)
                        targetIndex = i + 1;
                }

                cmbLibraryGame.SelectedIndex = targetIndex;
            }
            finally { _isSyncingUi = false; }
        }

        /// <summary>
        /// The 'as' cast yields null for the "(Manual / Custom Game)" string item, and callers
        /// treat null as manual entry.
        /// </summary>
        private GameProfile SelectedLibraryGame => cmbLibraryGame.SelectedItem as GameProfile;

        /// <summary>
        /// With a null game this gives id "custom_game", an empty name, executable and path, and
        /// the SpaceDelimited format. An Unreal Engine game gets Ini instead. Every new pack starts
        /// with four empty presets and empty universal settings.
        /// </summary>
        private void CreateBlankPackForGame(GameProfile game)
        {
            lastBrowsedFullConfigPath = null;
            bool unreal = game?.Engine == GameEngineType.UnrealEngine;
            _pack = new GameProfilePack { 
                PackId = game != null ? JsonProfilePackManager.SanitizePackId(game.Name) : "custom_game",
                GameName = game?.Name ?? string.Empty,
                MatchExecutable = game?.ExecutableName ?? string.Empty,
                ConfigFormat = unreal ? "Ini" : "SpaceDelimited",
                IniSection = "SystemSettings",
                RelativeConfigPath = GuessInitialConfigPath(game, unreal),
                UniversalSettings = new Dictionary<string, string>(),
                Presets = new Dictionary<string, Dictionary<string, string>>
                {
                    ["Performance (Max FPS)"] = new Dictionary<string, string>(),
                    ["Balanced"] = new Dictionary<string, string>(),
                    ["Recommended (Optimized)"] = new Dictionary<string, string>(),
                    ["Ultra (Maximum Visuals)"] = new Dictionary<string, string>()
                }
            };
            LoadPackIntoEditor(_pack);
        }

        /// <summary>
        /// Tries these sources in order: the matching pack's stored path, then the game's
        /// ConfigDirectory if it exists on disk, then the directory GameScanner resolves. The
        /// chosen file is turned into a portable path against the install directory. Returns an
        /// empty string for a null game or when nothing is found.
        /// </summary>
        private static string GuessInitialConfigPath(GameProfile game, bool isUnreal)
        {
            if (game == null) return string.Empty;

            var matchPack = JsonProfilePackManager.FindMatchingPack(game);
            if (matchPack != null && !string.IsNullOrWhiteSpace(matchPack.RelativeConfigPath))
                return matchPack.RelativeConfigPath;

            string resolved = game.ConfigDirectory;
            if (string.IsNullOrWhiteSpace(resolved) || !Directory.Exists(resolved))
                resolved = GameScanner.ResolveConfigDirectory(game.Name, game.InstallDirectory, game.Engine, game.ExecutablePath);

            if (!string.IsNullOrWhiteSpace(resolved) && Directory.Exists(resolved))
            {
                if (isUnreal)
                {
                    string gameUserSettingsIni = Path.Combine(resolved, "GameUserSettings.ini");
                    string engineIni = Path.Combine(resolved, "Engine.ini");
                    // GameUserSettings.ini is preferred when it exists. Otherwise the Engine.ini
                    // path is used without checking that it exists.
                    string candidate = File.Exists(gameUserSettingsIni) ? gameUserSettingsIni : engineIni;
                    return JsonProfilePackManager.MakePortableConfigPath(candidate, game.InstallDirectory);
                }
                
                // Lists only the top level of the directory. Extensions are matched
                // case-insensitively, and the first hit in enumeration order wins, because the
                // list is not sorted.
                string firstCfg = Directory.EnumerateFiles(resolved, "*.*")
                    .FirstOrDefault(f => f.EndsWith(".cfg", StringComparison.OrdinalIgnoreCase) ||
                                         f.EndsWith(".ini", StringComparison.OrdinalIgnoreCase) ||
                                         f.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ||
                                         f.EndsWith(".config", StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrWhiteSpace(firstCfg))
                    return JsonProfilePackManager.MakePortableConfigPath(firstCfg, game.InstallDirectory);
            }

            return string.Empty;
        }

        /// <summary>
        /// Before filling any control, replaces null dictionaries with empty ones and adds a preset
        /// if there are none, so the scope dropdown and the Delete rule (more than one preset)
        /// always have a preset to work with. The scope goes back to Universal. The grid is
        /// refreshed after the sync block, and that refresh sets its own flag.
        /// </summary>
        private void LoadPackIntoEditor(GameProfilePack pack)
        {
            _pack = pack;
            _pack.UniversalSettings ??= new();
            _pack.Presets ??= new();
            if (_pack.Presets.Count == 0)
                _pack.Presets["Recommended (Optimized)"] = new Dictionary<string, string>();

            _isSyncingUi = true;
            try
            {
                txtPackId.Text = _pack.PackId;
                txtGameName.Text = _pack.GameName;
                txtMatchExe.Text = _pack.MatchExecutable;
                txtConfigPath.Text = _pack.RelativeConfigPath;
                // Shows the same "SystemSettings" default that SyncMetadataFromInputs writes back
                // when the box is blank.
                txtIniSection.Text = string.IsNullOrWhiteSpace(_pack.IniSection) ? "SystemSettings" : _pack.IniSection;

                // Matches the stored format against the combo items case-insensitively. For
                // example "ini" selects item 1 ("Ini"), and an unknown or null format falls back
                // to item 0, SpaceDelimited.
                int fmtIndex = -1;
                for (int i = 0; i < cmbConfigFormat.Items.Count; i++)
                {
                    if (string.Equals(cmbConfigFormat.Items[i]?.ToString(), _pack.ConfigFormat, StringComparison.OrdinalIgnoreCase))
                    { fmtIndex = i; break; }
                }
                cmbConfigFormat.SelectedIndex = fmtIndex >= 0 ? fmtIndex : 0;
                // Called directly because setting SelectedIndex to the index it already has raises
                // no change event, which would leave the INI section box in the wrong enabled
                // state.
                UpdateIniSectionVisibility();

                RefreshScopeDropdown(UniversalScopeLabel);
            }
            finally { _isSyncingUi = false; }

            RefreshGridFromActiveScope();
        }

        /// <summary>
        /// Restores the flag's previous value instead of setting false, because LoadPackIntoEditor
        /// calls this inside its own sync block and expects the flag to stay set. The preset
        /// buttons are updated here because the SelectedIndexChanged handler is suppressed.
        /// </summary>
        private void RefreshScopeDropdown(string preferredSelection)
        {
            bool wasSyncing = _isSyncingUi;
            _isSyncingUi = true;
            try
            {
                cmbScope.Items.Clear();
                cmbScope.Items.Add(UniversalScopeLabel);
                foreach (var presetName in _pack.Presets.Keys)
                    cmbScope.Items.Add(presetName);

                // IndexOf is an exact match. A preferred name that isn't listed gives -1, and the
                // line below maps that to Universal. A blank preference also selects Universal.
                int idx = !string.IsNullOrWhiteSpace(preferredSelection) ? cmbScope.Items.IndexOf(preferredSelection) : 0;
                cmbScope.SelectedIndex = idx >= 0 ? idx : 0;

                UpdatePresetButtonsState();
            }
            finally { _isSyncingUi = wasSyncing; }
        }

        /// <summary>
        /// Index 0, or -1 when nothing is selected, both count as Universal scope.
        /// </summary>
        private bool IsUniversalScopeSelected => cmbScope.SelectedIndex <= 0;
        private string SelectedPresetName => IsUniversalScopeSelected ? null : cmbScope.SelectedItem?.ToString();

        /// <summary>
        /// Returns the live dictionary, and callers mutate it. If the selected preset name is
        /// missing from Presets, an empty dictionary is created and stored under that name, so
        /// callers never receive null.
        /// </summary>
        private Dictionary<string, string> GetActiveDictionary()
        {
            if (IsUniversalScopeSelected) return _pack.UniversalSettings;

            string name = SelectedPresetName;
            if (!_pack.Presets.TryGetValue(name, out var dict))
            {
                dict = new Dictionary<string, string>();
                _pack.Presets[name] = dict;
            }
            return dict;
        }

        private void UpdatePresetButtonsState()
        {
            bool canModifyPreset = !IsUniversalScopeSelected;
            btnRenamePreset.Enabled = canModifyPreset;
            // Universal scope can't be renamed or deleted. The last remaining preset can't be
            // deleted, and btnDeletePreset_Click checks the count again.
            btnDeletePreset.Enabled = canModifyPreset && _pack.Presets.Count > 1;
        }

        private void UpdateIniSectionVisibility()
        {
            string fmt = cmbConfigFormat.SelectedItem?.ToString() ?? "";
            bool isIni = fmt.Equals("Ini", StringComparison.OrdinalIgnoreCase);
            lblIniSection.Enabled = isIni;
            txtIniSection.Enabled = isIni;
        }

        /// <summary>
        /// Rebuilds all rows from the active dictionary under the sync flag. This stops
        /// SelectionChanged from overwriting the key and value boxes, and stops CellEndEdit from
        /// rebuilding the dictionary in the middle of the refresh.
        /// </summary>
        private void RefreshGridFromActiveScope()
        {
            var dict = GetActiveDictionary();
            _isSyncingUi = true;
            try
            {
                dgvSettings.Rows.Clear();
                foreach (var kvp in dict)
                    dgvSettings.Rows.Add(kvp.Key, kvp.Value);

                // Picks singular or plural: 1 gives "1 key", and 0 gives "0 keys".
                lblEntryCount.Text = dict.Count == 1 ? "1 key" : $"{dict.Count} keys";
            }
            finally { _isSyncingUi = false; }
        }

        /// <summary>
        /// Copies the text boxes into _pack. A blank Pack ID falls back to the game name before
        /// sanitizing. Only the file-name part of the executable is kept, so "C:\Games\X\Game.exe"
        /// becomes "Game.exe". Brackets are stripped from the section, so "[SystemSettings]"
        /// becomes "SystemSettings".
        /// </summary>
        private void SyncMetadataFromInputs()
        {
            _pack.PackId = JsonProfilePackManager.SanitizePackId(string.IsNullOrWhiteSpace(txtPackId.Text) ? txtGameName.Text : txtPackId.Text);
            _pack.GameName = txtGameName.Text.Trim();
            _pack.MatchExecutable = Path.GetFileName(txtMatchExe.Text.Trim());
            _pack.ConfigFormat = cmbConfigFormat.SelectedItem?.ToString() ?? "SpaceDelimited";
            _pack.RelativeConfigPath = txtConfigPath.Text.Trim();
            _pack.IniSection = string.IsNullOrWhiteSpace(txtIniSection.Text) ? "SystemSettings" : txtIniSection.Text.Trim().Trim('[', ']');
        }

        /// <summary>
        /// Calls SyncMetadataFromInputs first, so validation also commits the metadata. It requires
        /// a game name, an executable and at least one key somewhere. A missing ".exe" is appended,
        /// so "RustClient" is stored as "RustClient.exe". On success the error is empty.
        /// </summary>
        private bool ValidatePack(out string error)
        {
            SyncMetadataFromInputs();
            if (string.IsNullOrWhiteSpace(_pack.GameName))
            {
                error = "Enter a Game Name for this profile pack.";
                return false;
            }
            if (string.IsNullOrWhiteSpace(_pack.MatchExecutable))
            {
                error = "Enter a Match Executable (for example: RustClient.exe or Game-Win64-Shipping.exe).";
                return false;
            }
            if (!_pack.MatchExecutable.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                _pack.MatchExecutable += ".exe";

            // Counts keys across every scope. For example, 2 universal keys plus presets holding
            // 0, 3, 0 and 1 keys gives 6, so the pack passes.
            int totalEntries = _pack.UniversalSettings.Count + _pack.Presets.Values.Sum(d => d.Count);
            if (totalEntries == 0)
            {
                error = "Add at least one key/value setting in Universal Settings or a Preset before saving/exporting.";
                return false;
            }
            error = string.Empty;
            return true;
        }

        /// <summary>
        /// Only refills the text boxes and the format; _pack is untouched until the next sync. The
        /// manual entry clears the name, executable and path and sets id "custom_game", leaving the
        /// format and section as they were.
        /// </summary>
        private void cmbLibraryGame_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isSyncingUi) return;
            lastBrowsedFullConfigPath = null;

            var selected = SelectedLibraryGame;
            if (selected == null)
            {
                txtGameName.Text = string.Empty;
                txtPackId.Text = "custom_game";
                txtMatchExe.Text = string.Empty;
                txtConfigPath.Text = string.Empty;
                return;
            }

            txtGameName.Text = selected.Name;
            txtPackId.Text = JsonProfilePackManager.SanitizePackId(selected.Name);
            txtMatchExe.Text = selected.ExecutableName;

            bool unreal = selected.Engine == GameEngineType.UnrealEngine;
            string initialPath = GuessInitialConfigPath(selected, unreal);
            txtConfigPath.Text = initialPath;

            // The hard-coded indices follow the item order in InitializeComponent: 0
            // SpaceDelimited, 1 Ini, 3 Json. An empty guessed path has an empty extension, so
            // Unreal games still get Ini and any other game gets SpaceDelimited.
            string ext = Path.GetExtension(initialPath);
            if (ext.Equals(".json", StringComparison.OrdinalIgnoreCase)) cmbConfigFormat.SelectedIndex = 3;
            else if (unreal || ext.Equals(".ini", StringComparison.OrdinalIgnoreCase)) cmbConfigFormat.SelectedIndex = 1;
            else cmbConfigFormat.SelectedIndex = 0; // SpaceDelimited default
        }

        private void cmbConfigFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateIniSectionVisibility();
        }

        /// <summary>
        /// Starts the dialog in the game's config directory, then its install directory, then
        /// Documents. The full path is kept for Pull Keys, and the text box gets the portable form
        /// made against the install directory, or against null in manual mode.
        /// </summary>
        private void btnBrowseConfig_Click(object sender, EventArgs e)
        {
            var selected = SelectedLibraryGame;
            string initialDir = string.Empty;
            if (selected != null)
            {
                if (!string.IsNullOrWhiteSpace(selected.ConfigDirectory) && Directory.Exists(selected.ConfigDirectory))
                    initialDir = selected.ConfigDirectory;
                else if (!string.IsNullOrWhiteSpace(selected.InstallDirectory) && Directory.Exists(selected.InstallDirectory))
                    initialDir = selected.InstallDirectory;
            }

            using var dlg = new OpenFileDialog
            {
                Filter = "Config Files (*.ini;*.cfg;*.json;*.config;*.txt)|*.ini;*.cfg;*.json;*.config;*.txt|All Files (*.*)|*.*",
                Title = "Select Target Game Config File (.ini, .cfg, or .json)",
                InitialDirectory = Directory.Exists(initialDir) ? initialDir : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            };
            if (dlg.ShowDialog(this) != DialogResult.OK) return;
            lastBrowsedFullConfigPath = dlg.FileName;

            txtConfigPath.Text = JsonProfilePackManager.MakePortableConfigPath(dlg.FileName, selected?.InstallDirectory);

            string ext = Path.GetExtension(dlg.FileName);
            if (ext.Equals(".json", StringComparison.OrdinalIgnoreCase))
            {
                cmbConfigFormat.SelectedIndex = 3; // json
                return;
            }

            // Detects the format from at most the first 60 lines. Blank lines and lines starting
            // with ";", "#" or "//" are skipped. A bracketed line longer than two characters marks
            // a section. Other lines count as equals lines, or as space lines if they contain a
            // space. A read error is swallowed, leaving the extension and zero counts to decide.
            bool hasSections = false;
            int eqLines = 0, spaceLines = 0;
            try
            {
                foreach (var raw in File.ReadLines(dlg.FileName).Take(60))
                {
                    string line = raw.Trim();
                    if (string.IsNullOrWhiteSpace(line) || line.StartsWith(";") || line.StartsWith("#") || line.StartsWith("//")) continue;
                    if (line.Length > 2 && line.StartsWith("[") && line.EndsWith("]")) hasSections = true;
                    else if (line.Contains('=')) eqLines++;
                    else if (line.Contains(' ')) spaceLines++;
                }
            }
            catch { }

            // A .ini extension or any section header selects Ini. The section box is filled with
            // "SystemSettings" if present, otherwise the first section containing
            // "GameUserSettings", then "ScalabilityGroups", then the first section found. If no
            // sections are returned, the box keeps its text.
            if (ext.Equals(".ini", StringComparison.OrdinalIgnoreCase) || hasSections)
            {
                cmbConfigFormat.SelectedIndex = 1; // Ini
                var sections = JsonProfilePackManager.ReadIniSections(dlg.FileName);
                if (sections.Count > 0)
                {
                    string preferred = sections.FirstOrDefault(s => s.Equals("SystemSettings", StringComparison.OrdinalIgnoreCase)) 
                                    ?? sections.FirstOrDefault(s => s.Contains("GameUserSettings", StringComparison.OrdinalIgnoreCase))
                                    ?? sections.FirstOrDefault(s => s.Equals("ScalabilityGroups", StringComparison.OrdinalIgnoreCase))
                                    ?? sections[0];
                    txtIniSection.Text = preferred;
                }
            }
            else
            {
                // Equals lines must strictly outnumber space lines to pick KeyValueEquals. A tie
                // such as 5 to 5, or 0 to 0 after a read error, picks SpaceDelimited.
                if (eqLines > spaceLines) cmbConfigFormat.SelectedIndex = 2; // key=value equals list
                else cmbConfigFormat.SelectedIndex = 0; // SpaceDelimited
            }
        }

        private void btnReadConfigKeys_Click(object sender, EventArgs e)
        {
            // Syncs first so parsing uses the format and section now shown in the boxes, not
            // values left over in _pack.
            SyncMetadataFromInputs();
            string fullPath = ResolveBrowsableConfigPath();
            if (string.IsNullOrWhiteSpace(fullPath) || !File.Exists(fullPath))
            {
                MessageBox.Show("Point to an existing .ini, .cfg, or .json file using 'Browse File...' first.",
                    "Config File Not Found", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The entries the user picks are written into the active scope, replacing any value
            // already stored under the same key. Cancelling, or picking nothing, changes nothing.
            var parsed = JsonProfilePackManager.ParseConfigFile(fullPath, _pack.ConfigFormat, _pack.IniSection);
            if (parsed.Count == 0)
            {
                string fileName = Path.GetFileName(fullPath);
                // The extra hint is added only when the empty file is named Engine.ini, compared
                // case-insensitively.
                string extraNote = fileName.Equals("Engine.ini", StringComparison.OrdinalIgnoreCase)
                    ? "\n\nTip: Fresh Unreal Engine.ini files only contain path mounts by default. Browse to GameUserSettings.ini to pull existing graphics/FPS keys, or add r.* CVars manually."
                    : string.Empty;
                MessageBox.Show($"No editable key/value pairs were found in {fileName}.{extraNote}",
                    "Pull Keys", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var selectedEntries = ShowKeyPickerDialog(parsed, Path.GetFileName(fullPath));
            if (selectedEntries == null || selectedEntries.Count == 0) return;

            var activeDict = GetActiveDictionary();
            foreach (var kvp in selectedEntries)
                activeDict[kvp.Key] = kvp.Value;

            RefreshGridFromActiveScope();
        }

        /// <summary>
        /// Uses the browsed path while that file still exists. Otherwise it resolves the pack's
        /// portable path. In manual mode a blank GameProfile is passed so the resolver gets a
        /// non-null profile. Returns null when the resolved file doesn't exist.
        /// </summary>
        private string ResolveBrowsableConfigPath()
        {
            if (!string.IsNullOrWhiteSpace(lastBrowsedFullConfigPath) && File.Exists(lastBrowsedFullConfigPath))
                return lastBrowsedFullConfigPath;

            var selected = SelectedLibraryGame ?? new GameProfile();
            var resolved = JsonProfilePackManager.ResolvePackConfigPath(selected, _pack);
            return File.Exists(resolved) ? resolved : null;
        }

        private void cmbScope_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored during programmatic repopulation. RefreshScopeDropdown updates the buttons
            // itself, and its callers refresh the grid afterwards.
            if (_isSyncingUi) return;
            UpdatePresetButtonsState();
            RefreshGridFromActiveScope();
        }

        /// <summary>
        /// A cancelled prompt returns null and stops here. The trimmed name is checked
        /// case-insensitively against existing presets and the universal label, so "balanced" is
        /// rejected when "Balanced" exists. The new preset becomes the active scope.
        /// </summary>
        private void btnAddPreset_Click(object sender, EventArgs e)
        {
            string name = PromptForText("New Preset", "Enter a name for the new preset (e.g. Competitive, Balanced, Ultra):", "Custom Preset");
            if (string.IsNullOrWhiteSpace(name)) return;

            name = name.Trim();
            if (name.Equals(UniversalScopeLabel, StringComparison.OrdinalIgnoreCase) ||
                _pack.Presets.Keys.Any(k => k.Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show("A preset with that name already exists.", "Duplicate Preset",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            _pack.Presets[name] = new Dictionary<string, string>();
            RefreshScopeDropdown(name);
            RefreshGridFromActiveScope();
        }

        private void btnRenamePreset_Click(object sender, EventArgs e)
        {
            var oldName = SelectedPresetName;
            if (string.IsNullOrWhiteSpace(oldName)) return;

            string newName = PromptForText("Rename Preset", $"Enter a new name for '{oldName}':", oldName);
            if (string.IsNullOrWhiteSpace(newName)) return;

            newName = newName.Trim();
            // Compared ordinally, so a case-only change such as "balanced" to "Balanced"
            // continues. The duplicate check below leaves out the old name itself, so that
            // case-only rename isn't rejected as a clash with itself.
            if (newName.Equals(oldName, StringComparison.Ordinal)) return;
            if (newName.Equals(UniversalScopeLabel, StringComparison.OrdinalIgnoreCase) ||
                _pack.Presets.Keys.Any(k => !k.Equals(oldName, StringComparison.Ordinal) && k.Equals(newName, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show("A preset with that name already exists.", "Duplicate Preset",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Rebuilt in the original enumeration order rather than removed and re-added, so the
            // renamed preset keeps its place in the scope dropdown. The same inner dictionary is
            // carried over, so its keys are kept.
            var rebuilt = new Dictionary<string, Dictionary<string, string>>();
            foreach (var kvp in _pack.Presets)
            {
                string key = kvp.Key.Equals(oldName, StringComparison.Ordinal) ? newName : kvp.Key;
                rebuilt[key] = kvp.Value;
            }
            _pack.Presets = rebuilt;

            RefreshScopeDropdown(newName);
            RefreshGridFromActiveScope();
        }

        private void btnDeletePreset_Click(object sender, EventArgs e)
        {
            var selected = SelectedPresetName;
            // Repeats the button-state rule, so neither Universal nor the last preset can be
            // deleted. After a confirmed delete the scope returns to Universal.
            if (string.IsNullOrWhiteSpace(selected) || _pack.Presets.Count <= 1) return;

            var confirm = MessageBox.Show($"Delete preset '{selected}' and its keys?", "Delete Preset",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (confirm != DialogResult.Yes) return;

            _pack.Presets.Remove(selected);
            RefreshScopeDropdown(UniversalScopeLabel);
            RefreshGridFromActiveScope();
        }

        /// <summary>
        /// Copies the chosen token into the value box, replacing its text, then resets the dropdown
        /// to the placeholder. The reset runs under the flag so it doesn't call this handler again.
        /// </summary>
        private void cmbDynamicToken_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isSyncingUi) return;
            var token = cmbDynamicToken.SelectedItem?.ToString();
            if (string.IsNullOrWhiteSpace(token) || token == TokenPlaceholder) return;

            txtValue.Text = token;
            _isSyncingUi = true;
            cmbDynamicToken.SelectedIndex = 0;
            _isSyncingUi = false;
        }

        /// <summary>
        /// An empty value is allowed, but a key is required. Both are trimmed.
        /// </summary>
        private void btnAddPair_Click(object sender, EventArgs e)
        {
            string key = txtKey.Text.Trim();
            string val = txtValue.Text.Trim();

            if (string.IsNullOrWhiteSpace(key))
            {
                MessageBox.Show("Enter a setting key / CVar name first.", "Missing Key", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var dict = GetActiveDictionary();
            // Keys match case-insensitively. If "r.VSync" exists and "r.vsync" is entered, the old
            // entry is removed so both spellings never coexist, and the new spelling and value
            // win.
            string existingKey = dict.Keys.FirstOrDefault(k => k.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (existingKey != null && existingKey != key) dict.Remove(existingKey);

            dict[key] = val;
            txtKey.Text = string.Empty;
            txtValue.Text = string.Empty;
            RefreshGridFromActiveScope();
        }

        /// <summary>
        /// Copies the first selected row into the key and value boxes, so Add / Update Key can
        /// change it. This is skipped while the grid is being rebuilt.
        /// </summary>
        private void dgvSettings_SelectionChanged(object sender, EventArgs e)
        {
            if (_isSyncingUi || dgvSettings.SelectedRows.Count == 0) return;
            var row = dgvSettings.SelectedRows[0];
            txtKey.Text = row.Cells[0].Value?.ToString() ?? string.Empty;
            txtValue.Text = row.Cells[1].Value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Rebuilds the whole active dictionary from every grid row after an inline edit. Keys and
        /// values are trimmed, and rows with a blank key are left out. If two rows end with the
        /// same key, the lower row's value wins. Only the count label is refreshed, not the grid
        /// rows.
        /// </summary>
        private void dgvSettings_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (_isSyncingUi) return;

            var dict = GetActiveDictionary();
            dict.Clear();
            foreach (DataGridViewRow row in dgvSettings.Rows)
            {
                string k = row.Cells[0].Value?.ToString()?.Trim() ?? string.Empty;
                string v = row.Cells[1].Value?.ToString()?.Trim() ?? string.Empty;
                if (!string.IsNullOrWhiteSpace(k))
                    dict[k] = v;
            }
            lblEntryCount.Text = dict.Count == 1 ? "1 key" : $"{dict.Count} keys";
        }

        private void btnRemoveSelectedKey_Click(object sender, EventArgs e) => RemoveSelectedRows();

        /// <summary>
        /// Removes keys using the exact text shown in each selected row, then redraws the grid from
        /// the dictionary.
        /// </summary>
        private void RemoveSelectedRows()
        {
            if (dgvSettings.SelectedRows.Count == 0) return;
            var dict = GetActiveDictionary();
            foreach (DataGridViewRow row in dgvSettings.SelectedRows)
            {
                string key = row.Cells[0].Value?.ToString();
                if (!string.IsNullOrWhiteSpace(key)) dict.Remove(key);
            }
            RefreshGridFromActiveScope();
        }

        private void btnLoadInstalledPack_Click(object sender, EventArgs e)
        {
            // Reloads packs from disk first so the picker lists what is installed now. The chosen
            // pack goes through ClonePack before editing.
            JsonProfilePackManager.LoadAllPacks();
            if (JsonProfilePackManager.Packs.Count == 0)
            {
                MessageBox.Show("No installed JSON packs were found yet.", "Installed Packs",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var chosen = ShowInstalledPackPickerDialog();
            if (chosen == null) return;

            lastBrowsedFullConfigPath = null;
            LoadPackIntoEditor(JsonProfilePackManager.ClonePack(chosen));
        }

        /// <summary>
        /// The editor changes only after LoadPackIntoEditor succeeds. A failed load is logged and
        /// shown, and the current pack stays as it was.
        /// </summary>
        private void btnImportJson_Click(object sender, EventArgs e)
        {
            using var dlg = new OpenFileDialog
            {
                Filter = "Quabetro JSON Profile Pack (*.json)|*.json",
                Title = "Import JSON Profile Pack to Edit",
                InitialDirectory = Directory.Exists(AppSettings.PacksDirectory) ? AppSettings.PacksDirectory :
                    Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
            };
            if (dlg.ShowDialog(this) != DialogResult.OK) return;

            try
            {
                var pack = JsonProfilePackManager.LoadPackFromFile(dlg.FileName);
                lastBrowsedFullConfigPath = null;
                LoadPackIntoEditor(pack);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogError(ex);
                MessageBox.Show($"Could not import JSON pack:\n{ex.Message}", "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnNewPack_Click(object sender, EventArgs e)
        {
            var confirm = MessageBox.Show("Start a new blank JSON profile pack? Unsaved changes in the editor will be cleared.",
                "New Blank Pack", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (confirm != DialogResult.Yes) return;
            // Seeds the blank pack from the library selection, which is null in manual mode.
            CreateBlankPackForGame(SelectedLibraryGame);
        }

        /// <summary>
        /// Syncs but doesn't validate, so an incomplete pack can still be previewed. The dialog is
        /// titled with the sanitized Pack ID plus ".json".
        /// </summary>
        private void btnPreviewJson_Click(object sender, EventArgs e)
        {
            SyncMetadataFromInputs();
            string json = JsonProfilePackManager.SerializePack(_pack);
            using var dlg = new JsonPreviewDlg(_pack.PackId + ".json", json);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// ValidatePack has already synced and may have appended ".exe", so the file is written
        /// with the final metadata. Its default name comes from the sanitized Pack ID.
        /// </summary>
        private void btnExportJson_Click(object sender, EventArgs e)
        {
            if (!ValidatePack(out string error))
            {
                MessageBox.Show(error, "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            using var sfd = new SaveFileDialog
            {
                Filter = "Quabetro JSON Profile Pack (*.json)|*.json",
                Title = "Export JSON Profile Pack for Sharing",
                FileName = _pack.PackId + ".json",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
            };
            if (sfd.ShowDialog(this) != DialogResult.OK) return;

            try
            {
                JsonProfilePackManager.ExportPackToFile(_pack, sfd.FileName);
                MessageBox.Show($"Exported JSON pack to:\n{sfd.FileName}\n\nReady to drop straight into Discord!", 
                    "Pack Exported", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogError(ex);
                MessageBox.Show($"Failed to export JSON pack:\n{ex.Message}", "Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnSaveToLibrary_Click(object sender, EventArgs e)
        {
            if (!ValidatePack(out string error))
            {
                MessageBox.Show(error, "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // The pack is written first. Only then are matching games linked and the settings
                // saved, so no game points at a pack id before its file exists.
                string savedPath = JsonProfilePackManager.SavePackToLibrary(_pack);
                txtPackId.Text = _pack.PackId; // Keep UI updated if sanitized slightly differently

                // Link every library game that uses the pack's executable
                foreach (var game in AppSettings.Current.Games)
                {
                    // Links every game whose executable equals MatchExecutable, ignoring case.
                    // Games without an executable name are skipped.
                    if (!string.IsNullOrWhiteSpace(game.ExecutableName) &&
                        game.ExecutableName.Equals(_pack.MatchExecutable, StringComparison.OrdinalIgnoreCase))
                    {
                        game.JsonPackId = _pack.PackId;
                    }
                }
                AppSettings.Save();

                PacksChanged = true;
                MessageBox.Show($"Saved '{_pack.GameName}' pack to FenvaBex!\n\nFile: {savedPath}",
                    "Pack Saved", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogError(ex);
                MessageBox.Show($"Failed to save JSON pack:\n{ex.Message}", "Save Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnClose_Click(object sender, EventArgs e) => Close();

        // ---- Custom Theme-Consistent Dialogs ----
        private string PromptForText(string title, string message, string defaultValue)
        {
            // Returns null when the prompt is cancelled. Callers treat null and whitespace the
            // same and stop.
            using var dlg = new TextPromptDlg(title, message, defaultValue);
            return dlg.ShowDialog(this) == DialogResult.OK ? dlg.InputText : null;
        }

        private GameProfilePack ShowInstalledPackPickerDialog()
        {
            // Returns the chosen pack only on OK, otherwise null.
            using var dlg = new InstalledPackPickerDlg(JsonProfilePackManager.Packs);
            return dlg.ShowDialog(this) == DialogResult.OK ? dlg.SelectedPack : null;
        }

        private Dictionary<string, string> ShowKeyPickerDialog(Dictionary<string, string> parsed, string fileName)
        {
            // Passes the current scope text so the picker can show which scope the keys will go
            // into. Returns null on cancel.
            using var dlg = new KeyPickerDlg(parsed, fileName, cmbScope.Text);
            return dlg.ShowDialog(this) == DialogResult.OK ? dlg.SelectedEntries : null;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container when present, then lets the base form
            // dispose its controls.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds, lays out and wires every control. The format items are added in the order
        /// SpaceDelimited, Ini, KeyValueEquals, Json, and the fixed indices 0 to 3 used elsewhere
        /// depend on that order.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ProfilePackBuilder));
            btnLoadInstalledPack = new ROModernButton();
            btnImportJson = new ROModernButton();
            btnNewPack = new ROModernButton();
            grpPackMeta = new ROGroupBox();
            lblPickGame = new Label();
            cmbLibraryGame = new ROComboBox();
            lblPackId = new Label();
            txtPackId = new ROTextBox();
            lblMatchExe = new Label();
            txtMatchExe = new ROTextBox();
            lblGameName = new Label();
            txtGameName = new ROTextBox();
            lblConfigFormat = new Label();
            cmbConfigFormat = new ROComboBox();
            lblIniSection = new Label();
            txtIniSection = new ROTextBox();
            lblConfigPath = new Label();
            txtConfigPath = new ROTextBox();
            btnBrowseConfig = new ROModernButton();
            btnReadConfigKeys = new ROModernButton();
            grpPackSettings = new ROGroupBox();
            lblScope = new Label();
            cmbScope = new ROComboBox();
            btnAddPreset = new ROModernButton();
            btnRenamePreset = new ROModernButton();
            btnDeletePreset = new ROModernButton();
            lblEntryCount = new Label();
            lblKey = new Label();
            txtKey = new ROTextBox();
            lblValue = new Label();
            txtValue = new ROTextBox();
            lblToken = new Label();
            cmbDynamicToken = new ROComboBox();
            btnAddPair = new ROModernButton();
            dgvSettings = new DataGridView();
            colKey = new DataGridViewTextBoxColumn();
            colValue = new DataGridViewTextBoxColumn();
            btnRemoveSelectedKey = new ROModernButton();
            btnPreviewJson = new ROModernButton();
            btnClose = new ROModernButton();
            btnExportJson = new ROModernButton();
            btnSaveToLibrary = new ROModernButton();
            roThemeContainer1 = new ROThemeContainer();
            grpPackMeta.SuspendLayout();
            grpPackSettings.SuspendLayout();
            ((ISupportInitialize)dgvSettings).BeginInit();
            roThemeContainer1.SuspendLayout();
            SuspendLayout();
            // 
            // btnLoadInstalledPack
            // 
            btnLoadInstalledPack.AccentColor = Color.FromArgb(214, 28, 52);
            btnLoadInstalledPack.BackColor = Color.Transparent;
            btnLoadInstalledPack.CornerRadius = 5;
            btnLoadInstalledPack.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            btnLoadInstalledPack.ForeColor = Color.FromArgb(242, 242, 246);
            btnLoadInstalledPack.IsPrimaryAction = false;
            btnLoadInstalledPack.Location = new Point(14, 44);
            btnLoadInstalledPack.Name = "btnLoadInstalledPack";
            btnLoadInstalledPack.Size = new Size(152, 32);
            btnLoadInstalledPack.TabIndex = 1;
            btnLoadInstalledPack.Text = "Edit Installed Pack...";
            btnLoadInstalledPack.Click += btnLoadInstalledPack_Click;
            // 
            // btnImportJson
            // 
            btnImportJson.AccentColor = Color.FromArgb(214, 28, 52);
            btnImportJson.BackColor = Color.Transparent;
            btnImportJson.CornerRadius = 5;
            btnImportJson.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            btnImportJson.ForeColor = Color.FromArgb(242, 242, 246);
            btnImportJson.IsPrimaryAction = false;
            btnImportJson.Location = new Point(174, 44);
            btnImportJson.Name = "btnImportJson";
            btnImportJson.Size = new Size(146, 32);
            btnImportJson.TabIndex = 2;
            btnImportJson.Text = "Import .json...";
            btnImportJson.Click += btnImportJson_Click;
            // 
            // btnNewPack
            // 
            btnNewPack.AccentColor = Color.FromArgb(214, 28, 52);
            btnNewPack.BackColor = Color.Transparent;
            btnNewPack.CornerRadius = 5;
            btnNewPack.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            btnNewPack.ForeColor = Color.FromArgb(242, 242, 246);
            btnNewPack.IsPrimaryAction = false;
            btnNewPack.Location = new Point(328, 44);
            btnNewPack.Name = "btnNewPack";
            btnNewPack.Size = new Size(142, 32);
            btnNewPack.TabIndex = 3;
            btnNewPack.Text = "New Blank Pack";
            btnNewPack.Click += btnNewPack_Click;
            // 
            // grpPackMeta
            // 
            grpPackMeta.BackColor = Color.Transparent;
            grpPackMeta.Controls.Add(btnLoadInstalledPack);
            grpPackMeta.Controls.Add(lblPickGame);
            grpPackMeta.Controls.Add(btnImportJson);
            grpPackMeta.Controls.Add(cmbLibraryGame);
            grpPackMeta.Controls.Add(btnNewPack);
            grpPackMeta.Controls.Add(lblPackId);
            grpPackMeta.Controls.Add(txtPackId);
            grpPackMeta.Controls.Add(lblMatchExe);
            grpPackMeta.Controls.Add(txtMatchExe);
            grpPackMeta.Controls.Add(lblGameName);
            grpPackMeta.Controls.Add(txtGameName);
            grpPackMeta.Controls.Add(lblConfigFormat);
            grpPackMeta.Controls.Add(cmbConfigFormat);
            grpPackMeta.Controls.Add(lblIniSection);
            grpPackMeta.Controls.Add(txtIniSection);
            grpPackMeta.Controls.Add(lblConfigPath);
            grpPackMeta.Controls.Add(txtConfigPath);
            grpPackMeta.Controls.Add(btnBrowseConfig);
            grpPackMeta.Controls.Add(btnReadConfigKeys);
            grpPackMeta.Font = new Font("Segoe UI", 9.5f);
            grpPackMeta.Location = new Point(16, 54);
            grpPackMeta.Name = "grpPackMeta";
            grpPackMeta.Padding = new Padding(14, 44, 14, 14);
            grpPackMeta.Size = new Size(828, 251);
            grpPackMeta.SubTitle = "Pick an installed game or fill in metadata manually, then point to its .ini or .cfg file";
            grpPackMeta.TabIndex = 4;
            grpPackMeta.Title = "Pack Metadata & Target Config";
            // 
            // lblPickGame
            // 
            lblPickGame.AutoSize = true;
            lblPickGame.Font = new Font("Segoe UI", 8f, FontStyle.Bold);
            lblPickGame.ForeColor = Color.FromArgb(162, 162, 176);
            lblPickGame.Location = new Point(14, 85);
            lblPickGame.Name = "lblPickGame";
            lblPickGame.Size = new Size(122, 13);
            lblPickGame.TabIndex = 0;
            lblPickGame.Text = "Auto-Fill from Library:";
            // 
            // cmbLibraryGame
            // 
            cmbLibraryGame.BackColor = Color.FromArgb(22, 22, 29);
            cmbLibraryGame.DrawMode = DrawMode.OwnerDrawFixed;
            cmbLibraryGame.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbLibraryGame.Font = new Font("Segoe UI", 8.75f);
            cmbLibraryGame.ForeColor = Color.FromArgb(242, 242, 246);
            cmbLibraryGame.ItemHeight = 24;
            cmbLibraryGame.Location = new Point(14, 101);
            cmbLibraryGame.Name = "cmbLibraryGame";
            cmbLibraryGame.Size = new Size(392, 30);
            cmbLibraryGame.TabIndex = 1;
            cmbLibraryGame.SelectedIndexChanged += cmbLibraryGame_SelectedIndexChanged;
            // 
            // lblPackId
            // 
            lblPackId.AutoSize = true;
            lblPackId.Font = new Font("Segoe UI", 8f, FontStyle.Bold);
            lblPackId.ForeColor = Color.FromArgb(162, 162, 176);
            lblPackId.Location = new Point(418, 85);
            lblPackId.Name = "lblPackId";
            lblPackId.Size = new Size(104, 13);
            lblPackId.TabIndex = 2;
            lblPackId.Text = "Pack ID (filename):";
            // 
            // txtPackId
            // 
            txtPackId.BackColor = Color.Transparent;
            txtPackId.Location = new Point(418, 101);
            txtPackId.MaxLength = 128;
            txtPackId.Multiline = false;
            txtPackId.Name = "txtPackId";
            txtPackId.ReadOnly = false;
            txtPackId.Size = new Size(186, 32);
            txtPackId.TabIndex = 3;
            txtPackId.TextAlign = HorizontalAlignment.Left;
            txtPackId.UseSystemPasswordChar = false;
            // 
            // lblMatchExe
            // 
            lblMatchExe.AutoSize = true;
            lblMatchExe.Font = new Font("Segoe UI", 8f, FontStyle.Bold);
            lblMatchExe.ForeColor = Color.FromArgb(162, 162, 176);
            lblMatchExe.Location = new Point(614, 85);
            lblMatchExe.Name = "lblMatchExe";
            lblMatchExe.Size = new Size(134, 13);
            lblMatchExe.TabIndex = 4;
            lblMatchExe.Text = "Match Executable (.exe):";
            // 
            // txtMatchExe
            // 
            txtMatchExe.BackColor = Color.Transparent;
            txtMatchExe.Location = new Point(614, 101);
            txtMatchExe.MaxLength = 256;
            txtMatchExe.Multiline = false;
            txtMatchExe.Name = "txtMatchExe";
            txtMatchExe.ReadOnly = false;
            txtMatchExe.Size = new Size(200, 32);
            txtMatchExe.TabIndex = 5;
            txtMatchExe.TextAlign = HorizontalAlignment.Left;
            txtMatchExe.UseSystemPasswordChar = false;
            // 
            // lblGameName
            // 
            lblGameName.AutoSize = true;
            lblGameName.Font = new Font("Segoe UI", 8f, FontStyle.Bold);
            lblGameName.ForeColor = Color.FromArgb(162, 162, 176);
            lblGameName.Location = new Point(14, 137);
            lblGameName.Name = "lblGameName";
            lblGameName.Size = new Size(74, 13);
            lblGameName.TabIndex = 6;
            lblGameName.Text = "Game Name:";
            // 
            // txtGameName
            // 
            txtGameName.BackColor = Color.Transparent;
            txtGameName.Location = new Point(14, 153);
            txtGameName.MaxLength = 256;
            txtGameName.Multiline = false;
            txtGameName.Name = "txtGameName";
            txtGameName.ReadOnly = false;
            txtGameName.Size = new Size(260, 32);
            txtGameName.TabIndex = 7;
            txtGameName.TextAlign = HorizontalAlignment.Left;
            txtGameName.UseSystemPasswordChar = false;
            // 
            // lblConfigFormat
            // 
            lblConfigFormat.AutoSize = true;
            lblConfigFormat.Font = new Font("Segoe UI", 8f, FontStyle.Bold);
            lblConfigFormat.ForeColor = Color.FromArgb(162, 162, 176);
            lblConfigFormat.Location = new Point(284, 137);
            lblConfigFormat.Name = "lblConfigFormat";
            lblConfigFormat.Size = new Size(85, 13);
            lblConfigFormat.TabIndex = 8;
            lblConfigFormat.Text = "Config Format:";
            // 
            // cmbConfigFormat
            // 
            cmbConfigFormat.BackColor = Color.FromArgb(22, 22, 29);
            cmbConfigFormat.DrawMode = DrawMode.OwnerDrawFixed;
            cmbConfigFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbConfigFormat.Font = new Font("Segoe UI", 8.75f);
            cmbConfigFormat.ForeColor = Color.FromArgb(242, 242, 246);
            cmbConfigFormat.ItemHeight = 24;
            cmbConfigFormat.Items.AddRange(new object[] { "SpaceDelimited", "Ini", "KeyValueEquals", "Json" });
            cmbConfigFormat.Location = new Point(284, 153);
            cmbConfigFormat.Name = "cmbConfigFormat";
            cmbConfigFormat.Size = new Size(174, 30);
            cmbConfigFormat.TabIndex = 9;
            cmbConfigFormat.SelectedIndexChanged += cmbConfigFormat_SelectedIndexChanged;
            // 
            // lblIniSection
            // 
            lblIniSection.AutoSize = true;
            lblIniSection.Font = new Font("Segoe UI", 8f, FontStyle.Bold);
            lblIniSection.ForeColor = Color.FromArgb(162, 162, 176);
            lblIniSection.Location = new Point(468, 137);
            lblIniSection.Name = "lblIniSection";
            lblIniSection.Size = new Size(146, 13);
            lblIniSection.TabIndex = 10;
            lblIniSection.Text = "INI Section (for Ini format):";
            // 
            // txtIniSection
            // 
            txtIniSection.BackColor = Color.Transparent;
            txtIniSection.Location = new Point(468, 153);
            txtIniSection.MaxLength = 256;
            txtIniSection.Multiline = false;
            txtIniSection.Name = "txtIniSection";
            txtIniSection.ReadOnly = false;
            txtIniSection.Size = new Size(346, 32);
            txtIniSection.TabIndex = 11;
            txtIniSection.Text = "SystemSettings";
            txtIniSection.TextAlign = HorizontalAlignment.Left;
            txtIniSection.UseSystemPasswordChar = false;
            // 
            // lblConfigPath
            // 
            lblConfigPath.AutoSize = true;
            lblConfigPath.Font = new Font("Segoe UI", 8f, FontStyle.Bold);
            lblConfigPath.ForeColor = Color.FromArgb(162, 162, 176);
            lblConfigPath.Location = new Point(14, 189);
            lblConfigPath.Name = "lblConfigPath";
            lblConfigPath.Size = new Size(419, 13);
            lblConfigPath.TabIndex = 12;
            lblConfigPath.Text = "Config File Path (relative to install dir, or %LOCALAPPDATA% / {DOCUMENTS}):";
            // 
            // txtConfigPath
            // 
            txtConfigPath.BackColor = Color.Transparent;
            txtConfigPath.Location = new Point(14, 205);
            txtConfigPath.MaxLength = 1024;
            txtConfigPath.Multiline = false;
            txtConfigPath.Name = "txtConfigPath";
            txtConfigPath.ReadOnly = false;
            txtConfigPath.Size = new Size(548, 32);
            txtConfigPath.TabIndex = 13;
            txtConfigPath.TextAlign = HorizontalAlignment.Left;
            txtConfigPath.UseSystemPasswordChar = false;
            // 
            // btnBrowseConfig
            // 
            btnBrowseConfig.AccentColor = Color.FromArgb(214, 28, 52);
            btnBrowseConfig.BackColor = Color.Transparent;
            btnBrowseConfig.CornerRadius = 5;
            btnBrowseConfig.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            btnBrowseConfig.ForeColor = Color.FromArgb(242, 242, 246);
            btnBrowseConfig.IsPrimaryAction = false;
            btnBrowseConfig.Location = new Point(570, 205);
            btnBrowseConfig.Name = "btnBrowseConfig";
            btnBrowseConfig.Size = new Size(118, 30);
            btnBrowseConfig.TabIndex = 14;
            btnBrowseConfig.Text = "Browse File...";
            btnBrowseConfig.Click += btnBrowseConfig_Click;
            // 
            // btnReadConfigKeys
            // 
            btnReadConfigKeys.AccentColor = Color.FromArgb(214, 28, 52);
            btnReadConfigKeys.BackColor = Color.Transparent;
            btnReadConfigKeys.CornerRadius = 5;
            btnReadConfigKeys.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            btnReadConfigKeys.ForeColor = Color.FromArgb(242, 242, 246);
            btnReadConfigKeys.IsPrimaryAction = false;
            btnReadConfigKeys.Location = new Point(694, 205);
            btnReadConfigKeys.Name = "btnReadConfigKeys";
            btnReadConfigKeys.Size = new Size(120, 30);
            btnReadConfigKeys.TabIndex = 15;
            btnReadConfigKeys.Text = "Pull Keys...";
            btnReadConfigKeys.Click += btnReadConfigKeys_Click;
            // 
            // grpPackSettings
            // 
            grpPackSettings.BackColor = Color.Transparent;
            grpPackSettings.Controls.Add(lblScope);
            grpPackSettings.Controls.Add(cmbScope);
            grpPackSettings.Controls.Add(btnAddPreset);
            grpPackSettings.Controls.Add(btnRenamePreset);
            grpPackSettings.Controls.Add(btnDeletePreset);
            grpPackSettings.Controls.Add(lblEntryCount);
            grpPackSettings.Controls.Add(lblKey);
            grpPackSettings.Controls.Add(txtKey);
            grpPackSettings.Controls.Add(lblValue);
            grpPackSettings.Controls.Add(txtValue);
            grpPackSettings.Controls.Add(lblToken);
            grpPackSettings.Controls.Add(cmbDynamicToken);
            grpPackSettings.Controls.Add(btnAddPair);
            grpPackSettings.Controls.Add(dgvSettings);
            grpPackSettings.Font = new Font("Segoe UI", 9.5f);
            grpPackSettings.Location = new Point(16, 313);
            grpPackSettings.Name = "grpPackSettings";
            grpPackSettings.Padding = new Padding(14, 44, 14, 14);
            grpPackSettings.Size = new Size(828, 316);
            grpPackSettings.SubTitle = "Edit Universal Settings (applied to all presets) or preset-specific key/value overrides";
            grpPackSettings.TabIndex = 5;
            grpPackSettings.Title = "Settings & Presets Editor";
            // 
            // lblScope
            // 
            lblScope.AutoSize = true;
            lblScope.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            lblScope.ForeColor = Color.FromArgb(242, 242, 246);
            lblScope.Location = new Point(14, 51);
            lblScope.Name = "lblScope";
            lblScope.Size = new Size(48, 15);
            lblScope.TabIndex = 0;
            lblScope.Text = "Editing:";
            // 
            // cmbScope
            // 
            cmbScope.BackColor = Color.FromArgb(22, 22, 29);
            cmbScope.DrawMode = DrawMode.OwnerDrawFixed;
            cmbScope.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbScope.Font = new Font("Segoe UI", 8.75f, FontStyle.Bold);
            cmbScope.ForeColor = Color.FromArgb(242, 242, 246);
            cmbScope.ItemHeight = 24;
            cmbScope.Location = new Point(70, 44);
            cmbScope.Name = "cmbScope";
            cmbScope.Size = new Size(342, 30);
            cmbScope.TabIndex = 1;
            cmbScope.SelectedIndexChanged += cmbScope_SelectedIndexChanged;
            // 
            // btnAddPreset
            // 
            btnAddPreset.AccentColor = Color.FromArgb(214, 28, 52);
            btnAddPreset.BackColor = Color.Transparent;
            btnAddPreset.CornerRadius = 5;
            btnAddPreset.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            btnAddPreset.ForeColor = Color.FromArgb(242, 242, 246);
            btnAddPreset.IsPrimaryAction = false;
            btnAddPreset.Location = new Point(420, 44);
            btnAddPreset.Name = "btnAddPreset";
            btnAddPreset.Size = new Size(106, 30);
            btnAddPreset.TabIndex = 2;
            btnAddPreset.Text = "+ New Preset";
            btnAddPreset.Click += btnAddPreset_Click;
            // 
            // btnRenamePreset
            // 
            btnRenamePreset.AccentColor = Color.FromArgb(214, 28, 52);
            btnRenamePreset.BackColor = Color.Transparent;
            btnRenamePreset.CornerRadius = 5;
            btnRenamePreset.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            btnRenamePreset.ForeColor = Color.FromArgb(242, 242, 246);
            btnRenamePreset.IsPrimaryAction = false;
            btnRenamePreset.Location = new Point(532, 44);
            btnRenamePreset.Name = "btnRenamePreset";
            btnRenamePreset.Size = new Size(92, 30);
            btnRenamePreset.TabIndex = 3;
            btnRenamePreset.Text = "Rename";
            btnRenamePreset.Click += btnRenamePreset_Click;
            // 
            // btnDeletePreset
            // 
            btnDeletePreset.AccentColor = Color.FromArgb(244, 63, 94);
            btnDeletePreset.BackColor = Color.Transparent;
            btnDeletePreset.CornerRadius = 5;
            btnDeletePreset.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            btnDeletePreset.ForeColor = Color.FromArgb(242, 242, 246);
            btnDeletePreset.IsPrimaryAction = false;
            btnDeletePreset.Location = new Point(630, 44);
            btnDeletePreset.Name = "btnDeletePreset";
            btnDeletePreset.Size = new Size(92, 30);
            btnDeletePreset.TabIndex = 4;
            btnDeletePreset.Text = "Delete";
            btnDeletePreset.Click += btnDeletePreset_Click;
            // 
            // lblEntryCount
            // 
            lblEntryCount.Font = new Font("Segoe UI", 8.25f, FontStyle.Bold);
            lblEntryCount.ForeColor = Color.FromArgb(162, 162, 176);
            lblEntryCount.Location = new Point(726, 51);
            lblEntryCount.Name = "lblEntryCount";
            lblEntryCount.Size = new Size(88, 18);
            lblEntryCount.TabIndex = 5;
            lblEntryCount.Text = "0 keys";
            lblEntryCount.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lblKey
            // 
            lblKey.AutoSize = true;
            lblKey.Font = new Font("Segoe UI", 8f, FontStyle.Bold);
            lblKey.ForeColor = Color.FromArgb(162, 162, 176);
            lblKey.Location = new Point(14, 82);
            lblKey.Name = "lblKey";
            lblKey.Size = new Size(103, 13);
            lblKey.TabIndex = 6;
            lblKey.Text = "Setting Key / CVar:";
            // 
            // txtKey
            // 
            txtKey.BackColor = Color.Transparent;
            txtKey.Location = new Point(14, 98);
            txtKey.MaxLength = 256;
            txtKey.Multiline = false;
            txtKey.Name = "txtKey";
            txtKey.ReadOnly = false;
            txtKey.Size = new Size(256, 32);
            txtKey.TabIndex = 7;
            txtKey.TextAlign = HorizontalAlignment.Left;
            txtKey.UseSystemPasswordChar = false;
            // 
            // lblValue
            // 
            lblValue.AutoSize = true;
            lblValue.Font = new Font("Segoe UI", 8f, FontStyle.Bold);
            lblValue.ForeColor = Color.FromArgb(162, 162, 176);
            lblValue.Location = new Point(278, 82);
            lblValue.Name = "lblValue";
            lblValue.Size = new Size(38, 13);
            lblValue.TabIndex = 8;
            lblValue.Text = "Value:";
            // 
            // txtValue
            // 
            txtValue.BackColor = Color.Transparent;
            txtValue.Location = new Point(278, 98);
            txtValue.MaxLength = 512;
            txtValue.Multiline = false;
            txtValue.Name = "txtValue";
            txtValue.ReadOnly = false;
            txtValue.Size = new Size(200, 32);
            txtValue.TabIndex = 9;
            txtValue.TextAlign = HorizontalAlignment.Left;
            txtValue.UseSystemPasswordChar = false;
            // 
            // lblToken
            // 
            lblToken.AutoSize = true;
            lblToken.Font = new Font("Segoe UI", 8f, FontStyle.Bold);
            lblToken.ForeColor = Color.FromArgb(162, 162, 176);
            lblToken.Location = new Point(486, 82);
            lblToken.Name = "lblToken";
            lblToken.Size = new Size(121, 13);
            lblToken.TabIndex = 10;
            lblToken.Text = "Insert Dynamic Token:";
            // 
            // cmbDynamicToken
            // 
            cmbDynamicToken.BackColor = Color.FromArgb(22, 22, 29);
            cmbDynamicToken.DrawMode = DrawMode.OwnerDrawFixed;
            cmbDynamicToken.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDynamicToken.Font = new Font("Segoe UI", 8.5f);
            cmbDynamicToken.ForeColor = Color.FromArgb(242, 242, 246);
            cmbDynamicToken.ItemHeight = 24;
            cmbDynamicToken.Location = new Point(486, 98);
            cmbDynamicToken.Name = "cmbDynamicToken";
            cmbDynamicToken.Size = new Size(174, 30);
            cmbDynamicToken.TabIndex = 11;
            cmbDynamicToken.SelectedIndexChanged += cmbDynamicToken_SelectedIndexChanged;
            // 
            // btnAddPair
            // 
            btnAddPair.AccentColor = Color.FromArgb(214, 28, 52);
            btnAddPair.BackColor = Color.Transparent;
            btnAddPair.CornerRadius = 5;
            btnAddPair.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            btnAddPair.ForeColor = Color.FromArgb(242, 242, 246);
            btnAddPair.IsPrimaryAction = true;
            btnAddPair.Location = new Point(668, 98);
            btnAddPair.Name = "btnAddPair";
            btnAddPair.Size = new Size(146, 30);
            btnAddPair.TabIndex = 12;
            btnAddPair.Text = "Add / Update Key";
            btnAddPair.Click += btnAddPair_Click;
            // 
            // dgvSettings
            // 
            dgvSettings.AllowUserToAddRows = false;
            dgvSettings.AllowUserToDeleteRows = false;
            dgvSettings.AllowUserToResizeRows = false;
            dgvSettings.BackgroundColor = Color.FromArgb(15, 15, 20);
            dgvSettings.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dgvSettings.ColumnHeadersHeight = 28;
            dgvSettings.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dgvSettings.Columns.AddRange(new DataGridViewColumn[] { colKey, colValue });
            dgvSettings.EnableHeadersVisualStyles = false;
            dgvSettings.GridColor = Color.FromArgb(36, 36, 48);
            dgvSettings.Location = new Point(14, 136);
            dgvSettings.Name = "dgvSettings";
            dgvSettings.RowHeadersVisible = false;
            dgvSettings.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvSettings.Size = new Size(800, 166);
            dgvSettings.TabIndex = 13;
            dgvSettings.CellEndEdit += dgvSettings_CellEndEdit;
            dgvSettings.SelectionChanged += dgvSettings_SelectionChanged;
            // 
            // colKey
            // 
            colKey.HeaderText = "Setting Key / CVar";
            colKey.Name = "colKey";
            colKey.Width = 420;
            // 
            // colValue
            // 
            colValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            colValue.HeaderText = "Value";
            colValue.Name = "colValue";
            // 
            // btnRemoveSelectedKey
            // 
            btnRemoveSelectedKey.AccentColor = Color.FromArgb(244, 63, 94);
            btnRemoveSelectedKey.BackColor = Color.Transparent;
            btnRemoveSelectedKey.CornerRadius = 5;
            btnRemoveSelectedKey.Font = new Font("Segoe UI", 8.75f, FontStyle.Bold);
            btnRemoveSelectedKey.ForeColor = Color.FromArgb(242, 242, 246);
            btnRemoveSelectedKey.IsPrimaryAction = false;
            btnRemoveSelectedKey.Location = new Point(16, 639);
            btnRemoveSelectedKey.Name = "btnRemoveSelectedKey";
            btnRemoveSelectedKey.Size = new Size(152, 36);
            btnRemoveSelectedKey.TabIndex = 6;
            btnRemoveSelectedKey.Text = "Remove Selected";
            btnRemoveSelectedKey.Click += btnRemoveSelectedKey_Click;
            // 
            // btnPreviewJson
            // 
            btnPreviewJson.AccentColor = Color.FromArgb(214, 28, 52);
            btnPreviewJson.BackColor = Color.Transparent;
            btnPreviewJson.CornerRadius = 5;
            btnPreviewJson.Font = new Font("Segoe UI", 8.75f, FontStyle.Bold);
            btnPreviewJson.ForeColor = Color.FromArgb(242, 242, 246);
            btnPreviewJson.IsPrimaryAction = false;
            btnPreviewJson.Location = new Point(176, 639);
            btnPreviewJson.Name = "btnPreviewJson";
            btnPreviewJson.Size = new Size(124, 36);
            btnPreviewJson.TabIndex = 7;
            btnPreviewJson.Text = "Preview JSON";
            btnPreviewJson.Click += btnPreviewJson_Click;
            // 
            // btnClose
            // 
            btnClose.AccentColor = Color.FromArgb(214, 28, 52);
            btnClose.BackColor = Color.Transparent;
            btnClose.CornerRadius = 5;
            btnClose.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            btnClose.ForeColor = Color.FromArgb(242, 242, 246);
            btnClose.IsPrimaryAction = false;
            btnClose.Location = new Point(430, 639);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(96, 36);
            btnClose.TabIndex = 8;
            btnClose.Text = "Close";
            btnClose.Click += btnClose_Click;
            // 
            // btnExportJson
            // 
            btnExportJson.AccentColor = Color.FromArgb(214, 28, 52);
            btnExportJson.BackColor = Color.Transparent;
            btnExportJson.CornerRadius = 5;
            btnExportJson.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            btnExportJson.ForeColor = Color.FromArgb(242, 242, 246);
            btnExportJson.IsPrimaryAction = false;
            btnExportJson.Location = new Point(534, 639);
            btnExportJson.Name = "btnExportJson";
            btnExportJson.Size = new Size(144, 36);
            btnExportJson.TabIndex = 9;
            btnExportJson.Text = "Export .json...";
            btnExportJson.Click += btnExportJson_Click;
            // 
            // btnSaveToLibrary
            // 
            btnSaveToLibrary.AccentColor = Color.FromArgb(214, 28, 52);
            btnSaveToLibrary.BackColor = Color.Transparent;
            btnSaveToLibrary.CornerRadius = 5;
            btnSaveToLibrary.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            btnSaveToLibrary.ForeColor = Color.FromArgb(242, 242, 246);
            btnSaveToLibrary.IsPrimaryAction = true;
            btnSaveToLibrary.Location = new Point(686, 639);
            btnSaveToLibrary.Name = "btnSaveToLibrary";
            btnSaveToLibrary.Size = new Size(158, 36);
            btnSaveToLibrary.TabIndex = 10;
            btnSaveToLibrary.Text = "Save to Quabetro";
            btnSaveToLibrary.Click += btnSaveToLibrary_Click;
            // 
            // roThemeContainer1
            // 
            roThemeContainer1.BackColor = Color.FromArgb(9, 9, 12);
            roThemeContainer1.BorderStyle = FormBorderStyle.None;
            roThemeContainer1.Controls.Add(btnSaveToLibrary);
            roThemeContainer1.Controls.Add(btnExportJson);
            roThemeContainer1.Controls.Add(btnClose);
            roThemeContainer1.Controls.Add(grpPackMeta);
            roThemeContainer1.Controls.Add(btnPreviewJson);
            roThemeContainer1.Controls.Add(grpPackSettings);
            roThemeContainer1.Controls.Add(btnRemoveSelectedKey);
            roThemeContainer1.Dock = DockStyle.Fill;
            roThemeContainer1.Font = new Font("Segoe UI", 10.5f, FontStyle.Bold);
            roThemeContainer1.Image = FenvaBex.Properties.Resources.OptimizerLogo;
            roThemeContainer1.Location = new Point(0, 0);
            roThemeContainer1.Movable = true;
            roThemeContainer1.Name = "roThemeContainer1";
            roThemeContainer1.Sizable = false;
            roThemeContainer1.Size = new Size(860, 687);
            roThemeContainer1.SmartBounds = true;
            roThemeContainer1.StartPosition = FormStartPosition.CenterParent;
            roThemeContainer1.SubHeader = "";
            roThemeContainer1.TabIndex = 11;
            roThemeContainer1.Text = "Profile Pack Builder";
            roThemeContainer1.TransparencyKey = Color.Empty;
            roThemeContainer1.Transparent = false;
            // 
            // ProfilePackBuilder
            // 
            AutoScaleDimensions = new SizeF(7f, 15f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(9, 9, 12);
            ClientSize = new Size(860, 687);
            Controls.Add(roThemeContainer1);
            ForeColor = Color.FromArgb(242, 242, 246);
            FormBorderStyle = FormBorderStyle.None;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProfilePackBuilder";
            StartPosition = FormStartPosition.CenterParent;
            Text = "FenvaBex | Profile Pack Builder";
            grpPackMeta.ResumeLayout(false);
            grpPackMeta.PerformLayout();
            grpPackSettings.ResumeLayout(false);
            grpPackSettings.PerformLayout();
            ((ISupportInitialize)dgvSettings).EndInit();
            roThemeContainer1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
