/*
 * Keeps an editable in-memory list of process names and mirrors it into an owner-drawn list box.
 * The second constructor prepares the list, fills the quick-add combo from running processes and
 * then renders the list. Add, browse, quick-add, remove and reset all change the working list and
 * then call RefreshList, so the list box is always rebuilt from that list and never edited on its
 * own. Save and Cancel only set DialogResult and close. UpdatedApps returns the working list
 * either way, so the caller must check the result before using it.
 */
using System.Diagnostics;
using FenvaBex.Core;
using FenvaBex.GUI;

namespace FenvaBex;

/// <summary>
/// Dialog that lets the user maintain the list of background apps Quabetro
/// throttles while gaming. Users can add custom process
/// names, browse for an executable, or quick-add a currently running process.
/// </summary>
public partial class ThrottleListDlg : Form
{
    /// <summary>
    /// The final list of normalized process names (without ".exe").
    /// </summary>
    public IReadOnlyList<string> UpdatedApps => _workingList;

    /// <summary>
    /// AddProcessName and the constructor keep this list sorted case-insensitively and free of
    /// case-insensitive duplicates. The list box shows this list and nothing else.
    /// </summary>
    private readonly List<string> _workingList = new();

    /// <summary>
    /// Only builds the controls. The combo and list stay empty unless the other constructor fills
    /// them.
    /// </summary>
    public ThrottleListDlg()
    {
        InitializeComponent();
    }

    public ThrottleListDlg(IEnumerable<string> currentApps) : this()
    {
        // Names that normalize to blank are dropped. Among names equal ignoring case, only the
        // first one seen is kept.
        _workingList.AddRange(
            currentApps
                .Select(AppSettings.NormalizeProcessName)
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(s => s, StringComparer.OrdinalIgnoreCase)
        );

        PopulateRunningProcesses();
        RefreshList();
    }

    private void PopulateRunningProcesses()
    {
        cmbRunning.Items.Clear();
        // Used to leave this application itself out of the quick-add choices.
        var ownPid = Environment.ProcessId;
        // Collapses several instances of one program, such as multiple processes with the same
        // name, into a single combo entry.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // Collect names of processes that have a main window or match known background apps.
        foreach (var p in Process.GetProcesses())
        {
            try
            {
                if (p.Id == ownPid) continue;
                var name = p.ProcessName;
                if (string.IsNullOrWhiteSpace(name)) continue;

                if (p.MainWindowHandle != IntPtr.Zero || 
                    name.Contains("wallpaper", StringComparison.OrdinalIgnoreCase) ||
                    name.Contains("overwolf", StringComparison.OrdinalIgnoreCase) ||
                    name.Contains("spotify", StringComparison.OrdinalIgnoreCase) ||
                    name.Contains("icue", StringComparison.OrdinalIgnoreCase) ||
                    name.Contains("lghub", StringComparison.OrdinalIgnoreCase) ||
                    name.Contains("razer", StringComparison.OrdinalIgnoreCase) ||
                    name.Contains("discord", StringComparison.OrdinalIgnoreCase) ||
                    name.Contains("signalrgb", StringComparison.OrdinalIgnoreCase))
                {
                    names.Add(name);
                }
            }
            catch { /* some processes deny ProcessName access */ }
            finally { p.Dispose(); }
        }

        foreach (var n in names.OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
            cmbRunning.Items.Add(n + ".exe");

        // Preselects the first entry so Add App works at once. With no entries, SelectedItem stays
        // null and btnAddRunning_Click does nothing.
        if (cmbRunning.Items.Count > 0) cmbRunning.SelectedIndex = 0;
    }

    private void AddProcessName(string raw)
    {
        var normalized = AppSettings.NormalizeProcessName(raw);
        if (string.IsNullOrWhiteSpace(normalized)) return;

        // A case-insensitive duplicate is a no-op, and the list box is not redrawn.
        if (!_workingList.Any(x => x.Equals(normalized, StringComparison.OrdinalIgnoreCase)))
        {
            _workingList.Add(normalized);
            // Re-sorting after the append keeps the list ordered the way the constructor left it.
            _workingList.Sort(StringComparer.OrdinalIgnoreCase);
            RefreshList();
        }
    }

    private void RefreshList()
    {
        // Suppresses repaints while every item is cleared and re-added. The ".exe" suffix exists
        // only in the displayed text.
        lstApps.BeginUpdate();
        lstApps.Items.Clear();
        foreach (var item in _workingList)
            lstApps.Items.Add(item + ".exe");
        lstApps.EndUpdate();
    }

    private void RemoveSelected()
    {
        if (lstApps.SelectedIndices.Count == 0) return;
        // Displayed text is mapped back through normalization. An entry is removed only if
        // normalizing its "name.exe" text gives back the stored name.
        var toRemove = lstApps.SelectedItems
            .Cast<object>()
            .Select(o => AppSettings.NormalizeProcessName(o.ToString() ?? string.Empty))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        _workingList.RemoveAll(x => toRemove.Contains(x));
        RefreshList();
    }

    private void btnAdd_Click(object sender, EventArgs e)
    {
        AddProcessName(txtNewApp.Text);
        // The box is cleared even when the input was blank or already listed.
        txtNewApp.Text = string.Empty;
    }

    private void btnBrowse_Click(object sender, EventArgs e)
    {
        using var dlg = new OpenFileDialog
        {
            Filter = "Applications (*.exe)|*.exe",
            Title = "Select a background application to throttle while gaming"
        };
        if (dlg.ShowDialog(this) == DialogResult.OK)
            AddProcessName(dlg.FileName);
    }

    private void btnAddRunning_Click(object sender, EventArgs e)
    {
        if (cmbRunning.SelectedItem is string s)
            AddProcessName(s);
    }

    private void btnRemove_Click(object sender, EventArgs e)
    {
        RemoveSelected();
    }

    private void btnReset_Click(object sender, EventArgs e)
    {
        // Replaces the whole list with the defaults, sorted. There is no duplicate check on this
        // path.
        _workingList.Clear();
        _workingList.AddRange(AppSettings.DefaultThrottledApps);
        _workingList.Sort(StringComparer.OrdinalIgnoreCase);
        RefreshList();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Close();
    }

    private void lstApps_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Delete)
            RemoveSelected();
    }

    private void lstApps_DrawItem(object sender, DrawItemEventArgs e)
    {
        // DrawItem can be raised with an index of -1, for example when the list is empty, so such
        // calls draw nothing.
        if (e.Index < 0 || e.Index >= lstApps.Items.Count)
            return;

        bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
        Color backColor = selected
            ? Color.FromArgb(48, 22, 28)
            : ROPalette.SurfaceCard;
        Color foreColor = selected ? Color.White : ROPalette.TextPrimary;

        using (var bg = new SolidBrush(backColor))
            e.Graphics.FillRectangle(bg, e.Bounds);

        if (selected)
        {
            using var accent = new SolidBrush(ROPalette.AccentRust);
            // A 3-pixel accent bar marks the left edge of selected rows. The text rectangle starts
            // 10 pixels in and is 14 pixels narrower to clear the bar, and long names end in an
            // ellipsis.
            e.Graphics.FillRectangle(accent, e.Bounds.Left, e.Bounds.Top, 3, e.Bounds.Height);
        }

        var text = lstApps.Items[e.Index]?.ToString() ?? string.Empty;
        TextRenderer.DrawText(
            e.Graphics,
            text,
            Font,
            new Rectangle(e.Bounds.Left + 10, e.Bounds.Top, e.Bounds.Width - 14, e.Bounds.Height),
            foreColor,
            TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
    }
}
