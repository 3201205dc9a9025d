namespace FenvaBex
{
    partial class TextPromptDlg
    {
        private System.ComponentModel.IContainer components = null;
        private FenvaBex.GUI.ROThemeContainer roThemeContainer1;
        private System.Windows.Forms.Label lblMessage;
        private FenvaBex.GUI.ROTextBox txtInput;
        private FenvaBex.GUI.ROModernButton btnCancel;
        private FenvaBex.GUI.ROModernButton btnOk;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            roThemeContainer1 = new FenvaBex.GUI.ROThemeContainer();
            lblMessage = new System.Windows.Forms.Label();
            txtInput = new FenvaBex.GUI.ROTextBox();
            btnCancel = new FenvaBex.GUI.ROModernButton();
            btnOk = new FenvaBex.GUI.ROModernButton();
            roThemeContainer1.SuspendLayout();
            SuspendLayout();
            // 
            // roThemeContainer1
            // 
            roThemeContainer1.BackColor = System.Drawing.Color.FromArgb(9, 9, 12);
            roThemeContainer1.BorderStyle = System.Windows.Forms.FormBorderStyle.None;
            roThemeContainer1.Controls.Add(lblMessage);
            roThemeContainer1.Controls.Add(txtInput);
            roThemeContainer1.Controls.Add(btnCancel);
            roThemeContainer1.Controls.Add(btnOk);
            roThemeContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            roThemeContainer1.Font = new System.Drawing.Font("Segoe UI", 10.5F, System.Drawing.FontStyle.Bold);
            roThemeContainer1.Image = FenvaBex.Properties.Resources.OptimizerLogo;
            roThemeContainer1.Location = new System.Drawing.Point(0, 0);
            roThemeContainer1.Movable = true;
            roThemeContainer1.Name = "roThemeContainer1";
            roThemeContainer1.Sizable = false;
            roThemeContainer1.Size = new System.Drawing.Size(420, 192);
            roThemeContainer1.SmartBounds = true;
            roThemeContainer1.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            roThemeContainer1.SubHeader = "";
            roThemeContainer1.TabIndex = 0;
            roThemeContainer1.Text = "Enter Value";
            roThemeContainer1.TransparencyKey = System.Drawing.Color.Empty;
            roThemeContainer1.Transparent = false;
            // 
            // lblMessage
            // 
            lblMessage.Font = new System.Drawing.Font("Segoe UI", 8.75F);
            lblMessage.ForeColor = System.Drawing.Color.FromArgb(200, 200, 214);
            lblMessage.Location = new System.Drawing.Point(14, 56);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new System.Drawing.Size(392, 32);
            lblMessage.TabIndex = 1;
            lblMessage.Text = "Enter a value:";
            // 
            // txtInput
            // 
            txtInput.BackColor = System.Drawing.Color.Transparent;
            txtInput.Location = new System.Drawing.Point(14, 94);
            txtInput.MaxLength = 256;
            txtInput.Multiline = false;
            txtInput.Name = "txtInput";
            txtInput.ReadOnly = false;
            txtInput.Size = new System.Drawing.Size(392, 32);
            txtInput.TabIndex = 2;
            txtInput.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            txtInput.UseSystemPasswordChar = false;
            // 
            // btnCancel
            // 
            btnCancel.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
            btnCancel.BackColor = System.Drawing.Color.Transparent;
            btnCancel.CornerRadius = 5;
            btnCancel.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
            btnCancel.ForeColor = System.Drawing.Color.White;
            btnCancel.IsPrimaryAction = false;
            btnCancel.Location = new System.Drawing.Point(226, 142);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(86, 34);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOk
            // 
            btnOk.AccentColor = System.Drawing.Color.FromArgb(214, 28, 52);
            btnOk.BackColor = System.Drawing.Color.Transparent;
            btnOk.CornerRadius = 5;
            btnOk.Font = new System.Drawing.Font("Segoe UI", 8.75F, System.Drawing.FontStyle.Bold);
            btnOk.ForeColor = System.Drawing.Color.White;
            btnOk.IsPrimaryAction = true;
            btnOk.Location = new System.Drawing.Point(320, 142);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(86, 34);
            btnOk.TabIndex = 4;
            btnOk.Text = "OK";
            btnOk.Click += btnOk_Click;
            // 
            // TextPromptDlg
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(9, 9, 12);
            ClientSize = new System.Drawing.Size(420, 192);
            Controls.Add(roThemeContainer1);
            Font = new System.Drawing.Font("Segoe UI", 9F);
            ForeColor = System.Drawing.Color.FromArgb(242, 242, 246);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TextPromptDlg";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Enter Value";
            roThemeContainer1.ResumeLayout(false);
            roThemeContainer1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
