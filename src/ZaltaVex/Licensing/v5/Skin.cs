/*
 * Holds appearance settings: a background image given as bitmap, URL or embedded base64 PNG, text
 * color, per-side edge sizes and scaling, text offsets, down-text deltas and a DropShadow. Every
 * setter except Shadow raises ValueChanged, and shadow changes are forwarded through the same
 * event. WriteXml emits an Appearance element with only the values that differ from the
 * constructor defaults, and ReadXml reads it back, restoring defaults for absent attributes and
 * handling BackgroundImage and Font children.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;

#pragma warning disable 169, 67
#pragma warning disable 649

namespace ZaltaVex.Licensing.v5
{
	[global::System.Serializable()]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	sealed class Skin : ISettingsWritable
	{
		/// <summary>
		/// Backing delegate for ValueChanged, raised by OnChanged and combined or removed only
		/// through that event's accessors.
		/// </summary>
		EventHandler Changed;

		bool _isReadOnly;

		Bitmap _image;

		/// <summary>
		/// Base64 PNG text of _image, cached by WriteXml or kept from ReadXml; the Image setter
		/// clears it and _imageUrl so a new bitmap is encoded afresh.
		/// </summary>
		string _imageEncoding;
		string _imageUrl;
		Bitmap _flatImage;
		Color _textColor;
		int _edgeLeftWidth;
		int _edgeRightWidth;
		int _edgeTopHeight;
		int _edgeBottomHeight;
		EdgeScaling _edgeScalingTop;
		EdgeScaling _edgeScalingBottom;
		EdgeScaling _edgeScalingRight;
		EdgeScaling _edgeScalingLeft;
		EdgeScaling _edgeScalingCenter;
		int _textOffsetX;
		int _textOffsetY;
		int _downTextDeltaY;
		int _downTextDeltaX;
		DropShadow _shadow;

		/// <summary>
		/// These defaults are the same values HasNonDefaultValues and WriteXml compare against and
		/// ReadXml restores, so changing one means changing all of them.
		/// </summary>
		public Skin()
		{
			this._textColor = Color.Black;
			this._edgeLeftWidth = 1;
			this._edgeRightWidth = 1;
			this._edgeTopHeight = 1;
			this._edgeBottomHeight = 1;
			this._downTextDeltaY = 1;
			this._downTextDeltaX = 1;
			_shadow = new DropShadow();
			// Shadow changes go through the two-argument OnChanged, so a ValueChanged subscriber
			// hears about them too.
			_shadow.Changed += new EventHandler(OnChanged);
		}

		public event EventHandler ValueChanged
		{
			// Lock-free subscribe: combine with the current list and commit only if no other
			// thread swapped Changed in between, otherwise retry with the fresh value.
			add
			{ 
				EventHandler originalValue, newValue;
				do
				{
					originalValue = Changed;
					newValue = (EventHandler) Delegate.Combine(originalValue, value);
				}
				while (System.Threading.Interlocked.CompareExchange<EventHandler>(ref Changed, newValue, originalValue) != originalValue);
			}
			remove
			{ 
				EventHandler originalValue, newValue;
				do
				{
					originalValue = Changed;
					newValue = (EventHandler) Delegate.Remove(originalValue, value);
				}
				while (System.Threading.Interlocked.CompareExchange<EventHandler>(ref Changed, newValue, originalValue) != originalValue);
			}
		}
		
		void OnChanged(EventArgs e)
		{
			if (Changed != null)
				Changed(this, e);
		}
		void OnChanged(object sender, EventArgs e)
		{
			OnChanged(e);
		}

		public bool IsReadOnly
		{ 
			get { return _isReadOnly; }
		}

		public Bitmap Image
		{
			get { return _image; }
			set 
			{
				// Every assignment raises a change, even of the same bitmap; the URL and cached
				// encoding are dropped so the image is written inline next time.
				_image = value;
				_imageEncoding = null;
				_imageUrl = null;
				OnChanged(EventArgs.Empty);
			}
		}

		public Bitmap FlatImage
		{
			get { return _flatImage; }
			set
			{
				_flatImage = value;
				OnChanged(EventArgs.Empty);
			}
		}

		public Color TextColor
		{
			get { return _textColor; }
			set
			{
				// Unlike most setters here, a change is raised only when the color actually
				// differs.
				if (_textColor != value)
				{
					_textColor = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}

		[DefaultValue(1)]
		public int EdgeLeftWidth
		{
			get { return this._edgeLeftWidth; }
			
			set
			{
				// Edge sizes below 1 are rejected: setting 0 throws ArgumentOutOfRangeException
				// and leaves the field and listeners untouched.
				if (value < 1)
					throw new ArgumentOutOfRangeException("Value");
				this._edgeLeftWidth = value;
				OnChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(1)]
		public int EdgeRightWidth
		{
			get { return this._edgeRightWidth; }

			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException("Value");
				this._edgeRightWidth = value;
				OnChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(1)]
		public int EdgeTopHeight
		{
			get { return this._edgeTopHeight; }
			
			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException("Value");
				this._edgeTopHeight = value;
				OnChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(1)]
		public int EdgeBottomHeight
		{
			get { return this._edgeBottomHeight; }
			
			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException("Value");
				this._edgeBottomHeight = value;
				OnChanged(EventArgs.Empty);
			}
		}

		public EdgeScaling EdgeScalingTop
		{
			get { return _edgeScalingTop; }
			set
			{
				this._edgeScalingTop = value;
				OnChanged(EventArgs.Empty);
			}
		}

		public EdgeScaling EdgeScalingBottom
		{
			get { return _edgeScalingBottom; }
			set
			{
				this._edgeScalingBottom = value;
				OnChanged(EventArgs.Empty);
			}
		}

		public EdgeScaling EdgeScalingRight
		{
			get { return _edgeScalingRight; }
			set
			{
				this._edgeScalingRight = value;
				OnChanged(EventArgs.Empty);
			}
		}

		public EdgeScaling EdgeScalingLeft
		{
			get { return _edgeScalingLeft; }
			set
			{
				this._edgeScalingLeft = value;
				OnChanged(EventArgs.Empty);
			}
		}

		public EdgeScaling EdgeScalingCenter
		{
			get { return _edgeScalingCenter; }
			set
			{
				this._edgeScalingCenter = value;
				OnChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(0)]
		public int TextOffsetX
		{
			get { return _textOffsetX; }
			set
			{
				this._textOffsetX = value;
				OnChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(0)]
		public int TextOffsetY
		{
			get { return _textOffsetY; }
			set
			{
				this._textOffsetY = value;
				OnChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(1)]
		public int DownTextDeltaY
		{
			get { return _downTextDeltaY; }
			set
			{
				this._downTextDeltaY = value;
				OnChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(1)]
		public int DownTextDeltaX
		{
			get { return _downTextDeltaX; }
			set
			{
				this._downTextDeltaX = value;
				OnChanged(EventArgs.Empty);
			}
		}

		public DropShadow Shadow
		{
			get { return _shadow; }
			set
			{ 
				// Null becomes a fresh DropShadow and the forwarding subscription moves from the
				// old shadow to the new one; the swap itself raises no ValueChanged.
				if (_shadow != null)
					_shadow.Changed -= new EventHandler(OnChanged);
				if (value == null)
					value = new DropShadow();
				_shadow = value;
				_shadow.Changed += new EventHandler(OnChanged);
			}
		}
		bool ShouldSerializeShadow()
		{
			return _shadow.HasChanges();
		}
		void ResetShadow()
		{ 
			_shadow.Reset();
		}

		public override string ToString()
{
 	// ExpandableObjectConverter shows this text for the collapsed property, so the skin appears
 	// with an empty summary.
 	return "";
}

		public bool WriteXml(XmlWriter writer, SigningKey signing)
		{
			// Writes nothing and returns false when every setting, shadow included, is default;
			// otherwise writes one Appearance element holding only non-default attributes and
			// returns true.
			ArgumentChecks.AssertNotNull(writer, "writer");

			if (HasNonDefaultValues(true) == false)
				return false;

			writer.WriteStartElement("Appearance"); 
			if (HasNonDefaultValues(false)) // Make sure we haven't actually restored everything to its default values
			{
				if (_textColor != Color.Black)
					writer.WriteAttributeString("TextColor", ColorFormatter.ToString(this._textColor));
				if (this._edgeLeftWidth != 1)
					writer.WriteAttributeString("EdgeLeftWidth", XmlConvert.ToString(this._edgeLeftWidth));
				if (this._edgeRightWidth != 1)
					writer.WriteAttributeString("EdgeRightWidth", XmlConvert.ToString(this._edgeRightWidth));
				if (this._edgeTopHeight != 1)
					writer.WriteAttributeString("EdgeTopHeight", XmlConvert.ToString(this._edgeTopHeight));
				if (this._edgeBottomHeight != 1)
					writer.WriteAttributeString("EdgeBottomHeight", XmlConvert.ToString(this._edgeBottomHeight));
				if (this._edgeScalingLeft != EdgeScaling.Stretch)
					writer.WriteAttributeString("EdgeScalingLeft", XmlConvert.ToString((int) this._edgeScalingLeft));
				if (this._edgeScalingRight != EdgeScaling.Stretch)
					writer.WriteAttributeString("EdgeScalingRight", XmlConvert.ToString((int) this._edgeScalingRight));
				if (this._edgeScalingTop != EdgeScaling.Stretch)
					writer.WriteAttributeString("EdgeScalingTop", XmlConvert.ToString((int) this._edgeScalingTop));
				if (this._edgeScalingBottom != EdgeScaling.Stretch)
					writer.WriteAttributeString("EdgeScalingBottom", XmlConvert.ToString((int) this._edgeScalingBottom));
				if (this._edgeScalingCenter != EdgeScaling.Stretch)
					writer.WriteAttributeString("EdgeScalingCenter", XmlConvert.ToString((int) this._edgeScalingCenter));
				if (this._textOffsetX != 0)
					writer.WriteAttributeString("TextOffsetX", XmlConvert.ToString(this._textOffsetX));
				if (this._textOffsetY != 0)
					writer.WriteAttributeString("TextOffsetY", XmlConvert.ToString(this._textOffsetY));
				if (this._downTextDeltaX != 1)
					writer.WriteAttributeString("DownTextDeltaX", XmlConvert.ToString(this._downTextDeltaX));
				if (this._downTextDeltaY != 1)
					writer.WriteAttributeString("DownTextDeltaY", XmlConvert.ToString(this._downTextDeltaY));
				// A URL takes precedence: only the Url attribute is written and the bitmap is not
				// embedded; without one the image goes in as base64 PNG element text.
				if (this._image != null || this._imageUrl != null)
				{ 
					writer.WriteStartElement("BackgroundImage");
					if (_imageUrl != null)
						writer.WriteAttributeString("Url", _imageUrl);
					if (_imageUrl == null)
					{
						if (_imageEncoding == null)
						{ 
							// The PNG is encoded once and cached in _imageEncoding so later writes
							// reuse it; width times height only sizes the stream's initial buffer.
							using (MemoryStream stream = new MemoryStream(_image.Width * _image.Height))
							{ 
								_image.Save(stream, ImageFormat.Png);
								_imageEncoding = Convert.ToBase64String(stream.ToArray());
							}
						}
						writer.WriteString(_imageEncoding);
					}
					writer.WriteEndElement();
				}
			}
			// The shadow is written inside Appearance even when every other value is default,
			// which is why the element can exist with no attributes.
			if (ShouldSerializeShadow())
				_shadow.Write(writer, signing);
			writer.WriteEndElement();
			return true;
		}

		public bool HasNonDefaultValues(bool includeShadow)
		{
			// Compares each field with its constructor default: a skin whose only change is
			// DownTextDeltaX = 2 returns true, while with includeShadow false a changed shadow
			// alone returns false.
			if (_textColor != Color.Black 
				|| this._edgeLeftWidth != 1 
				|| this._edgeRightWidth != 1
				|| this._edgeTopHeight != 1 
				|| this._edgeBottomHeight != 1 
				|| this._edgeScalingLeft != EdgeScaling.Stretch 
				|| this._edgeScalingRight != EdgeScaling.Stretch 
				|| this._edgeScalingTop != EdgeScaling.Stretch 
				|| this._edgeScalingBottom != EdgeScaling.Stretch 
				|| this._edgeScalingCenter != EdgeScaling.Stretch 
				|| this._textOffsetX != 0 
				|| this._textOffsetY != 0 
				|| this._downTextDeltaX != 1 
				|| this._downTextDeltaY != 1
				|| _image != null || _imageUrl != null)
				return true;
			if (includeShadow && ShouldSerializeShadow())
				return true;
			return false;
		}

		public bool ReadXml(XmlReader reader)
		{
			ArgumentChecks.AssertNotNull(reader, "reader");

			// Needs the reader on an Appearance element; any other name returns false without
			// moving the reader.
			if (reader.Name != "Appearance")
				return false;
			// Every absent attribute restores its default, so a read replaces the whole state
			// rather than merging into it.
			string s = reader.GetAttribute("TextColor");
			if (s != null)
				this._textColor = ColorFormatter.FromString(s);
			else
				this._textColor = Color.Black;
			s = reader.GetAttribute("EdgeLeftWidth");
			if (s != null)
				this._edgeLeftWidth = HostDetector.ParseInt(s);
			else
				_edgeLeftWidth = 1;
			s = reader.GetAttribute("EdgeRightWidth");
			if (s != null)
				this._edgeRightWidth = HostDetector.ParseInt(s);
			else
				_edgeRightWidth = 1;
			s = reader.GetAttribute("EdgeTopHeight");
			if (s != null)
				this._edgeTopHeight = HostDetector.ParseInt(s);
			else
				_edgeTopHeight = 1;
			s = reader.GetAttribute("EdgeBottomHeight");
			if (s != null)
				this._edgeBottomHeight = HostDetector.ParseInt(s);
			else
				_edgeBottomHeight = 1;
			s = reader.GetAttribute("EdgeScalingLeft");
			if (s != null)
				this._edgeScalingLeft = (EdgeScaling) HostDetector.ParseInt(s);
			else
				this._edgeScalingLeft = EdgeScaling.Stretch;
			s = reader.GetAttribute("EdgeScalingRight");
			if (s != null)
				this._edgeScalingRight = (EdgeScaling) HostDetector.ParseInt(s);
			else
				this._edgeScalingRight = EdgeScaling.Stretch;
			s = reader.GetAttribute("EdgeScalingTop");
			if (s != null)
				this._edgeScalingTop = (EdgeScaling) HostDetector.ParseInt(s);
			else
				this._edgeScalingTop = EdgeScaling.Stretch;
			s = reader.GetAttribute("EdgeScalingBottom");
			if (s != null)
				this._edgeScalingBottom = (EdgeScaling) HostDetector.ParseInt(s);
			else
				this._edgeScalingBottom = EdgeScaling.Stretch;
			s = reader.GetAttribute("EdgeScalingCenter");
			if (s != null)
				this._edgeScalingCenter = (EdgeScaling) HostDetector.ParseInt(s);
			else
				this._edgeScalingCenter = EdgeScaling.Stretch;
			s = reader.GetAttribute("TextOffsetX");
			if (s != null)
				this._textOffsetX = HostDetector.ParseInt(s);
			else
				this._textOffsetX = 0;
			s = reader.GetAttribute("TextOffsetY");
			if (s != null)
				this._textOffsetY = HostDetector.ParseInt(s);
			else
				this._textOffsetY = 0;
			s = reader.GetAttribute("DownTextDeltaX");
			if (s != null)
				this._downTextDeltaX = HostDetector.ParseInt(s);
			else
				_downTextDeltaX = 1;
			s = reader.GetAttribute("DownTextDeltaY");
			if (s != null)
				this._downTextDeltaY = HostDetector.ParseInt(s);
			else
				_downTextDeltaY = 1;

			// Image fields are cleared before children are read, so an Appearance without
			// BackgroundImage leaves the skin with no image.
			_image = null;
			_imageUrl = null;
			_imageEncoding = null;
			// An empty element has no children: the shadow is reset to its defaults and the reader
			// moves past the element.
			if (reader.IsEmptyElement)
			{ 
				_shadow.Reset();
				reader.Read();
				return true;
			}
			reader.Read();
			// Children are read until the first node that is not a start element, which is
			// consumed before leaving; a non-empty Appearance with no Font child keeps the current
			// shadow.
			while (!reader.EOF)
			{
				reader.MoveToContent();
				if (reader.IsStartElement())
				{
					switch (reader.Name)
					{
						case "BackgroundImage":
							_imageUrl = reader.GetAttribute("Url");
							// URL form: the image is loaded through HostDetector.FromUrl and
							// anything that is not a Bitmap fails the read; _imageEncoding stays
							// null so WriteXml writes only the URL.
							if (_imageUrl != null)
							{
								_image = HostDetector.FromUrl(_imageUrl, null) as Bitmap;
								if (_image == null)
									return false;
								reader.Skip();
							}
							else
							{ 
								// Inline form: the element text is base64 image data, kept in
								// _imageEncoding so WriteXml writes the same text back; an empty
								// element fails the read.
								if (reader.IsEmptyElement)
									return false;
								reader.Read();
								_imageEncoding = reader.ReadString();
								reader.Read();
								// The stream stays open: an image read from a stream needs it for as long as
								// the image lives.
								_image = System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(_imageEncoding))) as Bitmap;
							}
							break;
						case "Font":
							// The loop continues without a Skip, so the reader stays wherever
							// _shadow.Read left it; a false result fails the whole read.
							if (_shadow.Read(reader))
								continue;
							return false;
						default:
							// Unknown children are skipped whole.
							reader.Skip();
							break;
					}
				}
				else
				{
					reader.Read();
					break;
				}
			}
			return true;
		}

		public void MakeReadOnly()
		{
			// Only records the flag that IsReadOnly reports.
			this.SetReadOnly(true);
		}
		internal void SetReadOnly(bool isReadOnly)
		{
			this._isReadOnly = isReadOnly;
		}
	}
}
