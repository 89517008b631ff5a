/*
 * Dialog for license details, created from a LicenseLimit, with button handlers that close it,
 * reset it, or copy the entered request data to the clipboard and confirm with a message box.
 */
using System;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.Core
{
	internal partial class LicenseInfoForm : BaseDialog
	{

		public LicenseInfoForm(LicenseLimit limit) : base(limit)
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// OK and Close both end the dialog with DialogResult.Cancel as the result.
			CloseDialog(DialogResult.Cancel);
		}
		
		private void CloseButton_Click(object sender, EventArgs e)
		{
			CloseDialog(DialogResult.Cancel);
		}
		
		private void ResetButton_Click(object sender, EventArgs e)
		{
			ResetDialog();
		}
		
		private void CopyButton_Click(object sender, EventArgs e)
		{
			// The clipboard text is formatted from textBox1, textBox5 and the item selected in
			// comboBox1, using LicenseLimit.RequestFormat.
			ClipboardHelper.SetData(DataFormats.Text, TextFormatter.Format(LicenseStrings.GetString( 586), LicenseLimit.RequestFormat, new string[] { textBox1.Text, textBox5.Text, comboBox1.SelectedItem.ToString()}));
			ShowMessage(LicenseStrings.GetString( 587), LicenseStrings.GetString( 588), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		protected internal override void ApplyState(bool safeToChange)
		{
			base.ApplyState( safeToChange);
			// When state is applied, focus goes to the first-name box before serial setup runs;
			// RefreshView repeats the serial setup after its own base refresh.
			txtFirstName.Focus();
			txtFirstName.Select();
			SetupSerial();
		}
    
		protected internal override void RefreshView()
		{
			base.RefreshView();
			SetupSerial();
		}
	}
}
