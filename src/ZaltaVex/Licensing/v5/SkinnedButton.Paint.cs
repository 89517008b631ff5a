using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.v5
{
	/// <summary>
	/// A skin image holds four frames of the button, one above the other: normal, hot, down and
	/// disabled. The button paints the frame of its state, then its image and its text.
	/// </summary>
	sealed partial class SkinnedButton
	{
		/// <summary>
		/// PLACEHOLDER ART: the default skin's images are blank ones made here, each frame one
		/// solid colour.
		/// </summary>
		static SkinnedButton()
		{
			buttonskin_png = LicenseImages.Blank(32, 96, Color.SkyBlue, Color.LightSkyBlue, Color.DeepSkyBlue, Color.LightGray);
			FlatButtonSkin_png = LicenseImages.Blank(32, 96, Color.WhiteSmoke, Color.White, Color.Gainsboro, Color.LightGray);
			_defaultSkin = new Skin();
			_defaultSkin.Image = Load(buttonskin_png);
			_defaultSkin.FlatImage = Load(FlatButtonSkin_png);
		}

		public SkinnedButton()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
			_shouldDrawFocus = true;
			_acceptsFocus = true;
		}

		static Bitmap Load(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			using (Image image = Image.FromStream(stream))
				return new Bitmap(image);
		}

		/// <summary>
		/// A button with no skin of its own follows the shared default.
		/// </summary>
		void UseDefaultSkin()
		{
			SkinOverride = _defaultSkin;
		}

		void OnSkinChanged(object sender, EventArgs e)
		{
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Skin skin = SkinOverride;
			// A skin without an image leaves the button to paint as a plain one.
			if (skin == null || skin.Image == null)
			{
				base.OnPaint(e);
				return;
			}
			Bitmap image = FlatStyle == FlatStyle.Flat && skin.FlatImage != null ? skin.FlatImage : skin.Image;
			int frame = !Enabled ? 3 : _isDown ? 2 : _isHot ? 1 : 0;
			int height = image.Height / 4;
			DrawSkin(e.Graphics, skin, image, new Rectangle(0, frame * height, image.Width, height), ClientRectangle);

			if (Image != null)
			{
				Rectangle bounds = ThemeLabel.Place(Rectangle.Inflate(ClientRectangle, -_imagePadding, -_imagePadding), Image.Size, ImageAlign);
				bounds.Offset(_imageOffset);
				e.Graphics.DrawImage(Image, bounds);
			}

			Rectangle text = ThemeLabel.Place(ClientRectangle, TextRenderer.MeasureText(Text, Font), TextAlign);
			text.Offset(skin.TextOffsetX + _textOffset.X, skin.TextOffsetY + _textOffset.Y);
			if (_isDown)
				text.Offset(skin.DownTextDeltaX, skin.DownTextDeltaY);
			skin.Shadow.DrawText(e.Graphics, Text, Font, text.Location);
			TextRenderer.DrawText(e.Graphics, Text, Font, text.Location, Enabled ? skin.TextColor : SystemColors.GrayText);

			if (_shouldDrawFocus && Focused && ShowFocusCues)
				ControlPaint.DrawFocusRectangle(e.Graphics, Rectangle.Inflate(ClientRectangle, -3, -3));
		}

		/// <summary>
		/// Draws a frame of the skin image over bounds in nine parts cut at the skin's edge sizes:
		/// the corners as they are, the edges and the middle stretched or tiled as the skin's edge
		/// scaling says.
		/// </summary>
		static void DrawSkin(Graphics g, Skin skin, Bitmap image, Rectangle frame, Rectangle bounds)
		{
			int[] sx = { frame.Left, frame.Left + skin.EdgeLeftWidth, frame.Right - skin.EdgeRightWidth, frame.Right };
			int[] sy = { frame.Top, frame.Top + skin.EdgeTopHeight, frame.Bottom - skin.EdgeBottomHeight, frame.Bottom };
			int[] dx = { bounds.Left, bounds.Left + skin.EdgeLeftWidth, bounds.Right - skin.EdgeRightWidth, bounds.Right };
			int[] dy = { bounds.Top, bounds.Top + skin.EdgeTopHeight, bounds.Bottom - skin.EdgeBottomHeight, bounds.Bottom };
			EdgeScaling[,] scaling = {
				{ EdgeScaling.Stretch, skin.EdgeScalingTop, EdgeScaling.Stretch },
				{ skin.EdgeScalingLeft, skin.EdgeScalingCenter, skin.EdgeScalingRight },
				{ EdgeScaling.Stretch, skin.EdgeScalingBottom, EdgeScaling.Stretch } };
			g.InterpolationMode = InterpolationMode.NearestNeighbor;
			g.PixelOffsetMode = PixelOffsetMode.Half;
			for (int row = 0; row < 3; row++)
				for (int col = 0; col < 3; col++)
				{
					Rectangle source = Rectangle.FromLTRB(sx[col], sy[row], sx[col + 1], sy[row + 1]);
					Rectangle target = Rectangle.FromLTRB(dx[col], dy[row], dx[col + 1], dy[row + 1]);
					if (source.Width <= 0 || source.Height <= 0 || target.Width <= 0 || target.Height <= 0)
						continue;
					// A part cut out on its own can't take colour from its neighbours when stretched.
					using (Bitmap part = image.Clone(source, image.PixelFormat))
					{
						if (scaling[row, col] == EdgeScaling.Stretch)
						{
							g.DrawImage(part, target);
							continue;
						}
						using (TextureBrush brush = new TextureBrush(part, WrapMode.Tile))
						{
							brush.TranslateTransform(target.X, target.Y);
							g.FillRectangle(brush, target);
						}
					}
				}
		}
	}
}
