/*
 * Edits one game's auto-optimization overrides in a modal form. The profile constructor copies the
 * game's settings into a toggle, three rule dropdowns and a launch-arguments box, and the Result
 * properties read those controls back. Save and Cancel only set DialogResult and close, so the
 * caller uses that result to decide whether to apply the Result values.
 */
using System;
using System.Windows.Forms;
using FenvaBex.Core;
using FenvaBex.Models;
using FenvaBex.GUI;

namespace FenvaBex
{
    public partial class PerGameOptimizationsDlg : Form
    {
        public bool ResultMonitorGame => this.toggleMonitorGame.Checked;
        /// <summary>
        /// The combo index maps straight onto the enum value, and clamping turns a missing
        /// selection (-1) into 0, the Use Global entry.
        /// </summary>
        public AutoOptimizeOverride ResultPCoresOverride => (AutoOptimizeOverride)Math.Clamp(this.cmbPCores.SelectedIndex, 0, 2);
        public AutoOptimizeOverride ResultAutoPowerPlanOverride => (AutoOptimizeOverride)Math.Clamp(this.cmbPowerPlan.SelectedIndex, 0, 2);
        public AutoOptimizeOverride ResultThrottleAppsOverride => (AutoOptimizeOverride)Math.Clamp(this.cmbThrottleApps.SelectedIndex, 0, 2);
        /// <summary>
        /// Surrounding whitespace is dropped, so "  -windowed " comes back as "-windowed".
        /// </summary>
        public string ResultLaunchArguments => this.txtLaunchArgs.Text.Trim();

        public PerGameOptimizationsDlg()
        {
            InitializeComponent();
        }

        public PerGameOptimizationsDlg(GameProfile game) : this()
        {
            this.Text = "Per-Game Auto Optimizations: " + game.Name;
            lblHeader.Text = "Auto Optimizations for: " + game.Name;
            lblSub.Text = "Process: " + game.ExecutableName + " | Override global System Optimization settings for this game only.";
            // A null argument string shows as an empty box.
            this.txtLaunchArgs.Text = game.LaunchArguments ?? string.Empty;

            this.toggleMonitorGame.Checked = game.MonitorGame;

            PopulateRuleComboBox(this.cmbPCores, AppSettings.Current.PCoresOnly, game.PCoresOverride);
            PopulateRuleComboBox(this.cmbPowerPlan, AppSettings.Current.AutoPowerPlan, game.AutoPowerPlanOverride);
            PopulateRuleComboBox(this.cmbThrottleApps, AppSettings.Current.ThrottleBackgroundApps, game.ThrottleAppsOverride);

            // Runs once after populating so the dropdowns start disabled when monitoring is off.
            UpdateDropdownEnabledState();
        }

        /// <summary>
        /// Item order must match the enum numbering, because the index is written from
        /// (int)currentRule and read back by a cast. Out-of-range rules fall back to 0 or 2, and
        /// the first item shows the app-wide flag, e.g. "Use Global (ON)".
        /// </summary>
        private static void PopulateRuleComboBox(ComboBox cmb, bool globalState, AutoOptimizeOverride currentRule)
        {
            cmb.Items.Clear();
            cmb.Items.Add("Use Global (" + (globalState ? "ON" : "OFF") + ")");
            cmb.Items.Add("Always ON");
            cmb.Items.Add("Always OFF");

            cmb.SelectedIndex = Math.Clamp((int)currentRule, 0, 2);
        }

        private void UpdateDropdownEnabledState()
        {
            bool enabled = this.toggleMonitorGame.Checked;
            this.cmbPCores.Enabled = enabled;
            this.cmbPowerPlan.Enabled = enabled;
            this.cmbThrottleApps.Enabled = enabled;
        }

        private void toggleMonitorGame_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateDropdownEnabledState();
        }

        /// <summary>
        /// Turns monitoring back on and sets every dropdown to Use Global, but leaves the launch
        /// arguments as typed.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
        {
            this.toggleMonitorGame.Checked = true;
            if (this.cmbPCores.Items.Count > 0) this.cmbPCores.SelectedIndex = 0;
            if (this.cmbPowerPlan.Items.Count > 0) this.cmbPowerPlan.SelectedIndex = 0;
            if (this.cmbThrottleApps.Items.Count > 0) this.cmbThrottleApps.SelectedIndex = 0;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
