/*
 * Paints a fixed-size themed window frame whose title bar is drawn entirely in code. The
 * constructor sets a 48-pixel header, a font and caption, and registers named colors. PaintHook
 * reads those colors back by name on every paint. It then draws, in order, a gradient header, an
 * accent strip, an image or fallback bar, the uppercase title, an optional sub-header pill, the
 * minimize and close glyphs with their hover fills, and finally the divider and borders. Setting
 * SubHeader invalidates the control so the pill is redrawn.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FenvaBex.GUI;

public class ROThemeContainer : VTSThemeContainer
{
    /// <summary>
    /// Default pill text; a null, empty or whitespace value hides the pill entirely.
    /// </summary>
    private string _subHeader = "UNIVERSAL GAME OPTIMIZER";

    [Category("Appearance FenvaBex")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string SubHeader
    {
        get => _subHeader;
        set
        {
            _subHeader = value;
            // Forces a repaint so the new pill text shows without waiting for another paint
            // trigger.
            Invalidate();
        }
    }

    public ROThemeContainer()
    {
        // Header height in pixels; icon centring, pill placement, title rectangle and the divider
        // row are all computed from it.
        Header = 48;
        BackColor = ROPalette.BgDeep;
        Font = new Font("Segoe UI", 10.5f, FontStyle.Bold);
        Text = "FenvaBex";
        Sizable = false;

        // PaintHook reads these colors by the same string keys through GetColor and GetPen, so the
        // names must match exactly.
        SetColor("Background", ROPalette.BgDeep);
        SetColor("Header", ROPalette.SurfaceDark);
        SetColor("Border", ROPalette.BorderSubtle);
        SetColor("Text", ROPalette.TextPrimary);
    }

    protected override void ColorHook() { }

    protected override void PaintHook()
    {
        G.SmoothingMode = SmoothingMode.AntiAlias;
        G.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        // Everything is redrawn from scratch, so the surface is cleared first.
        G.Clear(GetColor("Background"));

        var headerRect = new Rectangle(0, 0, Width, Header);
        using (var headerBrush = new LinearGradientBrush(
            headerRect,
            Color.FromArgb(24, 15, 19),
            ROPalette.SurfaceDark,
            0f))
        {
            G.FillRectangle(headerBrush, headerRect);
        }

        // Precise dual-tone accent divider line
        using (var accentBrush = new LinearGradientBrush(
            new Rectangle(0, 0, Math.Max(1, Width), 2),
            ROPalette.AccentRustBright,
            ROPalette.AccentCrimsonDark,
            0f))
        {
            G.FillRectangle(accentBrush, 0, 0, Width, 2);
        }

        var titleX = 14;
        if (Image != null)
        {
            var iconSize = 24;
            // With Header 48, the icon top is (48 - 24) / 2 + 1 = 13, and the title then starts at
            // x = 46.
            G.DrawImage(Image, new Rectangle(14, ((Header - iconSize) / 2) + 1, iconSize, iconSize));
            titleX = 46;
        }
        else
        {
            // Sharp geometric icon as a fallback
            using var iconBrush = new LinearGradientBrush(
                new Rectangle(14, 13, 4, Header - 24),
                ROPalette.AccentRustBright,
                ROPalette.AccentCrimsonDark,
                90f);
            // The fallback is a 4-pixel-wide rounded bar spanning y 13 to 37 when Header is 48.
            using var iconPath = ThemeModule.GetResponsiveRoundedPath(new Rectangle(14, 13, 4, Header - 24), 2);
            G.FillPath(iconBrush, iconPath);
            titleX = 26;
        }

        var titleText = Text.ToUpperInvariant();
        // The measured title width is reused to place the sub-header pill just after it.
        var titleSize = TextRenderer.MeasureText(titleText, Font);
        ThemeModule.DrawText(
            G,
            titleText,
            Font,
            new Rectangle(titleX, 2, titleSize.Width + 8, Header - 2),
            GetColor("Text"),
            TextFormatFlags.VerticalCenter);

        if (!string.IsNullOrWhiteSpace(_subHeader))
        {
            using var subFont = new Font("Segoe UI", 7.75f, FontStyle.Bold);
            var subText = _subHeader.Trim();
            var subSize = TextRenderer.MeasureText(subText, subFont);
            var subX = titleX + titleSize.Width + 10;
            // This keeps the pill 16 px clear of the minimize button but never narrower than 40.
            // For example, Left 400 and subX 300 give 84.
            var maxSubWidth = Math.Max(40, MinimizeButtonRect.Left - subX - 16);
            // The pill is 22 px tall, with y = (48 - 22) / 2 + 1 = 14, and its width is the text
            // plus 14, capped at the limit above.
            var subRect = new Rectangle(subX, ((Header - 22) / 2) + 1, Math.Min(subSize.Width + 14, maxSubWidth), 22);
            // Text containing "ACTIVE:" in any case switches both the border and the text to
            // green.
            var active = subText.Contains("ACTIVE:", StringComparison.OrdinalIgnoreCase);
            var borderColor = active ? ROPalette.HudGreen : Color.FromArgb(120, ROPalette.AccentRust);
            var fillColor = active ? ROPalette.HudGreen : ROPalette.AccentRustBright;

            using var subPath = ThemeModule.GetResponsiveRoundedPath(subRect, 4);
            using var subFill = new SolidBrush(ROPalette.SurfaceInput);
            using var subBorder = new Pen(borderColor);
            G.FillPath(subFill, subPath);
            G.DrawPath(subBorder, subPath);
            ThemeModule.DrawText(
                G,
                subText,
                subFont,
                new Rectangle(subRect.X + 6, subRect.Y, subRect.Width - 12, subRect.Height),
                fillColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        if (HoverMinimize)
        {
            using var hoverPath = ThemeModule.GetResponsiveRoundedPath(MinimizeButtonRect, 4);
            using var hoverBrush = new SolidBrush(ROPalette.SurfaceHover);
            G.FillPath(hoverBrush, hoverPath);
        }
        using var minPen = new Pen(HoverMinimize ? Color.White : ROPalette.TextSecondary, 1.6f);
        // The minimize dash sits 2 px below the button centre and is inset 12 px from each side.
        var minY = MinimizeButtonRect.Y + (MinimizeButtonRect.Height / 2) + 2;
        G.DrawLine(minPen, MinimizeButtonRect.X + 12, minY, MinimizeButtonRect.Right - 12, minY);

        if (HoverClose)
        {
            using var hoverPath = ThemeModule.GetResponsiveRoundedPath(CloseButtonRect, 4);
            using var hoverBrush = new SolidBrush(ROPalette.AccentCrimson);
            G.FillPath(hoverBrush, hoverPath);
        }
        using var closePen = new Pen(HoverClose ? Color.White : ROPalette.TextSecondary, 1.6f);
        var centerX = CloseButtonRect.X + (CloseButtonRect.Width / 2);
        var centerY = CloseButtonRect.Y + (CloseButtonRect.Height / 2);
        // The two diagonals cross at the button centre, each spanning 10 px.
        G.DrawLine(closePen, centerX - 5, centerY - 5, centerX + 5, centerY + 5);
        G.DrawLine(closePen, centerX + 5, centerY - 5, centerX - 5, centerY + 5);

        using var divider = GetPen("Border");
        // The bottom row of the header is drawn as a divider, using the same border pen that
        // outlines the window.
        G.DrawLine(divider, 0, Header - 1, Width, Header - 1);
        DrawBorders(divider);
    }
}
