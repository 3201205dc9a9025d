/*
 * Shows caller-supplied game-profile packs sorted by game name and, after the dialog closes with
 * OK, returns the chosen one through SelectedPack. The constructor fills a private list and the
 * list box in the same order, so a row index is also an index into that list. Double-click, Load
 * and the owner-drawn rows all work from that shared selected index.
 */
using System.Drawing;
using System.Windows.Forms;
using FenvaBex.Core;
using FenvaBex.GUI;

namespace FenvaBex;

/// <summary>
/// Lists installed .json game-profile packs and lets the user pick exactly one
/// without typing a filename manually. This is the "Edit Installed JSON Pack" chooser.
/// </summary>
public partial class InstalledPackPickerDlg : Form
{
    /// <summary>
    /// Holds the packs in the same order as lstPacks.Items, so row i is always _packs[i].
    /// </summary>
    private readonly List<GameProfilePack> _packs = new();

    /// <summary>The pack the user picked, or null if nothing valid is selected.</summary>
    public GameProfilePack? SelectedPack =>
        lstPacks.SelectedIndex >= 0 && lstPacks.SelectedIndex < _packs.Count
            ? _packs[lstPacks.SelectedIndex]
            : null;

    public InstalledPackPickerDlg()
    {
        InitializeComponent();
    }

    public InstalledPackPickerDlg(IEnumerable<GameProfilePack> packs) : this()
    {
        // Sorting before rows are added sets the display order: packs named "beta" and "Alpha"
        // become row 0 = Alpha and row 1 = beta.
        _packs.AddRange(packs.OrderBy(p => p.GameName, StringComparer.OrdinalIgnoreCase));

        lstPacks.BeginUpdate();
        lstPacks.Items.Clear();
        foreach (var p in _packs)
        {
            lstPacks.Items.Add($"{p.GameName} ({p.PackId}.json | {p.MatchExecutable})");
        }
        lstPacks.EndUpdate();

        if (lstPacks.Items.Count > 0)
        {
            // Preselecting the first row lets Load work at once. With no packs, SelectedIndex
            // stays -1 and SelectedPack returns null.
            lstPacks.SelectedIndex = 0;
        }
    }

    private void lstPacks_DoubleClick(object sender, EventArgs e)
    {
        // double-clicking a row confirms immediately, same as pressing Load.
        if (lstPacks.SelectedIndex >= 0)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }

    private void lstPacks_DrawItem(object? sender, DrawItemEventArgs e)
    {
        // Skips draw requests that point outside the current rows, such as index -1.
        if (e.Index < 0 || e.Index >= lstPacks.Items.Count)
        {
            return;
        }

        bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;

        Color backColor = selected
            ? Color.FromArgb(48, 22, 28)
            : ROPalette.SurfaceCard;
        Color textColor = selected ? Color.White : ROPalette.TextPrimary;

        using (var brush = new SolidBrush(backColor))
        {
            e.Graphics.FillRectangle(brush, e.Bounds);
        }

        // crimson left-edge accent on the selected row.
        if (selected)
        {
            using var accent = new SolidBrush(ROPalette.AccentRust);
            e.Graphics.FillRectangle(accent, e.Bounds.Left, e.Bounds.Top, 3, e.Bounds.Height);
        }

        string text = lstPacks.Items[e.Index]?.ToString() ?? string.Empty;
        // Text starts 10 px in to clear the 3 px accent bar and is 14 px narrower, so a 400 px row
        // leaves 386 px before the ellipsis.
        TextRenderer.DrawText(
            e.Graphics,
            text,
            Font,
            new Rectangle(e.Bounds.Left + 10, e.Bounds.Top, e.Bounds.Width - 14, e.Bounds.Height),
            textColor,
            TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
    }

    private void btnLoad_Click(object sender, EventArgs e)
    {
        // With no row chosen, Load leaves the dialog open instead of returning OK with a null
        // SelectedPack.
        if (lstPacks.SelectedIndex < 0)
        {
            return;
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
