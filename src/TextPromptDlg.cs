/*
 * Modal text prompt. The constructor fills the title, message and default value into the designer
 * controls. OK or Cancel sets DialogResult and closes the form, and callers then read InputText.
 */
using System;
using System.Windows.Forms;
using FenvaBex.GUI;

namespace FenvaBex
{
    public partial class TextPromptDlg : Form
    {
        public string InputText => txtInput.Text;

        public TextPromptDlg()
        {
            InitializeComponent();
        }

        public TextPromptDlg(string title, string message, string defaultValue = "") : this()
        {
            // The title is set on both the form and the themed container's own Text.
            Text = title;
            roThemeContainer1.Text = title;
            lblMessage.Text = message;
            txtInput.Text = defaultValue;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
