/*
 * Paints a resizable panel from a skin bitmap split into nine parts: four corners drawn at their
 * natural size, four edge strips stretched along one axis, and a centre stretched both ways. A
 * skin assigned through Skin is used when set; otherwise every instance falls back to one shared
 * default loaded once from LicenseImages. Changing the skin invalidates the panel. OnPaint
 * rebuilds the whole border on every paint from the current client size.
 */
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.v5 {
    [System.Serializable]
    internal sealed class SkinnedPanel : BufferedPanel {
        /// <summary>
        /// Shared by all instances and assigned only by the static constructor; Skin returns it
        /// whenever no per-instance skin has been set.
        /// </summary>
        private static readonly System.Drawing.Bitmap _defaultSkin;
        private System.Drawing.Bitmap _skin;

        public SkinnedPanel() {
            // ResizeRedraw repaints the whole panel on resize, not just the newly exposed area,
            // because the strip lengths depend on the client size.
            SetStyle((System.Windows.Forms.ControlStyles.ResizeRedraw | System.Windows.Forms.ControlStyles.SupportsTransparentBackColor), true);
        }
        static SkinnedPanel() {
            _defaultSkin = LicenseImages.EmbeddedImage01 as System.Drawing.Bitmap;
        }
        /// <summary>
        /// Skin image for the panel
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public System.Drawing.Bitmap Skin {
            get {
                // Callers always see the effective skin, so reading Skin after ResetSkin yields
                // the default rather than null.
                return _skin ?? _defaultSkin;
            }
            set {
                // Reference comparison only: assigning the same bitmap again skips the repaint,
                // but an identical copy still triggers one.
                if ((_skin == value)) {
                    return;
                }
                _skin = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Tests if the given skin has been supplied
        /// </summary>
        private bool ShouldSerializeSkin() {
            // Found by name through the WinForms designer's ShouldSerialize convention; assigning
            // the default bitmap itself counts as unset, so it is not written out.
            return ((_skin != null) && (_skin != _defaultSkin));
        }
        /// <summary>
        /// Resets the skin
        /// </summary>
        private void ResetSkin() {
            _skin = null;
        }
        /// <summary>
        /// Returns upper-left, upper-right and lower-left, the three-point parallelogram form
        /// DrawImage uses for its destination; the fourth corner is implied.
        /// </summary>
        private static System.Drawing.PointF[] Corners(System.Drawing.RectangleF r) {
            return new System.Drawing.PointF[] { r.Location, new System.Drawing.PointF(r.Right, r.Top), new System.Drawing.PointF(r.Left, r.Bottom) };
        }
        /// <summary>
        /// Draws the panel
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
            base.OnPaint(e);
            System.Drawing.Graphics g = e.Graphics;
            // The bottom band is 20 pixels, thicker than the other three sides at 16; the skin
            // must follow the same layout.
            int GripSizeLeft = 16;
            int GripSizeRight = 16;
            int GripSizeTop = 16;
            int GripSizeBottom = 20;
            System.Drawing.Bitmap SkinBitmap = Skin;
            System.Drawing.Rectangle ClientRect = this.ClientRectangle;
            // adjust grip sizes to be positive
            if (GripSizeLeft < 1) {
                GripSizeLeft = 1;
            }
            if (GripSizeRight < 1) {
                GripSizeRight = 1;
            }
            if (GripSizeTop < 1) {
                GripSizeTop = 1;
            }
            if (GripSizeBottom < 1) {
                GripSizeBottom = 1;
            }
            // make sure we have enough space to draw our borders
            if ((ClientRect.Width < (GripSizeLeft + GripSizeRight))) {
                return;
            }
            if ((ClientRect.Height < (GripSizeTop + GripSizeBottom))) {
                return;
            }
            // Each corner is copied out of the skin as a 32-bit ARGB image and drawn unscaled, so
            // the copy's size decides the drawn size; using disposes the copy before the next one
            // is made.
            using (System.Drawing.Image TopLeft = SkinBitmap.Clone(new System.Drawing.Rectangle(0, 0, GripSizeLeft, GripSizeTop), System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
                g.DrawImage(TopLeft, 0, 0);
            }
            // For a 100-pixel-wide skin this reads source x 84 to 99 and places it flush with the
            // right client edge.
            using (System.Drawing.Image TopRight = SkinBitmap.Clone(new System.Drawing.Rectangle((SkinBitmap.Width - GripSizeRight), 0, GripSizeRight, GripSizeTop), System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
                g.DrawImage(TopRight, (ClientRect.Right - GripSizeRight), 0);
            }
            using (System.Drawing.Image BottomRight = SkinBitmap.Clone(new System.Drawing.Rectangle((SkinBitmap.Width - GripSizeRight), (SkinBitmap.Height - GripSizeBottom), GripSizeRight, GripSizeBottom), System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
                g.DrawImage(BottomRight, (ClientRect.Right - GripSizeRight), (ClientRect.Bottom - GripSizeBottom));
            }
            using (System.Drawing.Image BottomLeft = SkinBitmap.Clone(new System.Drawing.Rectangle(0, (SkinBitmap.Height - GripSizeBottom), GripSizeLeft, GripSizeBottom), System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
                g.DrawImage(BottomLeft, 0, (ClientRect.Bottom - GripSizeBottom));
            }
            // The strips are drawn to corner points: libgdiplus (Mono) draws a part that keeps its
            // height or width unscaled when given a destination rectangle.
            // The source strips are one pixel shorter than the span between the corners. For a
            // 100-pixel-wide skin with 16-pixel grips, the top strip reads x 16 to 82 (width 67)
            // and stretches it across the client width minus 32.
            g.DrawImage(SkinBitmap, Corners(new System.Drawing.RectangleF(GripSizeLeft, 0, (ClientRect.Width - GripSizeLeft - GripSizeRight), GripSizeTop)), (new System.Drawing.RectangleF(GripSizeLeft, 0, (SkinBitmap.Width - GripSizeLeft - GripSizeRight - 1), GripSizeTop)), System.Drawing.GraphicsUnit.Pixel);
            g.DrawImage(SkinBitmap, Corners(new System.Drawing.RectangleF(GripSizeLeft, (ClientRect.Bottom - GripSizeBottom), (ClientRect.Width - GripSizeLeft - GripSizeRight), GripSizeBottom)), (new System.Drawing.RectangleF(GripSizeLeft, (SkinBitmap.Height - GripSizeBottom), (SkinBitmap.Width - GripSizeLeft - GripSizeRight - 1), GripSizeBottom)), System.Drawing.GraphicsUnit.Pixel);
            g.DrawImage(SkinBitmap, Corners(new System.Drawing.RectangleF(0, GripSizeTop, GripSizeLeft, (ClientRect.Height - GripSizeTop - GripSizeBottom))), (new System.Drawing.RectangleF(0, GripSizeTop, GripSizeLeft, (SkinBitmap.Height - GripSizeTop - GripSizeBottom - 1))), System.Drawing.GraphicsUnit.Pixel);
            g.DrawImage(SkinBitmap, Corners(new System.Drawing.RectangleF((ClientRect.Right - GripSizeRight), GripSizeTop, GripSizeRight, (ClientRect.Height - GripSizeTop - GripSizeBottom))), (new System.Drawing.RectangleF((SkinBitmap.Width - GripSizeRight), GripSizeTop, GripSizeRight, (SkinBitmap.Height - GripSizeTop - GripSizeBottom - 1))), System.Drawing.GraphicsUnit.Pixel);
            // The centre uses the rectangle overload rather than Corners, and its source is
            // trimmed by one pixel in both width and height, like the strips.
            g.DrawImage(SkinBitmap, (new System.Drawing.RectangleF(GripSizeLeft, GripSizeTop, (ClientRect.Right - GripSizeRight - GripSizeLeft), (ClientRect.Height - GripSizeTop - GripSizeBottom))), (new System.Drawing.RectangleF(GripSizeLeft, GripSizeTop, (SkinBitmap.Width - GripSizeRight - GripSizeLeft - 1), (SkinBitmap.Height - GripSizeTop - GripSizeBottom - 1))), System.Drawing.GraphicsUnit.Pixel);
        }
    }
}
