using System.Drawing;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.v5
{
	/// <summary>
	/// A panel that paints itself into a buffer first, so a skin drawn in parts doesn't flicker.
	/// </summary>
	class BufferedPanel : Panel
	{
		public BufferedPanel()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}
	}

	/// <summary>
	/// The label of the skinned controls. Place gives where content of a size goes in bounds for
	/// an alignment, so what is drawn under a text (a shadow) lines up with it.
	/// </summary>
	class ThemeLabel : Label
	{
		internal static Rectangle Place(Rectangle bounds, Size size, ContentAlignment align)
		{
			int x = bounds.X;
			int y = bounds.Y;
			if ((align & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
				x += (bounds.Width - size.Width) / 2;
			else if ((align & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
				x = bounds.Right - size.Width;
			if ((align & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
				y += (bounds.Height - size.Height) / 2;
			else if ((align & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
				y = bounds.Bottom - size.Height;
			return new Rectangle(new Point(x, y), size);
		}

		/// <summary>
		/// Draws the text with TextRenderer where Place puts it, in the fore colour (grey when
		/// disabled).
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			TextRenderer.DrawText(e.Graphics, Text, Font, TextBounds.Location, Enabled ? ForeColor : SystemColors.GrayText);
		}

		protected Rectangle TextBounds
		{
			get { return Place(ClientRectangle, TextRenderer.MeasureText(Text, Font), TextAlign); }
		}
	}
}
