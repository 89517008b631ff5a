// PLACEHOLDER: compile-only declarations, to be replaced by the dialog/skin/localization work.
using System;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.Core
{
	internal class BaseDialog : Form
	{
		public BaseDialog(LicenseLimit limit) { }
		protected internal virtual void ApplyState(bool safeToChange) { }
		protected internal virtual void RefreshView() { }
		protected void CloseDialog(DialogResult result) { }
		protected void ResetDialog() { }
		protected DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return DialogResult.OK; }
	}
	internal class ContainerPanelBase : Panel
	{
		public ContainerPanelBase(LicenseBase owner) { }
		protected internal virtual void InitializeLayout() { }
	}
	internal static class ClipboardHelper { public static void SetData(string format, object data) { } }
	internal static class TextFormatter { public static string Format(string pattern, object format, string[] values) { return null; } }
	internal partial class LicenseLimit { public static object RequestFormat; }
	internal partial class LicenseInfoForm
	{
		TextBox textBox1, textBox5, txtFirstName; ComboBox comboBox1;
		void InitializeComponent() { }
		void SetupSerial() { }
	}
}
