/*
 * A ThemeLabel that paints its own text with a DropShadow and repaints whenever the shadow's
 * settings change. The Shadow setter never stores null and moves the Changed subscription from the
 * old shadow to the new one, so OnPaint and the designer methods use the shadow without a null
 * check.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.ComponentModel;

#pragma warning disable 649

namespace ZaltaVex.Licensing.v5
{
	[global::System.Serializable()]
	sealed class ShadowLabel : ThemeLabel
	{
		DropShadow _dropShadow;
	
		
		public ShadowLabel() : base()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw 
				| ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint 
				| ControlStyles.CacheText | ControlStyles.OptimizedDoubleBuffer, true);
			this.BackColor = Color.Empty;
			// Going through the setter installs a default DropShadow and subscribes to it before
			// any paint.
			Shadow = null;
		}
		
		[Category("Appearance")]
		public DropShadow Shadow
		{ 
			get { return _dropShadow; }
			set
			{
				if (_dropShadow != null)
					_dropShadow.Changed -= new EventHandler(OnShadowChanged);
				if (value == null)
					value = new DropShadow();
				_dropShadow = value;
				_dropShadow.Changed += new EventHandler(OnShadowChanged);
				this.Invalidate();
			}
		}

		protected override CreateParams CreateParams
		{
			[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
			get
			{
				CreateParams baseParams = base.CreateParams;
				// A null ClassName has Windows Forms create the window with its own default class
				// rather than any class the base chose.
				baseParams.ClassName = null;
				return baseParams;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The shadow goes first, so the text is drawn over it.
			_dropShadow.DrawText(e.Graphics, Text, Font, TextBounds.Location);
			base.OnPaint(e);
		}

		void OnShadowChanged(object sender, EventArgs e)
		{ 
			this.Invalidate();
		}
		bool ShouldSerializeShadow()
		{ 
			return _dropShadow.HasChanges();
		}
		void ResetShadow()
		{ 
			_dropShadow.Reset();
		}
	}
}
