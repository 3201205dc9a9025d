using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenvaBex.GUI;

namespace FenvaBex
{
    partial class PerGameOptimizationsDlg
    {
        private IContainer components;
        private Label lblMonitorTitle;
        private Label lblMonitorDesc;
        private ROToggle toggleMonitorGame;
        private ROSeparator sep1;
        private Label lblPCores;
        private Label lblPCoresDesc;
        private ROComboBox cmbPCores;
        private Label lblPower;
        private Label lblPowerDesc;
        private ROComboBox cmbPowerPlan;
        private Label lblThrottle;
        private Label lblThrottleDesc;
        private ROComboBox cmbThrottleApps;
        private ROSeparator sepBottom;
        private ROModernButton btnReset;
        private ROModernButton btnCancel;
        private ROModernButton btnSave;
        private ROThemeContainer roThemeContainer1;
        private Label lblHeader;
        private Label lblSub;
        private ROSeparator sepTop;
        private Label lblLaunchArgs;
        private ROTextBox txtLaunchArgs;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerGameOptimizationsDlg));
            this.lblMonitorTitle = new Label();
            this.lblMonitorDesc = new Label();
            this.toggleMonitorGame = new ROToggle();
            this.sep1 = new ROSeparator();

            this.lblPCores = new Label();
            this.lblPCoresDesc = new Label();
            this.cmbPCores = new ROComboBox();

            this.lblPower = new Label();
            this.lblPowerDesc = new Label();
            this.cmbPowerPlan = new ROComboBox();

            this.lblThrottle = new Label();
            this.lblThrottleDesc = new Label();
            this.cmbThrottleApps = new ROComboBox();

            this.lblLaunchArgs = new Label();
            this.txtLaunchArgs = new ROTextBox();

            this.sepBottom = new ROSeparator();
            this.btnReset = new ROModernButton();
            this.btnCancel = new ROModernButton();
            this.btnSave = new ROModernButton();

            this.roThemeContainer1 = new ROThemeContainer();
            this.lblHeader = new Label();
            this.lblSub = new Label();
            this.sepTop = new ROSeparator();
            
            this.roThemeContainer1.SuspendLayout();
            this.SuspendLayout();

            this.lblMonitorTitle.AutoSize = true;
            this.lblMonitorTitle.Font = new Font("Segoe UI", 9.25f, FontStyle.Bold);
            this.lblMonitorTitle.ForeColor = Color.FromArgb(242, 242, 246);
            this.lblMonitorTitle.Location = new Point(20, 117);
            this.lblMonitorTitle.Name = "lblMonitorTitle";
            this.lblMonitorTitle.Size = new Size(242, 17);
            this.lblMonitorTitle.TabIndex = 3;
            this.lblMonitorTitle.Text = "Auto-Optimize When This Game Runs";

            this.lblMonitorDesc.AutoSize = true;
            this.lblMonitorDesc.Font = new Font("Segoe UI", 8f);
            this.lblMonitorDesc.ForeColor = Color.FromArgb(162, 162, 176);
            this.lblMonitorDesc.Location = new Point(20, 136);
            this.lblMonitorDesc.Name = "lblMonitorDesc";
            this.lblMonitorDesc.Size = new Size(399, 13);
            this.lblMonitorDesc.TabIndex = 4;
            this.lblMonitorDesc.Text = "Turn OFF to skip all automatic optimizations whenever this game is running.";

            this.toggleMonitorGame.BackColor = Color.Transparent;
            this.toggleMonitorGame.Checked = true;
            this.toggleMonitorGame.Location = new Point(454, 123);
            this.toggleMonitorGame.Name = "toggleMonitorGame";
            this.toggleMonitorGame.Size = new Size(46, 22);
            this.toggleMonitorGame.TabIndex = 5;
            this.toggleMonitorGame.CheckedChanged += new EventHandler(this.toggleMonitorGame_CheckedChanged);

            this.sep1.BackColor = Color.Transparent;
            this.sep1.Location = new Point(20, 161);
            this.sep1.Name = "sep1";
            this.sep1.Size = new Size(480, 6);
            this.sep1.TabIndex = 6;

            this.lblPCores.AutoSize = true;
            this.lblPCores.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            this.lblPCores.ForeColor = Color.FromArgb(242, 242, 246);
            this.lblPCores.Location = new Point(20, 175);
            this.lblPCores.Name = "lblPCores";
            this.lblPCores.Size = new Size(191, 15);
            this.lblPCores.TabIndex = 7;
            this.lblPCores.Text = "Physical Cores Only (Disable SMT)";

            this.lblPCoresDesc.Font = new Font("Segoe UI", 8f);
            this.lblPCoresDesc.ForeColor = Color.FromArgb(162, 162, 176);
            this.lblPCoresDesc.Location = new Point(20, 193);
            this.lblPCoresDesc.Name = "lblPCoresDesc";
            this.lblPCoresDesc.Size = new Size(276, 30);
            this.lblPCoresDesc.TabIndex = 8;
            this.lblPCoresDesc.Text = "Set to Always OFF if this game runs better with all CPU threads enabled.";

            this.cmbPCores.BackColor = Color.FromArgb(22, 22, 29);
            this.cmbPCores.DrawMode = DrawMode.OwnerDrawFixed;
            this.cmbPCores.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbPCores.Font = new Font("Segoe UI", 8.75f);
            this.cmbPCores.ForeColor = Color.FromArgb(242, 242, 246);
            this.cmbPCores.ItemHeight = 24;
            this.cmbPCores.Location = new Point(302, 181);
            this.cmbPCores.Name = "cmbPCores";
            this.cmbPCores.Size = new Size(198, 30);
            this.cmbPCores.TabIndex = 9;

            this.lblPower.AutoSize = true;
            this.lblPower.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            this.lblPower.ForeColor = Color.FromArgb(242, 242, 246);
            this.lblPower.Location = new Point(20, 235);
            this.lblPower.Name = "lblPower";
            this.lblPower.Size = new Size(188, 15);
            this.lblPower.TabIndex = 10;
            this.lblPower.Text = "Auto High / Ultimate Power Plan";

            this.lblPowerDesc.Font = new Font("Segoe UI", 8f);
            this.lblPowerDesc.ForeColor = Color.FromArgb(162, 162, 176);
            this.lblPowerDesc.Location = new Point(20, 253);
            this.lblPowerDesc.Name = "lblPowerDesc";
            this.lblPowerDesc.Size = new Size(276, 30);
            this.lblPowerDesc.TabIndex = 11;
            this.lblPowerDesc.Text = "Switches Windows to High Performance while playing and restores on exit.";

            this.cmbPowerPlan.BackColor = Color.FromArgb(22, 22, 29);
            this.cmbPowerPlan.DrawMode = DrawMode.OwnerDrawFixed;
            this.cmbPowerPlan.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbPowerPlan.Font = new Font("Segoe UI", 8.75f);
            this.cmbPowerPlan.ForeColor = Color.FromArgb(242, 242, 246);
            this.cmbPowerPlan.ItemHeight = 24;
            this.cmbPowerPlan.Location = new Point(302, 241);
            this.cmbPowerPlan.Name = "cmbPowerPlan";
            this.cmbPowerPlan.Size = new Size(198, 30);
            this.cmbPowerPlan.TabIndex = 12;

            this.lblThrottle.AutoSize = true;
            this.lblThrottle.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            this.lblThrottle.ForeColor = Color.FromArgb(242, 242, 246);
            this.lblThrottle.Location = new Point(20, 295);
            this.lblThrottle.Name = "lblThrottle";
            this.lblThrottle.Size = new Size(153, 15);
            this.lblThrottle.TabIndex = 13;
            this.lblThrottle.Text = "Throttle Background Apps";

            this.lblThrottleDesc.Font = new Font("Segoe UI", 8f);
            this.lblThrottleDesc.ForeColor = Color.FromArgb(162, 162, 176);
            this.lblThrottleDesc.Location = new Point(20, 313);
            this.lblThrottleDesc.Name = "lblThrottleDesc";
            this.lblThrottleDesc.Size = new Size(276, 30);
            this.lblThrottleDesc.TabIndex = 14;
            this.lblThrottleDesc.Text = "Lowers CPU priority of listed background apps while you play.";

            this.cmbThrottleApps.BackColor = Color.FromArgb(22, 22, 29);
            this.cmbThrottleApps.DrawMode = DrawMode.OwnerDrawFixed;
            this.cmbThrottleApps.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbThrottleApps.Font = new Font("Segoe UI", 8.75f);
            this.cmbThrottleApps.ForeColor = Color.FromArgb(242, 242, 246);
            this.cmbThrottleApps.ItemHeight = 24;
            this.cmbThrottleApps.Location = new Point(302, 301);
            this.cmbThrottleApps.Name = "cmbThrottleApps";
            this.cmbThrottleApps.Size = new Size(198, 30);
            this.cmbThrottleApps.TabIndex = 15;

            // Launch Arguments Label
            this.lblLaunchArgs.AutoSize = true;
            this.lblLaunchArgs.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            this.lblLaunchArgs.ForeColor = Color.FromArgb(242, 242, 246);
            this.lblLaunchArgs.Location = new Point(16, 352);
            this.lblLaunchArgs.Name = "lblLaunchArgs";
            this.lblLaunchArgs.Size = new Size(340, 15);
            this.lblLaunchArgs.TabIndex = 16;
            this.lblLaunchArgs.Text = "Custom Launch Arguments (passed when using LAUNCH GAME):";

            // Launch Arguments TextBox
            this.txtLaunchArgs.BackColor = Color.Transparent;
            this.txtLaunchArgs.Location = new Point(16, 371);
            this.txtLaunchArgs.MaxLength = 512;
            this.txtLaunchArgs.Multiline = false;
            this.txtLaunchArgs.Name = "txtLaunchArgs";
            this.txtLaunchArgs.ReadOnly = false;
            this.txtLaunchArgs.Size = new Size(480, 32);
            this.txtLaunchArgs.TabIndex = 17;
            this.txtLaunchArgs.TextAlign = HorizontalAlignment.Left;
            this.txtLaunchArgs.UseSystemPasswordChar = false;

            this.sepBottom.BackColor = Color.Transparent;
            this.sepBottom.Location = new Point(16, 415);
            this.sepBottom.Name = "sepBottom";
            this.sepBottom.Size = new Size(480, 6);
            this.sepBottom.TabIndex = 16;

            this.btnReset.AccentColor = Color.FromArgb(214, 28, 52);
            this.btnReset.BackColor = Color.Transparent;
            this.btnReset.CornerRadius = 5;
            this.btnReset.Font = new Font("Segoe UI", 8.75f, FontStyle.Bold);
            this.btnReset.ForeColor = Color.FromArgb(242, 242, 246);
            this.btnReset.IsPrimaryAction = false;
            this.btnReset.Location = new Point(16, 434);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new Size(134, 36);
            this.btnReset.TabIndex = 17;
            this.btnReset.Text = "Reset to Global";
            this.btnReset.Click += new EventHandler(this.btnReset_Click);

            this.btnCancel.AccentColor = Color.FromArgb(214, 28, 52);
            this.btnCancel.BackColor = Color.Transparent;
            this.btnCancel.CornerRadius = 5;
            this.btnCancel.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            this.btnCancel.ForeColor = Color.FromArgb(242, 242, 246);
            this.btnCancel.IsPrimaryAction = false;
            this.btnCancel.Location = new Point(304, 434);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(88, 36);
            this.btnCancel.TabIndex = 18;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

            this.btnSave.AccentColor = Color.FromArgb(214, 28, 52);
            this.btnSave.BackColor = Color.Transparent;
            this.btnSave.CornerRadius = 5;
            this.btnSave.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            this.btnSave.ForeColor = Color.FromArgb(242, 242, 246);
            this.btnSave.IsPrimaryAction = true;
            this.btnSave.Location = new Point(400, 434);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(96, 36);
            this.btnSave.TabIndex = 19;
            this.btnSave.Text = "Save Rules";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);

            this.roThemeContainer1.BackColor = Color.FromArgb(9, 9, 12);
            this.roThemeContainer1.BorderStyle = FormBorderStyle.None;
            this.roThemeContainer1.Controls.Add(this.lblHeader);
            this.roThemeContainer1.Controls.Add(this.lblSub);
            this.roThemeContainer1.Controls.Add(this.btnSave);
            this.roThemeContainer1.Controls.Add(this.sepTop);
            this.roThemeContainer1.Controls.Add(this.btnCancel);
            this.roThemeContainer1.Controls.Add(this.lblMonitorTitle);
            this.roThemeContainer1.Controls.Add(this.btnReset);
            this.roThemeContainer1.Controls.Add(this.lblMonitorDesc);
            this.roThemeContainer1.Controls.Add(this.sepBottom);
            this.roThemeContainer1.Controls.Add(this.toggleMonitorGame);
            this.roThemeContainer1.Controls.Add(this.cmbThrottleApps);
            this.roThemeContainer1.Controls.Add(this.sep1);
            this.roThemeContainer1.Controls.Add(this.lblThrottleDesc);
            this.roThemeContainer1.Controls.Add(this.lblPCores);
            this.roThemeContainer1.Controls.Add(this.lblThrottle);
            this.roThemeContainer1.Controls.Add(this.lblPCoresDesc);
            this.roThemeContainer1.Controls.Add(this.cmbPowerPlan);
            this.roThemeContainer1.Controls.Add(this.cmbPCores);
            this.roThemeContainer1.Controls.Add(this.lblPowerDesc);
            this.roThemeContainer1.Controls.Add(this.lblPower);
            // Launch Argument Controls added to form layout
            this.roThemeContainer1.Controls.Add(this.lblLaunchArgs);
            this.roThemeContainer1.Controls.Add(this.txtLaunchArgs);
            this.roThemeContainer1.Dock = DockStyle.Fill;
            this.roThemeContainer1.Font = new Font("Segoe UI", 10.5f, FontStyle.Bold);
            this.roThemeContainer1.Image = global::FenvaBex.Properties.Resources.OptimizerLogo;
            this.roThemeContainer1.Location = new Point(0, 0);
            this.roThemeContainer1.Movable = true;
            this.roThemeContainer1.Name = "roThemeContainer1";
            this.roThemeContainer1.Sizable = false;
            this.roThemeContainer1.Size = new Size(512, 484);
            this.roThemeContainer1.SmartBounds = true;
            this.roThemeContainer1.StartPosition = FormStartPosition.CenterParent;
            this.roThemeContainer1.SubHeader = "";
            this.roThemeContainer1.TabIndex = 20;
            this.roThemeContainer1.Text = "Per-Game Auto Optimizations";
            this.roThemeContainer1.TransparencyKey = Color.Empty;
            this.roThemeContainer1.Transparent = false;

            this.lblHeader.AutoEllipsis = true;
            this.lblHeader.Font = new Font("Segoe UI", 10.5f, FontStyle.Bold);
            this.lblHeader.ForeColor = Color.FromArgb(242, 242, 246);
            this.lblHeader.Location = new Point(20, 53);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new Size(480, 22);
            this.lblHeader.TabIndex = 0;
            this.lblHeader.Text = "Per-Game Optimizations";

            this.lblSub.AutoEllipsis = true;
            this.lblSub.Font = new Font("Segoe UI", 8.25f);
            this.lblSub.ForeColor = Color.FromArgb(162, 162, 176);
            this.lblSub.Location = new Point(20, 77);
            this.lblSub.Name = "lblSub";
            this.lblSub.Size = new Size(480, 18);
            this.lblSub.TabIndex = 1;
            this.lblSub.Text = "Override your System Optimization settings for this game only.";

            this.sepTop.BackColor = Color.Transparent;
            this.sepTop.Location = new Point(20, 103);
            this.sepTop.Name = "sepTop";
            this.sepTop.Size = new Size(480, 6);
            this.sepTop.TabIndex = 2;

            base.AutoScaleDimensions = new SizeF(7f, 15f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(9, 9, 12);
            base.ClientSize = new Size(512, 484);
            base.Controls.Add(this.roThemeContainer1);
            this.Font = new Font("Segoe UI", 9f);
            this.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "PerGameOptimizationsDlg";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Per-Game Auto Optimizations";
            
            this.roThemeContainer1.ResumeLayout(false);
            this.roThemeContainer1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
