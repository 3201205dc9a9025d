/*
 * Supplies the dark palette colors that the professional tool strip renderer reads for menu
 * painting. ROMenuRenderer passes it to its base constructor, so the base draws with these colors
 * in any part it does not paint itself.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FenvaBex.GUI;

/// <summary>
/// Gives us control on how the colors are displayed.
/// </summary>
public class ColorTable : ProfessionalColorTable {
    /// <summary>
    /// Begin and end share one color, so the menu strip gradient comes out flat.
    /// </summary>
    public override Color MenuStripGradientBegin => ROPalette.BgDeep;
    public override Color MenuStripGradientEnd => ROPalette.BgDeep;
    public override Color ToolStripDropDownBackground => ROPalette.SurfaceCard;
    public override Color ImageMarginGradientBegin => ROPalette.SurfaceCard;
    public override Color ImageMarginGradientMiddle => ROPalette.SurfaceCard;
    public override Color ImageMarginGradientEnd => ROPalette.SurfaceCard;
    public override Color MenuItemSelected => ROPalette.SurfaceHover;
    public override Color MenuItemSelectedGradientBegin => ROPalette.SurfaceHover;
    public override Color MenuItemSelectedGradientEnd => ROPalette.SurfaceHover;
    public override Color MenuItemPressedGradientBegin => ROPalette.SurfaceInput;
    public override Color MenuItemPressedGradientEnd => ROPalette.SurfaceInput;
    public override Color MenuItemPressedGradientMiddle => ROPalette.SurfaceInput;
    /// <summary>
    /// A rust accent outlines the selected item, against subtle gray menu borders and separators.
    /// </summary>
    public override Color MenuItemBorder => ROPalette.AccentRust;
    public override Color MenuBorder => ROPalette.BorderSubtle;
    public override Color SeparatorDark => ROPalette.BorderSubtle;
    public override Color SeparatorLight => ROPalette.SurfaceDark;
}
