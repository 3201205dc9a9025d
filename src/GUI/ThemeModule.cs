using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenvaBex.GUI;

public abstract class ThemeModule : ContainerControl {
    /// <summary>
    /// A 1x1 bitmap exists only to back a Graphics for measuring text outside a paint event. Both
    /// live for the whole process.
    /// </summary>
    public static readonly Bitmap TextBitmap = new Bitmap(1, 1);
    public static readonly Graphics TextGraphics = Graphics.FromImage(TextBitmap);

    internal static Graphics G;

    /// <summary>
    /// Fills a control-sized rounded card and draws its one-pixel border.
    /// </summary>
    public static void DrawRoundedCard(Graphics g, Size size, int radius, Color fill, Color border) {
        using var path = GetResponsiveRoundedPath(new Rectangle(0, 0, size.Width - 1, size.Height - 1), radius);
        using var brush = new SolidBrush(fill);
        using var pen = new Pen(border);
        g.FillPath(brush, path);
        g.DrawPath(pen, path);
    }

    /// <summary>
    /// Returns a dynamically sized, responsive GraphicsPath that emits a rounded rectangle 
    /// clipped precisely to fit the given bounds without hard-coded float dimension limits.
    /// </summary>
    public static System.Drawing.Drawing2D.GraphicsPath GetResponsiveRoundedPath(Rectangle rect, int radius) {
        System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
        // Zero or negative size yields an empty path, which callers still own and dispose.
        if (rect.Width <= 0 || rect.Height <= 0)
            return path;

        // AddArc takes the arc's bounding box, so the clamped radius is doubled. For a 100x10 rect
        // with radius 8: min(8, 5) = 5, so rad is 10.
        int rad = Math.Max(1, Math.Min(radius, Math.Min(rect.Width / 2, rect.Height / 2))) * 2;
        path.AddArc(rect.X, rect.Y, rad, rad, 180, 90);
        path.AddArc(rect.Right - rad, rect.Y, rad, rad, 270, 90);
        path.AddArc(rect.Right - rad, rect.Bottom - rad, rad, rad, 0, 90);
        path.AddArc(rect.X, rect.Bottom - rad, rad, rad, 90, 90);
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Renders grid-fitted crisp text using native TextRenderer (GDI).
    /// NoPadding is enforced to eliminate inside-margin offsetting.
    /// </summary>
    public static void DrawText(IDeviceContext dc, string text, Font font, Rectangle bounds, Color foreColor, TextFormatFlags flags) {
        // NoPadding is always added, so callers cannot get the padded layout.
        TextRenderer.DrawText(dc, text, font, bounds, foreColor, flags | TextFormatFlags.NoPadding);
    }

    public static void DrawText(IDeviceContext dc, string text, Font font, Point pt, Color foreColor) {
        // The 4096 box stands in for "unbounded" so text drawn from a point is not clipped.
        TextRenderer.DrawText(dc, text, font, new Rectangle(pt.X, pt.Y, 4096, 4096), foreColor, TextFormatFlags.NoPadding);
    }
}
