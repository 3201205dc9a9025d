/*
 * Draws two strings on one line as a transparent control that never takes focus. The first string
 * is painted in the primary text color and the second in the bright accent, and the second starts
 * 2 pixels after the measured width of the first. Setting either value queues a repaint.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenvaBex.GUI;

public class ROLabel : Control {
    private string _value1 = "NOVA";
    private string _value2 = "FORGE";

    [Category("Appearance FenvaBex")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Value1 { 
        get => _value1; 
        set { _value1 = value; Invalidate(); } 
    }

    [Category("Appearance FenvaBex")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Value2 { 
        get => _value2; 
        set { _value2 = value; Invalidate(); } 
    }

    public ROLabel() {
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        // With Selectable off, the label never takes focus from tabbing or clicks.
        SetStyle(ControlStyles.Selectable, false);
        BackColor = Color.Transparent;
        
        Font = new Font("Segoe UI", 10.5f, FontStyle.Bold);
        Size = new Size(140, 24);
    }

    protected override void OnPaint(PaintEventArgs e) {
        var g = e.Graphics;
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

        // GenericTypographic measures without GDI+ padding, so the second string's start tracks
        // the first string's drawn width closely.
        SizeF sizeText1 = g.MeasureString(_value1, this.Font, this.Width, StringFormat.GenericTypographic);
        // Centers both strings using the first one's height: in a 24-pixel control with text
        // measuring 19 pixels, y is 12 - 9.5 = 2.5.
        float y = ((float)this.Height / 2) - (sizeText1.Height / 2);

        using (var b1 = new SolidBrush(ROPalette.TextPrimary))
        using (var b2 = new SolidBrush(ROPalette.AccentRustBright)) {
            g.DrawString(_value1, this.Font, b1, 0, y);
            g.DrawString(_value2, this.Font, b2, sizeText1.Width + 2, y);
        }
    }
}
