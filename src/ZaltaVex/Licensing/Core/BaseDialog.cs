using System;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Core
{
	/// <summary>
	/// The base of the licence dialogs: a fixed dialog with the library's icon, opened for a
	/// licence context.
	/// </summary>
	internal class BaseDialog : Form
	{
		protected readonly LicenseLimit Limit;

		public BaseDialog(LicenseLimit limit)
		{
			Limit = limit;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Icon = LicenseImages.EmbeddedIcon;
		}

		/// <summary>
		/// Once the dialog is shown, its controls may be changed.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			ApplyState(true);
		}

		/// <summary>
		/// Enables the dialog's controls for input when safeToChange, and disables them otherwise.
		/// </summary>
		protected internal virtual void ApplyState(bool safeToChange)
		{
			foreach (Control control in Controls)
				control.Enabled = safeToChange;
		}

		protected internal virtual void RefreshView()
		{
			Refresh();
		}

		protected void CloseDialog(DialogResult result)
		{
			DialogResult = result;
			Close();
		}

		/// <summary>
		/// Clears what was typed or chosen in the dialog, then shows it afresh.
		/// </summary>
		protected void ResetDialog()
		{
			Clear(Controls);
			RefreshView();
		}

		static void Clear(Control.ControlCollection controls)
		{
			foreach (Control control in controls)
			{
				if (control is TextBoxBase)
					((TextBoxBase) control).Clear();
				else if (control is ComboBox)
					((ComboBox) control).SelectedIndex = -1;
				Clear(control.Controls);
			}
		}

		protected DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(this, text, caption, buttons, icon);
		}
	}

	/// <summary>
	/// A panel for the settings of a licence; a subclass adds its controls in InitializeLayout,
	/// which runs when the panel is created.
	/// </summary>
	internal abstract class ContainerPanelBase : Panel
	{
		protected readonly LicenseBase Owner;

		protected ContainerPanelBase(LicenseBase owner)
		{
			Owner = owner;
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			InitializeLayout();
		}

		protected internal abstract void InitializeLayout();
	}

	internal static class ClipboardHelper
	{
		/// <summary>
		/// Puts the data on the clipboard in the format; it stays there after the program ends.
		/// </summary>
		public static void SetData(string format, object data)
		{
			Clipboard.SetDataObject(new DataObject(format, data), true);
		}
	}

	internal static class TextFormatter
	{
		public static string Format(string pattern, IFormatProvider provider, string[] values)
		{
			return String.Format(provider, pattern, values);
		}
	}

	internal partial class LicenseLimit
	{
		/// <summary>
		/// Request texts are made in the invariant culture, so they read the same on every machine.
		/// </summary>
		internal static readonly IFormatProvider RequestFormat = System.Globalization.CultureInfo.InvariantCulture;
	}
}
