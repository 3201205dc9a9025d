using FenvaBex.GUI;

namespace FenvaBex
{
    partial class UpdateDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateDlg));
            this._themeShell = new ROThemeContainer();
            this._lblHeader = new System.Windows.Forms.Label();
            this._lblSub = new System.Windows.Forms.Label();
            this._txtNotes = new ROPatchNotesBox();
            this._lblStudioBrand = new ROLabel();
            this._btnDownload = new ROModernButton();
            this._btnLater = new ROModernButton();
            this._themeShell.SuspendLayout();
            this.SuspendLayout();

            // 
            // _themeShell
            // 
            this._themeShell.BackColor = System.Drawing.Color.FromArgb(14, 17, 22);
            this._themeShell.BorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this._themeShell.Controls.Add(this._lblHeader);
            this._themeShell.Controls.Add(this._lblSub);
            this._themeShell.Controls.Add(this._txtNotes);
            this._themeShell.Controls.Add(this._btnDownload);
            this._themeShell.Controls.Add(this._btnLater);
            this._themeShell.Controls.Add(this._lblStudioBrand);
            this._themeShell.Dock = System.Windows.Forms.DockStyle.Fill;
            this._themeShell.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this._themeShell.Image = global::FenvaBex.Properties.Resources.OptimizerLogo;
            this._themeShell.Location = new System.Drawing.Point(0, 0);
            this._themeShell.Movable = true;
            this._themeShell.Name = "_themeShell";
            this._themeShell.Padding = new System.Windows.Forms.Padding(14, 46, 14, 14);
            this._themeShell.Sizable = false;
            this._themeShell.Size = new System.Drawing.Size(557, 373);
            this._themeShell.SmartBounds = true;
            this._themeShell.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this._themeShell.SubHeader = " Update Available";
            this._themeShell.TabIndex = 0;
            this._themeShell.Text = "FenvaBex";
            this._themeShell.TransparencyKey = System.Drawing.Color.Empty;
            this._themeShell.Transparent = false;

            // 
            // _lblHeader
            // 
            this._lblHeader.AutoSize = true;
            this._lblHeader.BackColor = System.Drawing.Color.FromArgb(14, 17, 22);
            this._lblHeader.Font = new System.Drawing.Font("Segoe UI", 10.5F, System.Drawing.FontStyle.Bold);
            this._lblHeader.ForeColor = System.Drawing.Color.FromArgb(224, 83, 40);
            this._lblHeader.Location = new System.Drawing.Point(17, 55);
            this._lblHeader.Name = "_lblHeader";
            this._lblHeader.Size = new System.Drawing.Size(363, 19);
            this._lblHeader.TabIndex = 1;
            this._lblHeader.Text = "A new version of FenvaBex is available!";

            // 
            // _lblSub
            // 
            this._lblSub.AutoSize = true;
            this._lblSub.BackColor = System.Drawing.Color.FromArgb(14, 17, 22);
            this._lblSub.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblSub.ForeColor = System.Drawing.Color.FromArgb(148, 160, 176);
            this._lblSub.Location = new System.Drawing.Point(17, 78);
            this._lblSub.Name = "_lblSub";
            this._lblSub.Size = new System.Drawing.Size(298, 15);
            this._lblSub.TabIndex = 2;
            this._lblSub.Text = "Installed Version: v1.0.0.0   |   Latest Version: v1.1.0.0";

            // 
            // _txtNotes
            // 
            this._txtNotes.AccentColor = System.Drawing.Color.FromArgb(224, 83, 40);
            this._txtNotes.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._txtNotes.BackColor = System.Drawing.Color.Transparent;
            this._txtNotes.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._txtNotes.ForeColor = System.Drawing.Color.FromArgb(240, 244, 248);
            this._txtNotes.Location = new System.Drawing.Point(17, 98);
            this._txtNotes.Name = "_txtNotes";
            this._txtNotes.Size = new System.Drawing.Size(525, 218);
            this._txtNotes.TabIndex = 3;
            this._txtNotes.Text = "A new version of FenvaBex is ready to download.";
            this._txtNotes.Title = "PATCH NOTES / CHANGELOG";

            // 
            // _lblStudioBrand
            // 
            this._lblStudioBrand.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;
            this._lblStudioBrand.BackColor = System.Drawing.Color.Transparent;
            this._lblStudioBrand.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this._lblStudioBrand.Location = new System.Drawing.Point(17, 332);
            this._lblStudioBrand.Name = "_lblStudioBrand";
            this._lblStudioBrand.Size = new System.Drawing.Size(155, 24);
            this._lblStudioBrand.TabIndex = 4;
            this._lblStudioBrand.Value1 = "NOVA FORGE";
            this._lblStudioBrand.Value2 = " LABS";

            // 
            // _btnDownload
            // 
            this._btnDownload.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
            this._btnDownload.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._btnDownload.BackColor = System.Drawing.Color.Transparent;
            this._btnDownload.CornerRadius = 6;
            this._btnDownload.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this._btnDownload.ForeColor = System.Drawing.Color.FromArgb(240, 244, 248);
            this._btnDownload.IsPrimaryAction = true;
            this._btnDownload.Location = new System.Drawing.Point(260, 328);
            this._btnDownload.Name = "_btnDownload";
            this._btnDownload.Size = new System.Drawing.Size(190, 34);
            this._btnDownload.TabIndex = 5;
            this._btnDownload.Text = "Open Downloads Page ↗";
            this._btnDownload.Click += new System.EventHandler(this.BtnDownload_Click);

            // 
            // _btnLater
            // 
            this._btnLater.AccentColor = System.Drawing.Color.FromArgb(0, 180, 240);
            this._btnLater.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._btnLater.BackColor = System.Drawing.Color.Transparent;
            this._btnLater.CornerRadius = 6;
            this._btnLater.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this._btnLater.ForeColor = System.Drawing.Color.FromArgb(240, 244, 248);
            this._btnLater.IsPrimaryAction = false;
            this._btnLater.Location = new System.Drawing.Point(458, 328);
            this._btnLater.Name = "_btnLater";
            this._btnLater.Size = new System.Drawing.Size(84, 34);
            this._btnLater.TabIndex = 6;
            this._btnLater.Text = "Later";
            this._btnLater.Click += new System.EventHandler(this.BtnLater_Click);

            // 
            // UpdateDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(14, 17, 22);
            this.ClientSize = new System.Drawing.Size(557, 373);
            this.Controls.Add(this._themeShell);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FenvaBex Update Available";
            this._themeShell.ResumeLayout(false);
            this._themeShell.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private ROThemeContainer _themeShell;
        private System.Windows.Forms.Label _lblHeader;
        private System.Windows.Forms.Label _lblSub;
        private ROPatchNotesBox _txtNotes;
        private ROModernButton _btnDownload;
        private ROModernButton _btnLater;
        private ROLabel _lblStudioBrand;
    }
}
