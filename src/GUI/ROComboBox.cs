using System.Drawing;
using System.Windows.Forms;

namespace FenvaBex.GUI;

/// <summary>
/// Dark drop-down list. It is owner-drawn, so it paints both its list rows and the closed box,
/// each through GetItemText so items of any type (for example GameProfile) show their text.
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
