using System.Drawing;
using System.Windows.Forms;

namespace FenvaBex.GUI {
    /// <summary>
    /// Opaque color palette for solid dark rendering.
    /// </summary>
    public static class ROPalette {
        /// <summary>
        /// Every color uses the three-argument FromArgb, so alpha is 255. The menu renderer fills
        /// solid rectangles with these, and a translucent entry would blend with whatever lies
        /// beneath.
        /// </summary>
        public static readonly Color BgDeep = Color.FromArgb(9, 9, 12);       // Opaque bg-deep
        public static readonly Color SurfaceDark = Color.FromArgb(15, 15, 20);       // Opaque bg-base
        public static readonly Color SurfaceCard = Color.FromArgb(22, 22, 29);       // Opaque ow-surface-card
        public static readonly Color SurfaceHover = Color.FromArgb(32, 32, 42);       // Opaque ow-surface-hover
        public static readonly Color SurfaceInput = Color.FromArgb(11, 11, 15);       // Opaque ow-surface-input

        public static readonly Color BorderSubtle = Color.FromArgb(42, 42, 54);       // Opaque ow-border-d
        public static readonly Color BorderFocus  = Color.FromArgb(225, 29, 56);      // Border focus

        // Accents
        public static readonly Color AccentRust = Color.FromArgb(214, 28, 52);       // Crimson Red (Dark Theme)
        public static readonly Color AccentRustBright = Color.FromArgb(248, 54, 78);       // Bright Crimson Red
        
        public static readonly Color AccentCrimsonDark = Color.FromArgb(142, 18, 42);       // Dark Crimson Red (Hover state)
        public static readonly Color AccentCrimson = Color.FromArgb(244, 63, 94);       // Crimson Red accent

        public static readonly Color HudGreen = Color.FromArgb(16, 185, 129);      // HUD active state (#10b981)

        /// <summary>
        /// Brightness steps down from primary to muted. The menu renderer uses TextMuted for
        /// disabled items.
        /// </summary>
        public static readonly Color TextPrimary = Color.FromArgb(242, 242, 246);      // Opaque ow-text-primary
        public static readonly Color TextSecondary = Color.FromArgb(162, 162, 176);      // Opaque ow-text-silver
        public static readonly Color TextMuted = Color.FromArgb(105, 105, 120);      // Opaque ow-text-muted

    }
}
