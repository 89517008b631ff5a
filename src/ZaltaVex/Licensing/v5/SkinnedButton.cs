/*
 * A Button that takes its look from a Skin and tracks hover and left-button pressed state from
 * mouse events, invalidating on each change. Each button holds its own SkinOverride, whose
 * ValueChanged triggers repaints, or calls UseDefaultSkin when none is set; DefaultSkin is one
 * static value shared by all instances. WndProc can decline a mouse message and hands hand-cursor
 * messages to CursorMessageHandler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#pragma warning disable 649

namespace ZaltaVex.Licensing.v5
{
	[global::System.Serializable()]
	sealed partial class SkinnedButton : Button
	{
		bool _isHot;
		bool _isDown;
		static Skin _defaultSkin;
		Skin _skin;
		int _imagePadding;
		Point _textOffset;
		Point _imageOffset;
		bool _shouldDrawFocus;
		bool _acceptsFocus;
		static readonly byte[] buttonskin_png;
		static readonly byte[] FlatButtonSkin_png;

		[Category("Appearance")]
		public Skin SkinOverride
		{
			get
			{ 
				// With no override set, UseDefaultSkin is called to fill _skin before it is
				// returned.
				if (_skin == null)
					UseDefaultSkin();
				return _skin;
			}
			set
			{
				// The old skin is unhooked first so its later changes no longer repaint this
				// button; null is accepted and the getter then calls UseDefaultSkin.
				if (_skin != null)
					_skin.ValueChanged -= new EventHandler(OnSkinChanged);
				_skin = value;
				if (value != null)
					_skin.ValueChanged += new EventHandler(OnSkinChanged);
				this.Invalidate();
			}
		}
		bool ShouldSerializeSkinOverride()
		{
			// Reference comparison: a skin equal in every setting to DefaultSkin but a different
			// object is still serialized.
			return _skin != _defaultSkin;
		}
		void ResetSkinOverride()
		{ 
			if (_skin != null)
				_skin.ValueChanged -= new EventHandler(OnSkinChanged);
			_skin = null;
			UseDefaultSkin();
		}

		public static Skin DefaultSkin
		{
			get { return _defaultSkin; }
			set { _defaultSkin = value; }
		}

		public override Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}
		bool ShouldSerializeBackColor()
		{
			// Empty and Transparent count as unset, so only a real color is serialized.
			return BackColor != Color.Empty && BackColor != Color.Transparent;
		}

		[Category("Appearance")]
		[DefaultValue(0)]
		public int ImagePadding
		{
			get { return this._imagePadding; }
			set
			{
				this._imagePadding = value;
				this.Invalidate();
			}
		}

		[Category("Appearance")]
		public Point TextOffset
		{
			get { return this._textOffset; }
			set
			{
				_textOffset = value;
				this.Invalidate();
			}
		}
		bool ShouldSerializeTextOffset()
		{
			// Point.Empty, that is (0, 0), is the default, so a zero offset is not written out.
			return !_textOffset.IsEmpty;
		}
		void ResetTextOffset()
		{
			_textOffset = Point.Empty;
		}

		[Category("Appearance")]
		public Point ImageOffset
		{
			get { return this._imageOffset; }
			set
			{
				_imageOffset = value;
				this.Invalidate();
			}
		}
		bool ShouldSerializeImageOffset()
		{
			return !_imageOffset.IsEmpty;
		}
		void ResetImageOffset()
		{
			_imageOffset = Point.Empty;
		}
		
		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}

		[Category("Appearance")]
		[DefaultValue(true)]
		[Description("Indicates if the focus rectangle should be drawn when focused.")]
		public bool DrawFocusRectangle
		{
			get { return _shouldDrawFocus; }
			set { _shouldDrawFocus = value; }
		}

		[DefaultValue(true)]
		[Category("Behavior")]
		public bool AcceptsFocus
		{
			get { return _acceptsFocus; }
			set { _acceptsFocus = value; }
		}

		[Obsolete("Too many bugs in the GDI+ support so it's no longer supported.")]
		[DefaultValue(false)]
		public bool LegacyGdiPlus
		{
			// Always reads false; the setter ignores its value and only repaints.
			get { return false; }
			set { this.Invalidate(); }
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			_isHot = true;
			this.Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			_isHot = false;
			this.Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			// Only the left button shows the pressed state; other buttons still reach the base
			// handler.
			if (mevent.Button == MouseButtons.Left)
			{
				_isDown = true;
				this.Invalidate();
			}
			base.OnMouseDown(mevent);
		}

		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			if (mevent.Button == MouseButtons.Left)
			{
				_isDown = false;
				this.Invalidate();
			}
			base.OnMouseUp(mevent);
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			// Ignores proposedSize and always asks for 100 by 25 pixels.
			return new Size(100, 25);
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m)
		{
			// With AcceptsFocus false, message 0x21 is answered with result 3 and never reaches
			// the base WndProc.
			if (_acceptsFocus == false && m.Msg == 0x21)
			{
				m.Result = new IntPtr(3);
				return;
			}
			// While the hand cursor is set, a message that CursorMessageHandler.HandleHandCursor
			// reports as handled stops here; all others go to the base.
			if (this.Cursor == Cursors.Hand && CursorMessageHandler.HandleHandCursor(ref m))
				return;
			base.WndProc(ref m);
		}
	}
}
