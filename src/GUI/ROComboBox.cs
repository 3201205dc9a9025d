using System.Drawing;
using System.Windows.Forms;

namespace FenvaBex.GUI;

/// <summary>
/// Dark drop-down list. It is owner-drawn, so it paints both its list rows and the closed box,
/// each through GetItemText so items of any type (for example GameProfile) show their text.
/// The system draws the box's border, drop-down button and (disabled) inner ring in light control
/// colours; after each paint they are drawn over in the theme's, so the box shows on a dark card.
/// </summary>
public class ROComboBox : ComboBox {
    public ROComboBox() {
        DrawMode = DrawMode.OwnerDrawFixed;
        DropDownStyle = ComboBoxStyle.DropDownList;
        FlatStyle = FlatStyle.Flat;
        BackColor = ROPalette.SurfaceCard;
        ForeColor = ROPalette.TextPrimary;
        ItemHeight = 24;
    }

    protected override void WndProc(ref Message m) {
        base.WndProc(ref m);
        if (m.Msg != 0x000F) // WM_PAINT
            return;
        using var g = CreateGraphics();
        var button = new Rectangle(Width - 21, 1, 20, Height - 2);
        using (var fill = new SolidBrush(BackColor))
            g.FillRectangle(fill, button);
        using (var ring = new Pen(BackColor)) {
            g.DrawRectangle(ring, 1, 1, Width - 3, Height - 3);
            g.DrawRectangle(ring, 2, 2, Width - 5, Height - 5);
        }
        using (var border = new Pen(Focused || DroppedDown ? ROPalette.BorderFocus : ROPalette.BorderSubtle))
            g.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
        int cx = button.Left + button.Width / 2, cy = Height / 2;
        using var arrow = new SolidBrush(Enabled ? ROPalette.TextSecondary : ROPalette.TextMuted);
        g.FillPolygon(arrow, new[] { new Point(cx - 4, cy - 2), new Point(cx + 5, cy - 2), new Point(cx, cy + 3) });
    }

    protected override void OnDrawItem(DrawItemEventArgs e) {
        // The closed box is drawn with the ComboBoxEdit state and never looks selected.
        bool edit = (e.State & DrawItemState.ComboBoxEdit) != 0;
        bool selected = !edit && (e.State & DrawItemState.Selected) != 0;
        using (var brush = new SolidBrush(selected ? ROPalette.SurfaceHover : BackColor))
            e.Graphics.FillRectangle(brush, e.Bounds);
        if (selected) {
            using var accent = new SolidBrush(ROPalette.AccentRust);
            e.Graphics.FillRectangle(accent, e.Bounds.Left, e.Bounds.Top, 3, e.Bounds.Height);
        }

        if (e.Index >= 0 && e.Index < Items.Count) {
            ThemeModule.DrawText(e.Graphics, GetItemText(Items[e.Index]), Font,
                new Rectangle(e.Bounds.Left + 8, e.Bounds.Top, e.Bounds.Width - 10, e.Bounds.Height),
                Enabled ? ForeColor : ROPalette.TextMuted, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }
    }
}
