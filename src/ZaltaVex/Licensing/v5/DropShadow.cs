using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZaltaVex.Licensing.v5
{
	/// <summary>
	/// How a part of a skin image fills a larger area: stretched over it, or repeated.
	/// </summary>
	enum EdgeScaling
	{
		Stretch = 0,
		Tile = 1
	}

	/// <summary>
	/// Settings that write themselves to XML and read themselves back.
	/// </summary>
	interface ISettingsWritable
	{
		bool WriteXml(XmlWriter writer, SigningKey signing);

		bool ReadXml(XmlReader reader);
	}

	/// <summary>
	/// Colours as text, in the invariant form of the framework's ColorConverter: a name such as
	/// "Black", or "r, g, b", or "a, r, g, b".
	/// </summary>
	static class ColorFormatter
	{
		public static string ToString(Color color)
		{
			return new ColorConverter().ConvertToInvariantString(color);
		}

		public static Color FromString(string text)
		{
			return (Color) new ColorConverter().ConvertFromInvariantString(text);
		}
	}

	/// <summary>
	/// The shadow drawn under a text, offset from it. With no colour (the default) no shadow is
	/// drawn. In XML it is the "Font" element of a skin's Appearance.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	sealed class DropShadow
	{
		Color _color = Color.Empty;
		int _offsetX = 1;
		int _offsetY = 1;

		public event EventHandler Changed;

		public Color Color
		{
			get { return _color; }
			set
			{
				_color = value;
				OnChanged();
			}
		}

		[DefaultValue(1)]
		public int OffsetX
		{
			get { return _offsetX; }
			set
			{
				_offsetX = value;
				OnChanged();
			}
		}

		[DefaultValue(1)]
		public int OffsetY
		{
			get { return _offsetY; }
			set
			{
				_offsetY = value;
				OnChanged();
			}
		}

		void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		public bool HasChanges()
		{
			return !_color.IsEmpty || _offsetX != 1 || _offsetY != 1;
		}

		public void Reset()
		{
			_color = Color.Empty;
			_offsetX = 1;
			_offsetY = 1;
			OnChanged();
		}

		/// <summary>
		/// Draws the shadow of text that is drawn at location.
		/// </summary>
		public void DrawText(Graphics g, string text, Font font, Point location)
		{
			if (_color.IsEmpty)
				return;
			location.Offset(_offsetX, _offsetY);
			TextRenderer.DrawText(g, text, font, location, _color);
		}

		/// <summary>
		/// Writes the values that differ from the defaults, as Skin does.
		/// </summary>
		public bool Write(XmlWriter writer, SigningKey signing)
		{
			writer.WriteStartElement("Font");
			if (!_color.IsEmpty)
				writer.WriteAttributeString("ShadowColor", ColorFormatter.ToString(_color));
			if (_offsetX != 1)
				writer.WriteAttributeString("ShadowOffsetX", XmlConvert.ToString(_offsetX));
			if (_offsetY != 1)
				writer.WriteAttributeString("ShadowOffsetY", XmlConvert.ToString(_offsetY));
			writer.WriteEndElement();
			return true;
		}

		/// <summary>
		/// Reads a "Font" element, restoring every absent value to its default, and moves the
		/// reader past it.
		/// </summary>
		public bool Read(XmlReader reader)
		{
			if (reader.Name != "Font")
				return false;
			string s = reader.GetAttribute("ShadowColor");
			_color = s != null ? ColorFormatter.FromString(s) : Color.Empty;
			s = reader.GetAttribute("ShadowOffsetX");
			_offsetX = s != null ? HostDetector.ParseInt(s) : 1;
			s = reader.GetAttribute("ShadowOffsetY");
			_offsetY = s != null ? HostDetector.ParseInt(s) : 1;
			reader.Skip();
			OnChanged();
			return true;
		}
	}
}
