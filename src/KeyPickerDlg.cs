/*
 * Lists each parsed key and value as an unchecked row sorted by key ignoring case, and on Pull
 * Checked copies the checked rows into SelectedEntries and closes with OK. Rows are looked up in
 * _ordered by list index, so both must be filled in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenvaBex.GUI;

namespace FenvaBex
{
    /// <summary>
    /// Checkbox picker that lets the user choose which keys parsed out of an external config file
    /// should be pulled into the target scope.
    /// </summary>
    public partial class KeyPickerDlg : Form
    {
        /// <summary>
        /// Sorted copy of the parsed pairs; entry i backs list box row i.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _ordered = new();

        public Dictionary<string, string> SelectedEntries { get; } =
            new(StringComparer.OrdinalIgnoreCase);

        public KeyPickerDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the controls exist before they are
        /// set here.
        /// </summary>
        public KeyPickerDlg(Dictionary<string, string> parsed, string fileName, string targetScopeName)
            : this()
        {
            Text = "Pull Keys from " + fileName;
            this.roThemeContainer1.SubHeader = fileName;
            this.lblPrompt.Text = $"Found {parsed.Count} keys in {fileName}. Check the keys you want to pull into '{targetScopeName}':";

            _ordered.AddRange(parsed.OrderBy(kvp => kvp.Key, StringComparer.OrdinalIgnoreCase));

            clbKeys.BeginUpdate();
            clbKeys.Items.Clear();
            // The row text is only for display; the values are read back through _ordered.
            foreach (var kvp in _ordered)
                clbKeys.Items.Add($"{kvp.Key} = {kvp.Value}", false);
            clbKeys.EndUpdate();
        }

        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < clbKeys.Items.Count; i++) clbKeys.SetItemChecked(i, true);
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < clbKeys.Items.Count; i++) clbKeys.SetItemChecked(i, false);
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            // Cleared first so earlier picks are not kept; with nothing checked the result is
            // empty but still OK.
            SelectedEntries.Clear();
            foreach (int idx in clbKeys.CheckedIndices)
            {
                var kvp = _ordered[idx];
                // Keys differing only by case collapse into one entry, and the later checked row
                // wins.
                SelectedEntries[kvp.Key] = kvp.Value;
            }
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
