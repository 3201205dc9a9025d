namespace FenvaBex;

partial class JsonPreviewDlg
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
        txtJson = new System.Windows.Forms.TextBox();
        lblFileInfo = new System.Windows.Forms.Label();
        btnCopy = new FenvaBex.GUI.ROModernButton();
        btnClose = new FenvaBex.GUI.ROModernButton();
        roThemeContainer1.SuspendLayout();
        SuspendLayout();
        // 
        // roThemeContainer1
        // 
        roThemeContainer1.BackColor = System.Drawing.Color.FromArgb(9, 9, 12);
        roThemeContainer1.BorderStyle = System.Windows.Forms.FormBorderStyle.None;
        roThemeContainer1.Controls.Add(txtJson);
        roThemeContainer1.Controls.Add(lblFileInfo);
        roThemeContainer1.Controls.Add(btnCopy);
        roThemeContainer1.Controls.Add(btnClose);
        roThemeContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
        roThemeContainer1.Font = new System.Drawing.Font("Segoe UI", 10.5F, System.Drawing.FontStyle.Bold);
        roThemeContainer1.Image = Properties.Resources.OptimizerLogo;
        roThemeContainer1.Location = new System.Drawing.Point(0, 0);
        roThemeContainer1.Movable = true;
        roThemeContainer1.Name = "roThemeContainer1";
        roThemeContainer1.Sizable = false;
        roThemeContainer1.Size = new System.Drawing.Size(640, 520);
        roThemeContainer1.SmartBounds = true;
        roThemeContainer1.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        roThemeContainer1.SubHeader = "";
        roThemeContainer1.TabIndex = 0;
        roThemeContainer1.Text = "JSON Preview";
        roThemeContainer1.TransparencyKey = System.Drawing.Color.Empty;
        roThemeContainer1.Transparent = false;
        // 
        // txtJson
        // 
        txtJson.BackColor = System.Drawing.Color.FromArgb(18, 18, 24);
        txtJson.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        txtJson.Font = new System.Drawing.Font("Consolas", 9F);
        txtJson.ForeColor = System.Drawing.Color.FromArgb(228, 228, 238);
        txtJson.Location = new System.Drawing.Point(14, 56);
        txtJson.Multiline = true;
        txtJson.Name = "txtJson";
        txtJson.ReadOnly = true;
        txtJson.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        txtJson.Size = new System.Drawing.Size(612, 404);
        txtJson.TabIndex = 1;
        txtJson.WordWrap = false;
        // 
        // lblFileInfo
        // 
        lblFileInfo.AutoEllipsis = true;
        lblFileInfo.Font = new System.Drawing.Font("Segoe UI", 8.25F);
        lblFileInfo.ForeColor = System.Drawing.Color.FromArgb(162, 162, 176);
        lblFileInfo.Location = new System.Drawing.Point(14, 478);
        lblFileInfo.Name = "lblFileInfo";
        lblFileInfo.Size = new System.Drawing.Size(380, 18);
        lblFileInfo.TabIndex = 2;
        lblFileInfo.Text = "pack.json";
        // 
        // btnCopy
        // 
        btnCopy.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
        btnCopy.BackColor = System.Drawing.Color.Transparent;
        btnCopy.CornerRadius = 5;
        btnCopy.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
        btnCopy.ForeColor = System.Drawing.Color.White;
        btnCopy.IsPrimaryAction = true;
        btnCopy.Location = new System.Drawing.Point(406, 470);
        btnCopy.Name = "btnCopy";
        btnCopy.Size = new System.Drawing.Size(112, 34);
        btnCopy.TabIndex = 3;
        btnCopy.Text = "Copy JSON";
        btnCopy.Click += btnCopy_Click;
        // 
        // btnClose
        // 
        btnClose.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
        btnClose.BackColor = System.Drawing.Color.Transparent;
        btnClose.CornerRadius = 5;
        btnClose.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
        btnClose.ForeColor = System.Drawing.Color.White;
        btnClose.IsPrimaryAction = false;
        btnClose.Location = new System.Drawing.Point(526, 470);
        btnClose.Name = "btnClose";
        btnClose.Size = new System.Drawing.Size(100, 34);
        btnClose.TabIndex = 4;
        btnClose.Text = "Close";
        btnClose.Click += btnClose_Click;
        // 
        // JsonPreviewDlg
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        BackColor = System.Drawing.Color.FromArgb(9, 9, 12);
        ClientSize = new System.Drawing.Size(640, 520);
        Controls.Add(roThemeContainer1);
        Font = new System.Drawing.Font("Segoe UI", 9F);
        ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "JsonPreviewDlg";
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "JSON Preview";
        roThemeContainer1.ResumeLayout(false);
        roThemeContainer1.PerformLayout();
        ResumeLayout(false);
    }

    #endregion

    private GUI.ROThemeContainer roThemeContainer1;
    private System.Windows.Forms.TextBox txtJson;
    private System.Windows.Forms.Label lblFileInfo;
    private GUI.ROModernButton btnCopy;
    private GUI.ROModernButton btnClose;
}
