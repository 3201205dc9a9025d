using System.Drawing;
using System.Windows.Forms;

namespace FenvaBex.GUI;

/// <summary>
/// A one-pixel horizontal rule across the middle of the control.
/// </summary>
public class ROSeparator : Control {
    public ROSeparator() {
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        SetStyle(ControlStyles.Selectable, false);
        BackColor = Color.Transparent;
        Size = new Size(200, 6);
    }

    protected override void OnPaint(PaintEventArgs e) {
        using var pen = new Pen(ROPalette.BorderSubtle);
        e.Graphics.DrawLine(pen, 0, Height / 2, Width, Height / 2);
    }
}
