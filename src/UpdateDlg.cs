/*
 * Shows an update notice and reports the choice through DialogResult: OK from the download button,
 * Cancel from Later.
 */
using FenvaBex.GUI;

namespace FenvaBex {
    public partial class UpdateDlg : Form {
        public UpdateDlg() {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the parameterless constructor first so the controls exist before their text is set.
        /// </summary>
        public UpdateDlg(string currentVer, string latestVer, string releaseNotes) : this() {
            _lblHeader.Text = "FenvaBex v" + latestVer + " is available!";
            _lblSub.Text = "Installed Version: v" + currentVer + "   |   Latest Version: v" + latestVer;

            // Line endings are folded to "\n", then expanded to the platform newline.
            _txtNotes.Text = string.IsNullOrWhiteSpace(releaseNotes)
                ? "A new version of FenvaBex is ready to download."
                : releaseNotes.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }

        private void BtnDownload_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnLater_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
