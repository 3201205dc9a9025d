namespace FenvaBex
{
    partial class KeyPickerDlg
    {
        private System.ComponentModel.IContainer components = null;

        private GUI.ROThemeContainer roThemeContainer1;
        private System.Windows.Forms.Label lblPrompt;
        private System.Windows.Forms.CheckedListBox clbKeys;
        private GUI.ROModernButton btnSelectAll;
        private GUI.ROModernButton btnClear;
        private GUI.ROModernButton btnCancel;
        private GUI.ROModernButton btnImport;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.roThemeContainer1 = new GUI.ROThemeContainer();
            this.lblPrompt = new System.Windows.Forms.Label();
            this.clbKeys = new System.Windows.Forms.CheckedListBox();
            this.btnSelectAll = new GUI.ROModernButton();
            this.btnClear = new GUI.ROModernButton();
            this.btnCancel = new GUI.ROModernButton();
            this.btnImport = new GUI.ROModernButton();
            this.roThemeContainer1.SuspendLayout();
            this.SuspendLayout();

            // roThemeContainer1
            this.roThemeContainer1.BackColor = System.Drawing.Color.FromArgb(9, 9, 12);
            this.roThemeContainer1.BorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.roThemeContainer1.Controls.Add(this.lblPrompt);
            this.roThemeContainer1.Controls.Add(this.clbKeys);
            this.roThemeContainer1.Controls.Add(this.btnSelectAll);
            this.roThemeContainer1.Controls.Add(this.btnClear);
            this.roThemeContainer1.Controls.Add(this.btnCancel);
            this.roThemeContainer1.Controls.Add(this.btnImport);
            this.roThemeContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.roThemeContainer1.Font = new System.Drawing.Font("Segoe UI", 10.5F, System.Drawing.FontStyle.Bold);
            this.roThemeContainer1.Image = global::FenvaBex.Properties.Resources.OptimizerLogo;
            this.roThemeContainer1.Location = new System.Drawing.Point(0, 0);
            this.roThemeContainer1.Movable = true;
            this.roThemeContainer1.Name = "roThemeContainer1";
            this.roThemeContainer1.Sizable = false;
            this.roThemeContainer1.Size = new System.Drawing.Size(536, 466);
            this.roThemeContainer1.SmartBounds = true;
            this.roThemeContainer1.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.roThemeContainer1.SubHeader = "";
            this.roThemeContainer1.TabIndex = 0;
            this.roThemeContainer1.Text = "Pull Keys from Config";
            this.roThemeContainer1.TransparencyKey = System.Drawing.Color.Empty;
            this.roThemeContainer1.Transparent = false;

            // lblPrompt
            this.lblPrompt.Font = new System.Drawing.Font("Segoe UI", 8.5F);
            this.lblPrompt.ForeColor = System.Drawing.Color.FromArgb(162, 162, 176);
            this.lblPrompt.Location = new System.Drawing.Point(14, 56);
            this.lblPrompt.Name = "lblPrompt";
            this.lblPrompt.Size = new System.Drawing.Size(508, 30);
            this.lblPrompt.TabIndex = 1;
            this.lblPrompt.Text = "Check the keys you want to pull into your profile pack:";

            // clbKeys
            this.clbKeys.BackColor = System.Drawing.Color.FromArgb(22, 22, 29);
            this.clbKeys.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.clbKeys.CheckOnClick = true;
            this.clbKeys.Font = new System.Drawing.Font("Consolas", 8.75F);
            this.clbKeys.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
            this.clbKeys.FormattingEnabled = true;
            this.clbKeys.Location = new System.Drawing.Point(14, 90);
            this.clbKeys.Name = "clbKeys";
            this.clbKeys.Size = new System.Drawing.Size(508, 314);
            this.clbKeys.TabIndex = 2;

            // btnSelectAll
            this.btnSelectAll.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
            this.btnSelectAll.BackColor = System.Drawing.Color.Transparent;
            this.btnSelectAll.CornerRadius = 5;
            this.btnSelectAll.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnSelectAll.ForeColor = System.Drawing.Color.White;
            this.btnSelectAll.IsPrimaryAction = false;
            this.btnSelectAll.Location = new System.Drawing.Point(14, 416);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(92, 34);
            this.btnSelectAll.TabIndex = 3;
            this.btnSelectAll.Text = "Select All";
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);

            // btnClear
            this.btnClear.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
            this.btnClear.BackColor = System.Drawing.Color.Transparent;
            this.btnClear.CornerRadius = 5;
            this.btnClear.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnClear.ForeColor = System.Drawing.Color.White;
            this.btnClear.IsPrimaryAction = false;
            this.btnClear.Location = new System.Drawing.Point(114, 416);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(76, 34);
            this.btnClear.TabIndex = 4;
            this.btnClear.Text = "Clear";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);

            // btnCancel
            this.btnCancel.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.CornerRadius = 5;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
            this.btnCancel.ForeColor = System.Drawing.Color.White;
            this.btnCancel.IsPrimaryAction = false;
            this.btnCancel.Location = new System.Drawing.Point(320, 416);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(88, 34);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            // btnImport
            this.btnImport.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
            this.btnImport.BackColor = System.Drawing.Color.Transparent;
            this.btnImport.CornerRadius = 5;
            this.btnImport.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
            this.btnImport.ForeColor = System.Drawing.Color.White;
            this.btnImport.IsPrimaryAction = true;
            this.btnImport.Location = new System.Drawing.Point(416, 416);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(106, 34);
            this.btnImport.TabIndex = 6;
            this.btnImport.Text = "Pull Checked";
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);

            // KeyPickerDlg
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(9, 9, 12);
            this.ClientSize = new System.Drawing.Size(536, 466);
            this.Controls.Add(this.roThemeContainer1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "KeyPickerDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Pull Keys from Config";
            this.roThemeContainer1.ResumeLayout(false);
            this.roThemeContainer1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
