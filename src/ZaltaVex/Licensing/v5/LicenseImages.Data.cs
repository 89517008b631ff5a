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
			ImageData02 = Blank(16, 16, Color.Transparent);
			ImageData03 = Blank(16, 16, Color.Transparent);
			ImageData04 = Blank(16, 16, Color.Transparent);
			ImageData05 = Blank(16, 16, Color.Transparent);
			ImageData06 = Blank(16, 16, Color.Transparent);
			ImageData07 = Blank(16, 16, Color.Transparent);
			ImageData08 = Blank(16, 16, Color.Transparent);
			ImageData09 = Blank(16, 16, Color.Transparent);
			ImageData10 = Blank(16, 16, Color.Transparent);
			ImageData11 = Blank(16, 16, Color.Transparent);
			ImageData12 = Blank(16, 16, Color.Transparent);
			ImageData13 = Blank(16, 16, Color.Transparent);
			ImageData14 = Blank(16, 16, Color.Transparent);
			ImageData15 = Blank(16, 16, Color.Transparent);
			ImageData16 = Blank(16, 16, Color.Transparent);
			ImageData17 = Blank(16, 16, Color.Transparent);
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
