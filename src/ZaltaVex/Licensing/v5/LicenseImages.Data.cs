using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ZaltaVex.Licensing.v5
{
	/// <summary>
	/// PLACEHOLDER ART. The images' data doesn't ship with this source: each image is made here as
	/// a blank PNG (the icon as a blank icon), so every property still loads a real image.
	/// </summary>
	internal sealed partial class LicenseImages
	{
		static LicenseImages()
		{
			// The panel's default skin, one solid colour. SkinnedPanel cuts 16 pixel corners (20 at
			// the bottom) from it and stretches what lies between, so it needs 34 by 38 at least.
			ImageData01 = Blank(64, 64, Color.LightSteelBlue);
			byte[] blank = Blank(16, 16, Color.Transparent);
			ImageData02 = blank;
			ImageData03 = blank;
			ImageData04 = blank;
			ImageData05 = blank;
			ImageData06 = blank;
			ImageData07 = blank;
			ImageData08 = blank;
			ImageData09 = blank;
			ImageData10 = blank;
			ImageData11 = blank;
			ImageData12 = blank;
			ImageData13 = blank;
			ImageData14 = blank;
			ImageData15 = blank;
			ImageData16 = blank;
			ImageData17 = blank;
			using (Stream png = new MemoryStream(Blank(16, 16, Color.SteelBlue)))
			using (Bitmap bitmap = new Bitmap(png))
			using (Icon icon = Icon.FromHandle(bitmap.GetHicon()))
			using (MemoryStream stream = new MemoryStream())
			{
				icon.Save(stream);
				AppIconData = stream.ToArray();
			}
		}

		/// <summary>
		/// PNG data of a width by height image made of bands of the colours, one above the other.
		/// </summary>
		internal static byte[] Blank(int width, int height, params Color[] bands)
		{
			using (Bitmap bitmap = new Bitmap(width, height))
			using (MemoryStream stream = new MemoryStream())
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					for (int i = 0; i < bands.Length; i++)
						using (SolidBrush brush = new SolidBrush(bands[i]))
							g.FillRectangle(brush, 0, i * height / bands.Length, width, height / bands.Length);
				}
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}
	}
}
