/*
 * Serves embedded pictures and one icon as static properties, each built from a byte array on
 * first access and kept in a matching static field. Each image getter wraps its array in a
 * MemoryStream and decodes it with Image.FromStream. It then copies the result into a new Bitmap
 * of the same size while the stream is still open and stores that copy. Later calls find the field
 * set and return the stored object without touching the bytes again, so every caller of a property
 * gets the same instance.
 */
using System.Drawing;

namespace ZaltaVex.Licensing.v5
{
	internal sealed partial class LicenseImages
	{
		public static Image EmbeddedImage01
		{
			get
			{
				// A null field means this picture has not been built yet. This is the only path
				// that reads ImageData01, and once the field is assigned the getter just returns
				// it.
				if (Image01 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData01))
					{
						var image = Image.FromStream(stream);
						// Image.FromStream needs its stream to stay open for as long as the image
						// is used, so the decoded picture is copied into a new Bitmap before the
						// using block disposes the stream. Returning the decoded image itself
						// would leave it tied to a closed stream.
						Image01 = new Bitmap(image, image.Size);
					}
				}
				return Image01;
			}
		}

		public static Image EmbeddedImage02
		{
			get
			{
				// Each getter is paired with exactly one data array and one cache field. Pointing
				// a getter at a different array would cache and return another picture under this
				// property's name.
				if (Image02 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData02))
					{
						var image = Image.FromStream(stream);
						Image02 = new Bitmap(image, image.Size);
					}
				}
				return Image02;
			}
		}

		public static Image EmbeddedImage03
		{
			get
			{
				if (Image03 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData03))
					{
						var image = Image.FromStream(stream);
						Image03 = new Bitmap(image, image.Size);
					}
				}
				return Image03;
			}
		}

		public static Image EmbeddedImage04
		{
			get
			{
				if (Image04 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData04))
					{
						var image = Image.FromStream(stream);
						Image04 = new Bitmap(image, image.Size);
					}
				}
				return Image04;
			}
		}

		public static Image EmbeddedImage05
		{
			get
			{
				if (Image05 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData05))
					{
						var image = Image.FromStream(stream);
						Image05 = new Bitmap(image, image.Size);
					}
				}
				return Image05;
			}
		}

		public static Image EmbeddedImage06
		{
			get
			{
				if (Image06 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData06))
					{
						var image = Image.FromStream(stream);
						Image06 = new Bitmap(image, image.Size);
					}
				}
				return Image06;
			}
		}

		public static Image EmbeddedImage07
		{
			get
			{
				if (Image07 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData07))
					{
						var image = Image.FromStream(stream);
						Image07 = new Bitmap(image, image.Size);
					}
				}
				return Image07;
			}
		}

		public static Image EmbeddedImage08
		{
			get
			{
				if (Image08 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData08))
					{
						var image = Image.FromStream(stream);
						Image08 = new Bitmap(image, image.Size);
					}
				}
				return Image08;
			}
		}

		public static Image EmbeddedImage09
		{
			get
			{
				if (Image09 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData09))
					{
						var image = Image.FromStream(stream);
						Image09 = new Bitmap(image, image.Size);
					}
				}
				return Image09;
			}
		}

		public static Image EmbeddedImage10
		{
			get
			{
				if (Image10 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData10))
					{
						var image = Image.FromStream(stream);
						Image10 = new Bitmap(image, image.Size);
					}
				}
				return Image10;
			}
		}

		public static Image EmbeddedImage11
		{
			get
			{
				if (Image11 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData11))
					{
						var image = Image.FromStream(stream);
						Image11 = new Bitmap(image, image.Size);
					}
				}
				return Image11;
			}
		}

		public static Image EmbeddedImage12
		{
			get
			{
				if (Image12 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData12))
					{
						var image = Image.FromStream(stream);
						Image12 = new Bitmap(image, image.Size);
					}
				}
				return Image12;
			}
		}

		public static Image EmbeddedImage13
		{
			get
			{
				if (Image13 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData13))
					{
						var image = Image.FromStream(stream);
						Image13 = new Bitmap(image, image.Size);
					}
				}
				return Image13;
			}
		}

		public static Image EmbeddedImage14
		{
			get
			{
				if (Image14 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData14))
					{
						var image = Image.FromStream(stream);
						Image14 = new Bitmap(image, image.Size);
					}
				}
				return Image14;
			}
		}

		public static Image EmbeddedImage15
		{
			get
			{
				if (Image15 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData15))
					{
						var image = Image.FromStream(stream);
						Image15 = new Bitmap(image, image.Size);
					}
				}
				return Image15;
			}
		}

		public static Icon EmbeddedIcon
		{
			get
			{
				if (AppIcon == null)
				{
					// The icon is built directly from the stream, without the Bitmap copy used by
					// the image getters, and the stream is disposed as soon as the constructor
					// returns.
					using (var stream = new System.IO.MemoryStream(AppIconData))
						AppIcon = new Icon(stream);
				}
				return AppIcon;
			}
		}

		/// <summary>
		/// There is no EmbeddedImage16. This property reads ImageData16 and caches in Image16, so from here
		/// the field numbers run one below the property numbers.
		/// </summary>
		public static Image EmbeddedImage17
		{
			get
			{
				// The numbering shift begins here, so any change to these later getters must match
				// each property to its field by position, not by the digits in its name.
				if (Image16 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData16))
					{
						var image = Image.FromStream(stream);
						Image16 = new Bitmap(image, image.Size);
					}
				}
				return Image16;
			}
		}

		public static Image EmbeddedImage18
		{
			get
			{
				// Backed by Image17 and ImageData17, following the same one-below offset as the
				// getter above.
				if (Image17 == null)
				{
					using (var stream = new System.IO.MemoryStream(ImageData17))
					{
						var image = Image.FromStream(stream);
						Image17 = new Bitmap(image, image.Size);
					}
				}
				return Image17;
			}
		}
	}
}
