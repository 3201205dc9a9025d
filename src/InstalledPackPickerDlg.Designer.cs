namespace FenvaBex;

partial class InstalledPackPickerDlg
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
        roThemeContainer1 = new FenvaBex.GUI.ROThemeContainer();
        lblPrompt = new System.Windows.Forms.Label();
        lstPacks = new System.Windows.Forms.ListBox();
        btnCancel = new FenvaBex.GUI.ROModernButton();
        btnLoad = new FenvaBex.GUI.ROModernButton();
        roThemeContainer1.SuspendLayout();
        SuspendLayout();
        // 
        // roThemeContainer1
        // 
        roThemeContainer1.BackColor = System.Drawing.Color.FromArgb(9, 9, 12);
        roThemeContainer1.BorderStyle = System.Windows.Forms.FormBorderStyle.None;
        roThemeContainer1.Controls.Add(lblPrompt);
        roThemeContainer1.Controls.Add(lstPacks);
        roThemeContainer1.Controls.Add(btnCancel);
        roThemeContainer1.Controls.Add(btnLoad);
        roThemeContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
        roThemeContainer1.Font = new System.Drawing.Font("Segoe UI", 10.5F, System.Drawing.FontStyle.Bold);
        roThemeContainer1.Image = Properties.Resources.OptimizerLogo;
        roThemeContainer1.Location = new System.Drawing.Point(0, 0);
        roThemeContainer1.Movable = true;
        roThemeContainer1.Name = "roThemeContainer1";
        roThemeContainer1.Sizable = false;
        roThemeContainer1.Size = new System.Drawing.Size(440, 366);
        roThemeContainer1.SmartBounds = true;
        roThemeContainer1.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        roThemeContainer1.SubHeader = "";
        roThemeContainer1.TabIndex = 0;
        roThemeContainer1.Text = "Edit Installed JSON Pack";
        roThemeContainer1.TransparencyKey = System.Drawing.Color.Empty;
        roThemeContainer1.Transparent = false;
        // 
        // lblPrompt
        // 
        lblPrompt.AutoSize = true;
        lblPrompt.Font = new System.Drawing.Font("Segoe UI", 8.75F);
        lblPrompt.ForeColor = System.Drawing.Color.FromArgb(162, 162, 176);
        lblPrompt.Location = new System.Drawing.Point(14, 56);
        lblPrompt.Name = "lblPrompt";
        lblPrompt.Size = new System.Drawing.Size(315, 15);
        lblPrompt.TabIndex = 1;
        lblPrompt.Text = "Select an installed pack from your Profiles folder to edit:";
        // 
        // lstPacks
        // 
        lstPacks.BackColor = System.Drawing.Color.FromArgb(22, 22, 29);
        lstPacks.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        lstPacks.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        lstPacks.Font = new System.Drawing.Font("Segoe UI", 9F);
        lstPacks.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        lstPacks.IntegralHeight = false;
        lstPacks.ItemHeight = 26;
        lstPacks.Location = new System.Drawing.Point(14, 80);
        lstPacks.Name = "lstPacks";
        lstPacks.Size = new System.Drawing.Size(412, 222);
        lstPacks.TabIndex = 2;
        lstPacks.DoubleClick += lstPacks_DoubleClick;
        lstPacks.DrawItem += lstPacks_DrawItem;
        // 
        // btnCancel
        // 
        btnCancel.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
        btnCancel.BackColor = System.Drawing.Color.Transparent;
        btnCancel.CornerRadius = 5;
        btnCancel.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
        btnCancel.ForeColor = System.Drawing.Color.White;
        btnCancel.IsPrimaryAction = false;
        btnCancel.Location = new System.Drawing.Point(242, 316);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new System.Drawing.Size(88, 34);
        btnCancel.TabIndex = 3;
        btnCancel.Text = "Cancel";
        btnCancel.Click += btnCancel_Click;
        // 
        // btnLoad
        // 
        btnLoad.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
        btnLoad.BackColor = System.Drawing.Color.Transparent;
        btnLoad.CornerRadius = 5;
        btnLoad.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
        btnLoad.ForeColor = System.Drawing.Color.White;
        btnLoad.IsPrimaryAction = true;
        btnLoad.Location = new System.Drawing.Point(338, 316);
        btnLoad.Name = "btnLoad";
        btnLoad.Size = new System.Drawing.Size(88, 34);
        btnLoad.TabIndex = 4;
        btnLoad.Text = "Load Pack";
        btnLoad.Click += btnLoad_Click;
        // 
        // InstalledPackPickerDlg
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        BackColor = System.Drawing.Color.FromArgb(9, 9, 12);
        ClientSize = new System.Drawing.Size(440, 366);
        Controls.Add(roThemeContainer1);
        Font = new System.Drawing.Font("Segoe UI", 9F);
        ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "InstalledPackPickerDlg";
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "Edit Installed JSON Pack";
        roThemeContainer1.ResumeLayout(false);
        roThemeContainer1.PerformLayout();
        ResumeLayout(false);
    }

    #endregion

    private GUI.ROThemeContainer roThemeContainer1;
    private System.Windows.Forms.Label lblPrompt;
    private System.Windows.Forms.ListBox lstPacks;
    private GUI.ROModernButton btnCancel;
    private GUI.ROModernButton btnLoad;
}
