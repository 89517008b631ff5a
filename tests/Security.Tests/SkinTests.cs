/*
 * Checks the skin type and the controls that draw with it. A skin written to XML and read back
 * keeps its values, image and shadow. SkinnedButton paints the colour of its state and cuts its
 * image into edges and a middle, and ShadowLabel draws its shadow until reset. Controls are drawn
 * with DrawToBitmap, so these tests read pixels without showing anything on screen.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using ZaltaVex.Licensing;
using ZaltaVex.Licensing.v5;

namespace Security.Tests
{
	[Collection("WinForms")]
	public class SkinTests
	{
		static string Write(Skin skin)
		{
			StringWriter text = new StringWriter();
			// Without an XML declaration a skin left at its defaults writes an empty string, which
			// the check on plain relies on.
			using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
				skin.WriteXml(writer, SigningKey.None);
			return text.ToString();
		}

		static Skin Read(string xml)
		{
			Skin skin = new Skin();
			using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
			{
				reader.MoveToContent();
				Assert.True(skin.ReadXml(reader));
			}
			return skin;
		}

		[Fact]
		public void SkinXmlKeepsItsValuesImageAndShadowAndRestoresDefaults()
		{
			Skin skin = new Skin();
			skin.TextColor = Color.FromArgb(128, 10, 20, 30);
			skin.EdgeLeftWidth = 3;
			skin.EdgeScalingCenter = EdgeScaling.Tile;
			skin.Image = new Bitmap(4, 8);
			skin.Shadow.Color = Color.Red;
			skin.Shadow.OffsetY = 2;

			Skin copy = Read(Write(skin));
			Assert.Equal(skin.TextColor, copy.TextColor);
			Assert.Equal(3, copy.EdgeLeftWidth);
			Assert.Equal(EdgeScaling.Tile, copy.EdgeScalingCenter);
			Assert.Equal(EdgeScaling.Stretch, copy.EdgeScalingTop);
			Assert.Equal(new Size(4, 8), copy.Image.Size);
			Assert.Equal(Color.Red.ToArgb(), copy.Shadow.Color.ToArgb());
			Assert.Equal(2, copy.Shadow.OffsetY);

			// An empty Appearance element reads to defaults, writes nothing back and leaves the
			// shadow unchanged.
			Skin plain = Read("<Appearance />");
			Assert.Equal("", Write(plain));
			Assert.False(plain.Shadow.HasChanges());
		}

		static Bitmap Draw(Control control)
		{
			Bitmap bitmap = new Bitmap(control.Width, control.Height);
			control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
			return bitmap;
		}

		static void Raise(Control control, string handler, EventArgs e)
		{
			// The protected On handlers are called through reflection to put the button in its
			// hover or pressed state without a real mouse; a MouseEventArgs also fits
			// OnMouseEnter's EventArgs parameter.
			control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
		}

		[Theory]
		[InlineData(null, "SkyBlue")]
		[InlineData("OnMouseEnter", "LightSkyBlue")]
		[InlineData("OnMouseDown", "DeepSkyBlue")]
		[InlineData("Disabled", "LightGray")]
		public void ButtonPaintsTheFrameOfItsStateFromTheDefaultSkin(string state, string colour)
		{
			using (SkinnedButton button = new SkinnedButton { Size = new Size(80, 30) })
			{
				if (state == "Disabled")
					button.Enabled = false;
				else if (state != null)
					Raise(button, state, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
				// Pixel (4,4) lies in the button's frame, where the default skin's colour for the
				// state shows.
				using (Bitmap bitmap = Draw(button))
					Assert.Equal(Color.FromName(colour).ToArgb(), bitmap.GetPixel(4, 4).ToArgb());
			}
		}

		[Fact]
		public void ButtonCutsItsSkinAtTheEdgesAndTilesTheMiddle()
		{
			// One frame repeated four times: a 2 pixel red edge round a middle whose left column is
			// blue and right column green.
			Bitmap image = new Bitmap(6, 24);
			// Each 6-pixel frame is red where x, or y % 6, is below 2 or above 3, which leaves a 2
			// by 2 middle with column 2 blue and column 3 green. Every frame looks the same, so
			// whichever frame the button picks gives these colours.
			for (int y = 0; y < 24; y++)
				for (int x = 0; x < 6; x++)
					image.SetPixel(x, y, x < 2 || x > 3 || y % 6 < 2 || y % 6 > 3 ? Color.Red : x == 2 ? Color.Blue : Color.Green);
			Skin skin = new Skin { Image = image, EdgeLeftWidth = 2, EdgeRightWidth = 2, EdgeTopHeight = 2, EdgeBottomHeight = 2 };
			using (SkinnedButton button = new SkinnedButton { Size = new Size(40, 20), SkinOverride = skin })
			{
				// Stretched, the 2-column middle covers x 2 to 37 of the 40-pixel button. (19,10)
				// is 17 pixels in, under half of 36, so it is blue, and (37,10) is green; (0,0)
				// and (39,10) are red edge.
				using (Bitmap bitmap = Draw(button))
					Assert.Equal(new[] { Color.Red, Color.Red, Color.Blue, Color.Blue, Color.Green }, new[] { bitmap.GetPixel(0, 0), bitmap.GetPixel(39, 10), bitmap.GetPixel(2, 10), bitmap.GetPixel(19, 10), bitmap.GetPixel(37, 10) }, new ArgbComparer());
				// Tiled, the middle repeats every 2 pixels from x 2, giving blue, green, blue.
				skin.EdgeScalingCenter = EdgeScaling.Tile;
				using (Bitmap bitmap = Draw(button))
					Assert.Equal(new[] { Color.Blue, Color.Green, Color.Blue }, new[] { bitmap.GetPixel(2, 10), bitmap.GetPixel(3, 10), bitmap.GetPixel(4, 10) }, new ArgbComparer());
			}
		}

		[Fact]
		public void ShadowLabelDrawsItsShadowUntilReset()
		{
			using (ShadowLabel label = new ShadowLabel { Text = "WWW", Font = new Font(FontFamily.GenericSansSerif, 20), Size = new Size(100, 40), BackColor = Color.White })
			{
				// A red shadow offset by 3 pixels shows red on the white background; after Reset
				// no red pixel is left.
				label.Shadow.Color = Color.Red;
				label.Shadow.OffsetX = 3;
				using (Bitmap bitmap = Draw(label))
					Assert.True(Contains(bitmap, Color.Red));
				label.Shadow.Reset();
				using (Bitmap bitmap = Draw(label))
					Assert.False(Contains(bitmap, Color.Red));
			}
		}

		static bool Contains(Bitmap bitmap, Color colour)
		{
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					if (bitmap.GetPixel(x, y).ToArgb() == colour.ToArgb())
						return true;
			return false;
		}

		/// <summary>
		/// Compares by ARGB, because colours read from a bitmap are unnamed and so don't equal
		/// named ones such as Color.Red.
		/// </summary>
		class ArgbComparer : System.Collections.Generic.IEqualityComparer<Color>
		{
			public bool Equals(Color a, Color b) { return a.ToArgb() == b.ToArgb(); }
			public int GetHashCode(Color c) { return c.ToArgb(); }
		}
	}
}
