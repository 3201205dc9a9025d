/*
 * Builds the main window: it copies saved settings into the controls, gates admin-only features,
 * shows detected hardware, sets up a tray icon and runs a background hardware health scan. The
 * constructor wires the preset cards to the profile dropdown and subscribes to the optimizer's
 * static game events. The Load handler then fills the UI while `_isLoadingUi` is raised, starts
 * the services the current privilege level allows, and reapplies saved system tweaks. FormClosing
 * undoes the runtime changes and saves settings. Health results live in `_healthWarnings`, which
 * the status pill and the Details button both read.
 */
using FenvaBex.GUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FenvaBex
{
    public partial class MainFrm : Form
    {
        /// <summary>Formats <see cref="AppVersion"/> as Major.Minor only.</summary>
        private string GetVersionString()
        {
            if (AppVersion is null)
                return "1.1";
            return $"{AppVersion.Major}.{AppVersion.Minor}";
        }

        /// <summary>
        /// Public so that code outside this form can reach the timer and the tray icon through
        /// `Instance`.
        /// </summary>
        public Timer autoFlushTimer;
        public NotifyIcon sysTrayIcon;

        /// <summary>Cancels the background ping loop when the form closes so no thread keeps running headless.</summary>
        private System.Threading.CancellationTokenSource _pingCts;
        /// <summary>
        /// True only while Load copies settings into the controls. It is cleared in a finally
        /// block, so it never stays set if loading throws.
        /// </summary>
        private bool _isLoadingUi;

        // FPS overlay state
        private FpsOverlay _fpsOverlay;

        private bool _isCreatingRestorePoint;
        /// <summary>
        /// Path read when the tray balloon is clicked. The file is opened only if the path is
        /// non-blank and the file still exists.
        /// </summary>
        private string _lastSavedReportPath;

        /// <summary>
        /// Controls created by InitializeComponent. The public toggles can be read or set from
        /// outside the form through `Instance`.
        /// </summary>
        private IContainer components;
        private ROThemeContainer roThemeContainer1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem scanGamesToolStripMenuItem;
        private ToolStripMenuItem addGameToolStripMenuItem;
        private ToolStripMenuItem openPacksToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem exitToolStripMenuItem1;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem openLogFileToolStripMenuItem;
        private ToolStripMenuItem openLogFilePathToolStripMenuItem;
        private ToolStripMenuItem openSettingsFilePathToolStripMenuItem;
        private ToolStripMenuItem openLatestBenchmarkToolStripMenuItem;
        private ToolStripMenuItem supportToolStripMenuItem;
        private ToolStripMenuItem flushRamToolStripMenuItem;
        private ToolStripMenuItem minimizeToTrayToolStripMenuItem;
        private Panel pnlSidebar;
        private ROSidebarItem navDashboard;
        private ROSidebarItem navProfiles;
        private ROSidebarItem navTools;
        private ROSidebarItem navAutoFlush;
        private ROSidebarItem navNetwork;
        private ROSidebarItem navAbout;
        private ROSeparator sepSidebar;
        private ROLaunchButton launchButton1;
        private ROLabel lblStudioName;
        private LinkLabel _lnkWebsite;
        private Label lblCheckForUpdates;
        private ROToggle updateToggle;
        private Panel pnlContent;
        private Panel pnlDashboard;
        private ROGroupBox grpGameLibrary;
        private ROComboBox gameDropdown;
        private ROModernButton btnScanGames;
        private ROModernButton btnAddManualGame;
        private ROModernButton btnRemoveGame;
        private Label lblSelectedGameMeta;
        private ROGroupBox grpHardware;
        private ROStatPill lblCPUInfo;
        private ROStatPill lblGPUInfo;
        private ROStatPill lblRAMInfo;
        private ROStatPill lblHealthStatus;
        private ROModernButton btnHealthDetails;
        private ROGroupBox grpQuickActions;
        private ROActionCard cardQuickFlush;
        private ROActionCard cardQuickShaderCache;
        private AboutLinkTile linkDonate;
        private ROModernButton btnDashRestorePoint;
        private ROModernButton btnDashTray;
        private Panel pnlProfiles;
        private ROGroupBox grpProfiles;
        private ROActionCard cardProfCompetitive;
        private ROActionCard cardProfBalanced;
        private ROActionCard cardProfRecommended;
        private ROActionCard cardProfUltra;
        private ROTextBox txtConfigDir;
        private ROModernButton btnBrowseConfigDir;
        private Label lblFpsLimit;
        private ROComboBox fpsLimitDropdown;
        private Label lblScreenMode;
        private ROComboBox screenModeDropdown;
        private Label lblLumen;
        private ROToggle lumenToggle;
        private Label lblFog;
        private ROToggle fogToggle;
        private ROComboBox profileDropdown;
        private ROModernButton autoDetectBtn;
        private ROModernButton optimizeBtn;
        private ROGroupBox grpPerGameOptimzations;
        private Label lblGameHighPrio;
        private ROToggle gameHighPriorityToggle;
        private Label lblGameGpuBind;
        private ROToggle gameGpuBindingToggle;
        private ROModernButton btnApplyGame1;
        private ROModernButton saveBackupBtn;
        private ROModernButton restoreBackupBtn;
        private ROModernButton btnOpenPacksFolder;
        private Panel pnlTools;
        private ROGroupBox grpSystemOptimzations;
        private Label lblPCoresTitle;
        private Label lblPCoresDesc;
        public ROToggle pCoresToggle;
        private ROSeparator sepTool1;
        private Label lblPowerPlanTitle;
        private Label lblPowerPlanDesc;
        public ROToggle autoPowerPlanToggle;
        private ROSeparator sepTool2;
        private Label lblGameModeTitle;
        private Label lblGameModeDesc;
        public ROToggle gameModeDvrToggle;
        private ROSeparator sepTool3;
        private Label lblFsoTitle;
        private Label lblFsoDesc;
        public ROToggle disabledFSO;
        private ROSeparator sepTool4;
        private Label lblThrottleTitle;
        private Label lblThrottleDesc;
        private ROModernButton btnEditThrottleList;
        public ROToggle throttleAppsToggle;
        private ROSeparator sepTool5;
        private Label lblFpsOverlayTitle;
        private Label lblFpsOverlayDesc;
        private ROModernButton btnToggle1PercentLow;
        private ROComboBox fpsPositionDropdown;
        private ROComboBox fpsOpacityDropdown;
        private ROModernButton btnMoveFpsOverlay;
        public ROToggle fpsOverlayToggle;
        private ROGroupBox grpCacheCleaners;
        private ROModernButton clearShaderCacheBtn;
        private ROModernButton btnOpenGameFolder;
        private ROModernButton btnOpenBenchmarks;
        private ROModernButton saveAdvancedCfgBtn;
        private Panel pnlAutoFlush;
        private ROGroupBox grpAutoFlush;
        private Label lblAutoFlushTitle;
        private Label lblAutoFlushDesc;
        public ROToggle autoFlushChk;
        private ROSeparator sepFlush1;
        private Label lblSmartFlushTitle;
        private Label lblSmartFlushDesc;
        public ROToggle smartFlushToggle;
        private ROSeparator sepFlush2;
        private Label lblSmartThresholdTitle;
        private Label lblSmartThresholdDesc;
        private RONumericUpDown smartFlushThreshold;
        private ROSeparator sepFlush3;
        private Label lblIntervalTitle;
        private Label lblIntervalDesc;
        private RONumericUpDown autoFlushinterval;
        private ROComboBox autoFlushMinHour;
        private ROSeparator sepFlush4;
        private Label lblFlushSfxTitle;
        private Label lblFlushSfxDesc;
        private ROToggle autoFlushSound;
        private ROModernButton btnSaveFlush;
        private ROModernButton btnFlushNow;
        private Panel pnlNetwork;
        private ROGroupBox grpNetworkOptimzations;
        private Label lblNicPowerTitle;
        private Label lblNicPowerDesc;
        public ROToggle disableNicPowerToggle;
        private ROSeparator sepNet1;
        private Label lblQosTitle;
        private Label lblQosDesc;
        public ROToggle qosDscpToggle;
        private ROSeparator sepNet2;
        private Label lblDeliveryOptTitle;
        private Label lblDeliveryOptDesc;
        public ROToggle deliveryOptToggle;
        private ROModernButton btnApplyNetworkOptimzations;
        private ROModernButton btnFlushDns;
        private ROGroupBox grpPingMonitor;
        private ROTextBox txtServerIp;
        private RONumericUpDown pingCountNumeric;
        private ROModernButton btnRunPingTest;
        private ROStatPill lblPingAvg;
        private ROStatPill lblPingJitter;
        private ROStatPill lblPacketLoss;
        private Panel pnlAbout;
        private ROGroupBox grpLinks;
        private Panel cardPanel;
        private ROLabel lblAboutTitle;
        private Label lblDescription;
        private AboutLinkTile linkDocs;
        private AboutLinkTile linkDonations;
        private AboutLinkTile linkWebsite;
        private AboutLinkTile linkDiscord;
        private AboutLinkTile linkGitHub;
        private ROGroupBox grpDiagnostics;
        private ROModernButton btnOpenLog;
        private ROModernButton btnOpenLogDir;
        private ROModernButton btnOpenSettingsDir;
        private ROToggle startAsAdminToggle;
        private Label lblStartAsAdmin;
        private ToolStripMenuItem packBuilderToolStripMenuItem;
        private ROModernButton btnGameAutoOptimizes;
        private ROModernButton btnPackBuilder;
        
        /// <summary>
        /// Set in the constructor, so it points to the most recently built form. It stays assigned
        /// after that form closes.
        /// </summary>
        public static MainFrm Instance { get; private set; }
        /// <summary>
        /// Null when nothing is selected or when the selected item is not a GameProfile, because
        /// `as` yields null instead of throwing.
        /// </summary>
        public Models.GameProfile ActiveGame => gameDropdown.SelectedItem as Models.GameProfile;
        private readonly System.Version AppVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// Starts empty rather than null, so the Count checks in the Details handler work before
        /// any scan has finished.
        /// </summary>
        private List<FenvaBex.Helpers.HardwareHealthWarning> _healthWarnings = new();

        public MainFrm()
        {
            // Must run first: every later line dereferences controls that InitializeComponent
            // creates.
            InitializeComponent();
            Instance = this;
            // The menu gets the custom renderer and palette colors here, after the designer's
            // defaults, so these values win.
            menuStrip1.Renderer = new ROMenuRenderer();
            menuStrip1.ForeColor = ROPalette.TextPrimary;
            menuStrip1.BackColor = ROPalette.SurfaceCard;

            // Connect card clicks to switch profiles in dropdown
            cardProfCompetitive.Click += (_, _) => SelectPresetIndexIfValid(0);
            // Cards map to dropdown indexes 0–3 in the order Competitive, Balanced, Recommended,
            // Ultra. The dropdown's items must keep that order.
            cardProfBalanced.Click += (_, _) => SelectPresetIndexIfValid(1);
            cardProfRecommended.Click += (_, _) => SelectPresetIndexIfValid(2);
            cardProfUltra.Click += (_, _) => SelectPresetIndexIfValid(3);

            // Keep selected card synchronized with dropdown changes
            profileDropdown.SelectedIndexChanged += (_, _) => SyncProfileCards();

            // These are static events, so they would keep this form reachable after it closes.
            // FormClosing detaches both handlers.
            FenvaBex.Core.Optimizer.ActiveGameChanged += GameChanged;
            FenvaBex.Core.Optimizer.ActiveGameSessionChanged += GameSessionChanged;
        }

        private void MainFrm_Load(object sender, EventArgs e)
        {
            // Raised before any control value is assigned, so that code checking the flag can tell
            // the assignments below from user input.
            _isLoadingUi = true;
            

            try
            {
                var version = GetVersionString();
                Text = $"FenvaBex v{version}";
                roThemeContainer1.SubHeader = $"v{version}  |  IDLE: NO GAME RUNNING...";

                // Settings must load before any `AppSettings.Current` read below. Profile packs
                // load next, before the game list is built.
                Core.AppSettings.Load();

                Core.JsonProfilePackManager.LoadAllPacks();

                // On a first run with no saved games, an installed-games scan seeds the list and
                // saves it at once, so the scan is not repeated on the next start.
                if (Core.AppSettings.Current.Games.Count == 0)
                {
                    List<FenvaBex.Models.GameProfile> scanned = Core.GameScanner.ScanAllInstalledGames();
                    Core.AppSettings.Current.Games.AddRange(scanned);
                    Core.AppSettings.Save();
                }

                bool isAdmin = Core.Optimizer.IsAdministrator();

                updateToggle.Checked = Core.AppSettings.Current.CheckForUpdates;
                startAsAdminToggle.Checked = Core.AppSettings.Current.StartAsAdmin;

                autoPowerPlanToggle.Checked = Core.AppSettings.Current.AutoPowerPlan;
                gameModeDvrToggle.Checked = Core.AppSettings.Current.GameModeAndDisableDvr;
                disabledFSO.Checked = Core.AppSettings.Current.DisableFSO;
                throttleAppsToggle.Checked = Core.AppSettings.Current.ThrottleBackgroundApps;

                // Auto-flush shows as on only when the process is elevated. Without admin rights
                // the toggle is forced off, but the saved setting is left unchanged.
                autoFlushChk.Checked = isAdmin && Core.AppSettings.Current.AutoFlushEnabled;
                smartFlushToggle.Checked = Core.AppSettings.Current.SmartFlushEnabled;
                // Out-of-range saved values are pulled into the control's range, so a threshold of
                // 0 shows as 1 and 32 shows as 16. The interval is held to 1–240 the same way.
                smartFlushThreshold.Value = Math.Clamp(Core.AppSettings.Current.SmartFlushThresholdGB, 1, 16);
                autoFlushinterval.Value = Math.Clamp(Core.AppSettings.Current.AutoFlushInterval, 1, 240);
                // Any unit other than "Hours" (compared ignoring case) is shown as "Minutes".
                autoFlushMinHour.Text = Core.AppSettings.Current.AutoFlushUnit.Equals("Hours", StringComparison.OrdinalIgnoreCase) ? "Hours" : "Minutes";
                autoFlushSound.Checked = Core.AppSettings.Current.AutoFlushSfx;

                disableNicPowerToggle.Checked = Core.AppSettings.Current.DisableNicPowerSaving;
                deliveryOptToggle.Checked = Core.AppSettings.Current.DisableDeliveryOptimization;
                txtServerIp.Text = Core.AppSettings.Current.LastPingServer;

                pCoresToggle.Checked = Core.AppSettings.Current.PCoresOnly;

                // Same admin gate as auto-flush: the overlay toggle reads off in standard mode
                // even when it is enabled in settings.
                fpsOverlayToggle.Checked = isAdmin && Core.AppSettings.Current.FpsOverlayEnabled;
                Update1PercentLowButtonVisual();

                // A saved position missing from the dropdown items falls back to the first entry.
                int posIndex = fpsPositionDropdown.Items.IndexOf(Core.AppSettings.Current.FpsOverlayPosition);
                fpsPositionDropdown.SelectedIndex = posIndex >= 0 ? posIndex : 0;

                // Opacity is stored as a bare number and the items carry a percent sign, so 80 is
                // looked up as "80%". A miss selects index 2.
                string opacityKey = $"{Core.AppSettings.Current.FpsOverlayOpacity}%";
                int opacityIndex = fpsOpacityDropdown.Items.IndexOf(opacityKey);
                fpsOpacityDropdown.SelectedIndex = opacityIndex >= 0 ? opacityIndex : 2;

                // Runs last inside the loading block, so any selection-change handlers it fires
                // still see `_isLoadingUi` set.
                RefreshGameDropdown(Core.AppSettings.Current.ActiveGameId);
            }
            finally
            {
                _isLoadingUi = false;
            }
            

            // Runs only after the loading flag is cleared and only when the user has opted in.
            if (Core.AppSettings.Current.CheckForUpdates)
                Helpers.Updates.CheckForUpdates();

            // Elevation is checked again here. SyncAutoOptimizer runs whatever the privilege
            // level; the flush timer and the overlay start only when elevated.
            bool adminNow = Core.Optimizer.IsAdministrator();
            Core.Optimizer.SyncAutoOptimizer();
            if (adminNow)
            {
                Core.Optimizer.InitializeAutoFlushTimer();
                if (Core.AppSettings.Current.FpsOverlayEnabled)
                    StartFpsOverlay();
            }
            else if (Core.AppSettings.Current.AutoFlushEnabled || Core.AppSettings.Current.FpsOverlayEnabled)
            {
                Helpers.ExceptionHandler.LogMessage("[Startup] Running in standard mode: skipped Auto-Flush, FPS Overlay, & Admin Req. features for this session.");
            }


            // Reapplies saved system tweaks on each start. A failure is logged and does not abort
            // the rest of Load.
            try
            {
                if (Core.AppSettings.Current.DisableFSO)
                    Core.Optimizer.ApplyFSOState(true);
                if (Core.AppSettings.Current.GameModeAndDisableDvr)
                    Core.Optimizer.ApplyGameModeAndDvr(true);
            }
            catch (Exception ex)
            {
                Helpers.ExceptionHandler.LogError(ex);
            }

            // These hardware queries run on the UI thread before the window is shown.
            lblCPUInfo.Text = $"{Helpers.HardwareDetector.GetCpuName()} ({Helpers.HardwareDetector.GetCpuSpeedInGhz()} GHz)";
            lblGPUInfo.Text = $"{Helpers.HardwareDetector.GetGpuName()} ({Helpers.HardwareDetector.GetGpuVramInGB():F0}GB VRAM)";
            lblRAMInfo.Text = $"{Helpers.HardwareDetector.GetRamInfo()} ({Helpers.HardwareDetector.GetTotalMemoryInGB():F0} GB)";

            // Not awaited, so the window appears while the scan runs. Exceptions are caught inside
            // the method, so the discarded task does not fault silently.
            _ = RefreshHardwareHealthWarnings();

            var trayMenu = new ContextMenuStrip();
            trayMenu.Renderer = new ROMenuRenderer();
            trayMenu.Items.Add("Launch Active Game...", null, (_, _) => Helpers.TrayHandler.LaunchGame(ActiveGame));
            trayMenu.Items.Add("Open", null, (_, _) => Helpers.TrayHandler.ShowFormFromTray());
            // Hides the icon before exiting, so it does not linger in the notification area.
            // Runtime changes are restored here because this path exits the application directly.
            trayMenu.Items.Add("Exit", null, (_, _) =>
            {
                if (sysTrayIcon != null) sysTrayIcon.Visible = false;
                Core.Optimizer.RestoreAllRuntimeStates();
                Application.Exit();
            });

            // Created hidden. Nothing in this file shows it; it becomes visible only when other
            // code sets Visible.
            sysTrayIcon = new NotifyIcon
            {
                Icon = this.Icon,
                Text = "FenvaBex",
                ContextMenuStrip = trayMenu,
                Visible = false
            };

            sysTrayIcon.DoubleClick += (_, _) => Helpers.TrayHandler.ShowFormFromTray();
            sysTrayIcon.BalloonTipClicked += (_, _) =>
            {
                if (!string.IsNullOrWhiteSpace(_lastSavedReportPath) && System.IO.File.Exists(_lastSavedReportPath))
                {
                    OpenInShell(_lastSavedReportPath);
                }
            };

            // Selecting the dashboard is the final step, so the first visible page appears after
            // all data is in place.
            navDashboard.Selected = true;
        }

        /// <summary>
        /// Order matters: the ping loop is cancelled and the static events detached before runtime
        /// states are restored, then the overlay stops and settings are saved last.
        /// </summary>
        private void MainFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _pingCts?.Cancel();
            Core.Optimizer.ActiveGameChanged -= GameChanged;
            Core.Optimizer.ActiveGameSessionChanged -= GameSessionChanged;
            Core.Optimizer.RestoreAllRuntimeStates();
            StopFpsOverlay();
            Core.AppSettings.Save();
        }

        /// <summary>
        /// Shows a scanning message, runs the checks on a thread-pool thread, then updates the pill
        /// on the UI thread through the captured WinForms context. It also stores the result list,
        /// which the Details handler reads.
        /// </summary>
        private async Task RefreshHardwareHealthWarnings()
        {
            lblHealthStatus.Text = "Scanning monitor Hz, RAM speed, power plan & drive...";
            lblHealthStatus.DotColor = ROPalette.TextSecondary;

            try
            {
                List<Helpers.HardwareHealthWarning> warnings = await Task.Run(() => Helpers.HardwareDetector.RunHardwareHealthChecks());
                // The form may close during the background scan. Touching controls after disposal
                // would throw, so results are dropped in that case.
                if (IsDisposed || !IsHandleCreated)
                    return;

                _healthWarnings = warnings;

                // An empty result shows a pass state and relabels the button "Rescan", which the
                // Details handler treats as a request to scan again.
                if (warnings.Count == 0)
                {
                    lblHealthStatus.DotColor = ROPalette.HudGreen;
                    lblHealthStatus.Text = "All checks passed (Monitor Hz, RAM XMP/Channel, Power Plan, Storage)";
                    btnHealthDetails.Text = "Rescan";
                    return;
                }

                // The dot takes one color when any item has Warning severity and a different color
                // when all items are lower-severity notes.
                bool hasWarning = warnings.Any(w => w.Severity == Helpers.HardwareHealthSeverity.Warning);
                lblHealthStatus.DotColor = hasWarning ? Color.FromArgb(245, 158, 11) : Color.FromArgb(56, 189, 248);
                // Only the first title is shown. With three warnings the pill reads "3 issues:
                // <first title> (+2 more)".
                lblHealthStatus.Text = warnings.Count == 1
                    ? "1 issue: " + warnings[0].Title
                    : $"{warnings.Count} issues: {warnings[0].Title} (+{warnings.Count - 1} more)";
                btnHealthDetails.Text = "Details";
            }
            catch (Exception ex)
            {
                Helpers.ExceptionHandler.LogError(ex);
                if (!IsDisposed && IsHandleCreated)
                {
                    lblHealthStatus.DotColor = ROPalette.TextSecondary;
                    lblHealthStatus.Text = "Health scan unavailable";
                }
            }
        }

        /// <summary>
        /// The same button is both "Rescan" and "Details". An empty list triggers a scan first; if
        /// that scan finds issues, the handler falls through and lists them immediately.
        /// </summary>
        private async void btnHealthDetails_Click(object sender, EventArgs e)
        {
            if (_healthWarnings.Count == 0)
            {
                await RefreshHardwareHealthWarnings();
                if (_healthWarnings.Count == 0)
                {
                    MessageBox.Show(
                        "No hardware misconfigurations detected!\n\n" +
                        "Checked:\n" +
                        "• Display refresh rates vs. maximum supported Hz\n" +
                        "• RAM XMP / DOCP / EXPO speed & dual-channel status\n" +
                        "• Windows Power Saver plan check\n" +
                        "• System drive free space for pagefile & shader cache",
                        "Hardware Health Check",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    return;
                }
            }

            var details = new System.Text.StringBuilder();
            details.AppendLine("Detected Hardware & System Health Notes:");
            details.AppendLine();
            // Entries are numbered from 1, and each gets a category/title line and an indented
            // details line. Blank lines separate entries, with none after the last, so the closing
            // prompt follows a single gap.
            for (int i = 0; i < _healthWarnings.Count; i++)
            {
                var w = _healthWarnings[i];
                details.AppendLine($"{i + 1}. [{w.Category}] {w.Title}");
                details.AppendLine($"   {w.Details}");
                if (i < _healthWarnings.Count - 1)
                {
                    details.AppendLine();
                }
            }
            details.AppendLine();
            details.Append("Re-run hardware health scan now?");

            // A Yes/No box lets the user both read the findings and choose whether to rescan in
            // one dialog.
            var rescan = MessageBox.Show(
                details.ToString(),
                "Hardware Health Warnings",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);

            // A rescan refreshes the pill and the stored list but does not reopen this dialog.
            if (rescan == DialogResult.Yes)
            {
                await RefreshHardwareHealthWarnings();
            }
        }
    }
}
