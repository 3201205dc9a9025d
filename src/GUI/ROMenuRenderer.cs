/*
 * Paints menu strips and their dropdowns in the dark theme. The top strip gets the deep background
 * and a bottom rule, and dropdowns get the card surface and a full rectangle border. Each is told
 * apart by whether the ToolStrip is a MenuStrip. Selected or pressed items get a rounded highlight
 * from ThemeModule. Text color is chosen by state, and separators are drawn as flat inset lines.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FenvaBex.GUI;

/// <summary>
/// Renders the MenuStrip with professional rectangular hover results and deep accent border styling.
/// </summary>
public class ROMenuRenderer : ToolStripProfessionalRenderer {
    public ROMenuRenderer() : base(new ColorTable()) {
        // Disable rounded edges so the custom border colors are used
        RoundedEdges = false;
    }

    protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e) {
        using var bgBrush = new SolidBrush(e.ToolStrip is MenuStrip ? ROPalette.BgDeep : ROPalette.SurfaceCard);
        e.Graphics.FillRectangle(bgBrush, e.AffectedBounds);
    }

    protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) {
        using var pen = new Pen(ROPalette.BorderSubtle, 1f);
        if (e.ToolStrip is MenuStrip) {
            // Draw solid underlying border for primary menu strip
            e.Graphics.DrawLine(pen, 0, e.ToolStrip.Height - 1, e.ToolStrip.Width, e.ToolStrip.Height - 1);
        } else {
            // Draw rectangular border for dropdowns
            e.Graphics.DrawRectangle(pen, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
        }
    }

    protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e) {
        // Items that are neither selected nor pressed get no fill, so the strip background shows
        // through.
        if (!e.Item.Selected && !e.Item.Pressed) return;

        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        // Insets the highlight so its border stays inside the item: for an item 60 by 22, the
        // rectangle starts at 2,2 and is 55 by 17.
        Rectangle bounds = new Rectangle(2, 2, e.Item.Width - 5, e.Item.Height - 5);

        // A pressed item gets a dark red fill with the bright accent border. A hover gets the
        // hover surface with the accent at alpha 140.
        Color fillColor = e.Item.Pressed ? Color.FromArgb(48, 16, 24) : ROPalette.SurfaceHover;
        Color borderColor = e.Item.Pressed ? ROPalette.AccentRustBright : Color.FromArgb(140, ROPalette.AccentRust);

        using (var path = ThemeModule.GetResponsiveRoundedPath(bounds, 4))
        using (var brush = new SolidBrush(fillColor))
        using (var outBorder = new Pen(borderColor, 1f)) {
            e.Graphics.FillPath(brush, path);
            e.Graphics.DrawPath(outBorder, path);
        }
    }

    protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e) {
        e.TextColor = e.Item.Enabled 
            ? (e.Item.Selected ? Color.White : ROPalette.TextPrimary) 
            : ROPalette.TextMuted;
        // The base call still draws the text, now in the color chosen above.
        base.OnRenderItemText(e);
    }

    protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e) {
        using var pen = new Pen(ROPalette.BorderSubtle, 1f);
        int y = e.Item.Height / 2;
        // Keeps 8 pixels clear at each end of the separator.
        e.Graphics.DrawLine(pen, 8, y, e.Item.Width - 8, y);
    }
}
