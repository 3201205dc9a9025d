using System;
using FenvaBex.GUI;

namespace FenvaBex;

partial class ThrottleListDlg
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThrottleListDlg));
        this.lblHeader = new System.Windows.Forms.Label();
        this.lblSub = new System.Windows.Forms.Label();
        this.txtNewApp = new ROTextBox();
        this.btnAdd = new ROModernButton();
        this.btnBrowse = new ROModernButton();
        this.lblRunning = new System.Windows.Forms.Label();
        this.cmbRunning = new ROComboBox();
        this.btnAddRunning = new ROModernButton();
        this.lstApps = new System.Windows.Forms.ListBox();
        this.btnRemove = new ROModernButton();
        this.btnReset = new ROModernButton();
        this.btnCancel = new ROModernButton();
        this.btnSave = new ROModernButton();
        this.roThemeContainer1 = new ROThemeContainer();
        this.roThemeContainer1.SuspendLayout();
        this.SuspendLayout();
        // 
        // lblHeader
        // 
        this.lblHeader.AutoSize = true;
        this.lblHeader.Font = new System.Drawing.Font("Segoe UI", 10.5F, System.Drawing.FontStyle.Bold);
        this.lblHeader.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        this.lblHeader.Location = new System.Drawing.Point(16, 57);
        this.lblHeader.Name = "lblHeader";
        this.lblHeader.Size = new System.Drawing.Size(252, 19);
        this.lblHeader.TabIndex = 0;
        this.lblHeader.Text = "Manage Throttled Background Apps";
        // 
        // lblSub
        // 
        this.lblSub.Font = new System.Drawing.Font("Segoe UI", 8.25F);
        this.lblSub.ForeColor = System.Drawing.Color.FromArgb(162, 162, 176);
        this.lblSub.Location = new System.Drawing.Point(16, 81);
        this.lblSub.Name = "lblSub";
        this.lblSub.Size = new System.Drawing.Size(464, 30);
        this.lblSub.TabIndex = 1;
        this.lblSub.Text = "Lowers CPU priority for these apps while you play so they don\'t steal FPS, then re" +
    "stores them when you exit. (e.g. Spotify, Wallpaper Engine, Overwolf, RGB suites" +
    ").\r\n";
        // 
        // txtNewApp
        // 
        this.txtNewApp.BackColor = System.Drawing.Color.Transparent;
        this.txtNewApp.Location = new System.Drawing.Point(16, 119);
        this.txtNewApp.MaxLength = 128;
        this.txtNewApp.Multiline = false;
        this.txtNewApp.Name = "txtNewApp";
        this.txtNewApp.ReadOnly = false;
        this.txtNewApp.Size = new System.Drawing.Size(276, 32);
        this.txtNewApp.TabIndex = 2;
        this.txtNewApp.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
        this.txtNewApp.UseSystemPasswordChar = false;
        // 
        // btnAdd
        // 
        this.btnAdd.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
        this.btnAdd.BackColor = System.Drawing.Color.Transparent;
        this.btnAdd.CornerRadius = 5;
        this.btnAdd.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
        this.btnAdd.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        this.btnAdd.IsPrimaryAction = true;
        this.btnAdd.Location = new System.Drawing.Point(300, 119);
        this.btnAdd.Name = "btnAdd";
        this.btnAdd.Size = new System.Drawing.Size(76, 32);
        this.btnAdd.TabIndex = 3;
        this.btnAdd.Text = "Add";
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        // 
        // btnBrowse
        // 
        this.btnBrowse.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
        this.btnBrowse.BackColor = System.Drawing.Color.Transparent;
        this.btnBrowse.CornerRadius = 5;
        this.btnBrowse.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
        this.btnBrowse.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        this.btnBrowse.IsPrimaryAction = false;
        this.btnBrowse.Location = new System.Drawing.Point(384, 119);
        this.btnBrowse.Name = "btnBrowse";
        this.btnBrowse.Size = new System.Drawing.Size(96, 32);
        this.btnBrowse.TabIndex = 4;
        this.btnBrowse.Text = "Browse...";
        this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
        // 
        // lblRunning
        // 
        this.lblRunning.AutoSize = true;
        this.lblRunning.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Bold);
        this.lblRunning.ForeColor = System.Drawing.Color.FromArgb(162, 162, 176);
        this.lblRunning.Location = new System.Drawing.Point(16, 159);
        this.lblRunning.Name = "lblRunning";
        this.lblRunning.Size = new System.Drawing.Size(130, 13);
        this.lblRunning.TabIndex = 5;
        this.lblRunning.Text = "Quick-add running app:";
        // 
        // cmbRunning
        // 
        this.cmbRunning.BackColor = System.Drawing.Color.FromArgb(22, 22, 29);
        this.cmbRunning.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.cmbRunning.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbRunning.Font = new System.Drawing.Font("Segoe UI", 8.75F);
        this.cmbRunning.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        this.cmbRunning.ItemHeight = 24;
        this.cmbRunning.Location = new System.Drawing.Point(16, 177);
        this.cmbRunning.Name = "cmbRunning";
        this.cmbRunning.Size = new System.Drawing.Size(360, 30);
        this.cmbRunning.TabIndex = 6;
        // 
        // btnAddRunning
        // 
        this.btnAddRunning.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
        this.btnAddRunning.BackColor = System.Drawing.Color.Transparent;
        this.btnAddRunning.CornerRadius = 5;
        this.btnAddRunning.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
        this.btnAddRunning.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        this.btnAddRunning.IsPrimaryAction = false;
        this.btnAddRunning.Location = new System.Drawing.Point(384, 177);
        this.btnAddRunning.Name = "btnAddRunning";
        this.btnAddRunning.Size = new System.Drawing.Size(96, 30);
        this.btnAddRunning.TabIndex = 7;
        this.btnAddRunning.Text = "Add App";
        this.btnAddRunning.Click += new System.EventHandler(this.btnAddRunning_Click);
        // 
        // lstApps
        // 
        this.lstApps.BackColor = System.Drawing.Color.FromArgb(22, 22, 29);
        this.lstApps.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.lstApps.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.lstApps.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        this.lstApps.IntegralHeight = false;
        this.lstApps.ItemHeight = 26;
        this.lstApps.Location = new System.Drawing.Point(16, 219);
        this.lstApps.Name = "lstApps";
        this.lstApps.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        this.lstApps.Size = new System.Drawing.Size(464, 172);
        this.lstApps.TabIndex = 8;
        this.lstApps.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstApps_DrawItem);
        this.lstApps.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstApps_KeyDown);
        // 
        // btnRemove
        // 
        this.btnRemove.AccentColor = System.Drawing.Color.FromArgb(244, 63, 94);
        this.btnRemove.BackColor = System.Drawing.Color.Transparent;
        this.btnRemove.CornerRadius = 5;
        this.btnRemove.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
        this.btnRemove.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        this.btnRemove.IsPrimaryAction = false;
        this.btnRemove.Location = new System.Drawing.Point(16, 401);
        this.btnRemove.Name = "btnRemove";
        this.btnRemove.Size = new System.Drawing.Size(140, 32);
        this.btnRemove.TabIndex = 9;
        this.btnRemove.Text = "Remove Selected";
        this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
        // 
        // btnReset
        // 
        this.btnReset.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
        this.btnReset.BackColor = System.Drawing.Color.Transparent;
        this.btnReset.CornerRadius = 5;
        this.btnReset.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
        this.btnReset.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        this.btnReset.IsPrimaryAction = false;
        this.btnReset.Location = new System.Drawing.Point(164, 401);
        this.btnReset.Name = "btnReset";
        this.btnReset.Size = new System.Drawing.Size(124, 32);
        this.btnReset.TabIndex = 10;
        this.btnReset.Text = "Reset Defaults";
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        // 
        // btnCancel
        // 
        this.btnCancel.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
        this.btnCancel.BackColor = System.Drawing.Color.Transparent;
        this.btnCancel.CornerRadius = 5;
        this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
        this.btnCancel.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        this.btnCancel.IsPrimaryAction = false;
        this.btnCancel.Location = new System.Drawing.Point(296, 441);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(88, 34);
        this.btnCancel.TabIndex = 11;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // btnSave
        // 
        this.btnSave.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
        this.btnSave.BackColor = System.Drawing.Color.Transparent;
        this.btnSave.CornerRadius = 5;
        this.btnSave.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
        this.btnSave.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        this.btnSave.IsPrimaryAction = true;
        this.btnSave.Location = new System.Drawing.Point(392, 441);
        this.btnSave.Name = "btnSave";
        this.btnSave.Size = new System.Drawing.Size(88, 34);
        this.btnSave.TabIndex = 12;
        this.btnSave.Text = "Save List";
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        // 
        // roThemeContainer1
        // 
        this.roThemeContainer1.BackColor = System.Drawing.Color.FromArgb(9, 9, 12);
        this.roThemeContainer1.BorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.roThemeContainer1.Controls.Add(this.lblHeader);
        this.roThemeContainer1.Controls.Add(this.lstApps);
        this.roThemeContainer1.Controls.Add(this.lblSub);
        this.roThemeContainer1.Controls.Add(this.btnSave);
        this.roThemeContainer1.Controls.Add(this.txtNewApp);
        this.roThemeContainer1.Controls.Add(this.btnCancel);
        this.roThemeContainer1.Controls.Add(this.btnAdd);
        this.roThemeContainer1.Controls.Add(this.btnReset);
        this.roThemeContainer1.Controls.Add(this.btnBrowse);
        this.roThemeContainer1.Controls.Add(this.btnRemove);
        this.roThemeContainer1.Controls.Add(this.lblRunning);
        this.roThemeContainer1.Controls.Add(this.btnAddRunning);
        this.roThemeContainer1.Controls.Add(this.cmbRunning);
        this.roThemeContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.roThemeContainer1.Font = new System.Drawing.Font("Segoe UI", 10.5F, System.Drawing.FontStyle.Bold);
        this.roThemeContainer1.Image = FenvaBex.Properties.Resources.OptimizerLogo;
        this.roThemeContainer1.Location = new System.Drawing.Point(0, 0);
        this.roThemeContainer1.Movable = true;
        this.roThemeContainer1.Name = "roThemeContainer1";
        this.roThemeContainer1.Sizable = false;
        this.roThemeContainer1.Size = new System.Drawing.Size(496, 487);
        this.roThemeContainer1.SmartBounds = true;
        this.roThemeContainer1.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.roThemeContainer1.SubHeader = "";
        this.roThemeContainer1.TabIndex = 13;
        this.roThemeContainer1.Text = "Background Apps List";
        this.roThemeContainer1.TransparencyKey = System.Drawing.Color.Empty;
        this.roThemeContainer1.Transparent = false;
        // 
        // ThrottleListDlg
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb(9, 9, 12);
        this.ClientSize = new System.Drawing.Size(496, 487);
        this.Controls.Add(this.roThemeContainer1);
        this.Font = new System.Drawing.Font("Segoe UI", 9F);
        this.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ThrottleListDlg";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Background Apps List";
        this.roThemeContainer1.ResumeLayout(false);
        this.roThemeContainer1.PerformLayout();
        this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Label lblHeader;
    private System.Windows.Forms.Label lblSub;
    private ROTextBox txtNewApp;
    private ROModernButton btnAdd;
    private ROModernButton btnBrowse;
    private System.Windows.Forms.Label lblRunning;
    private ROComboBox cmbRunning;
    private ROModernButton btnAddRunning;
    private System.Windows.Forms.ListBox lstApps;
    private ROModernButton btnRemove;
    private ROModernButton btnReset;
    private ROModernButton btnCancel;
    private ROModernButton btnSave;
    private ROThemeContainer roThemeContainer1;
}
