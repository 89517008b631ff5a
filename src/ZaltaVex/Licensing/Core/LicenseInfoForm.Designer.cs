using System.Drawing;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Core
{
	internal partial class LicenseInfoForm
	{
		SkinnedPanel panel;
		FillPanel fillPanel;
		TextBox txtFirstName;
		TextBox textBox1;
		TextBox textBox5;
		ComboBox comboBox1;
		SkinnedButton okButton;
		SkinnedButton closeButton;
		SkinnedButton resetButton;
		SkinnedButton copyButton;

		/// <summary>
		/// The skinned panel fills the dialog and frames the fields and the buttons, which sit on
		/// a fill panel inside its edges.
		/// </summary>
		void InitializeComponent()
		{
			panel = new SkinnedPanel();
			fillPanel = new FillPanel();
			txtFirstName = new TextBox();
			textBox1 = new TextBox();
			textBox5 = new TextBox();
			comboBox1 = new ComboBox();
			okButton = NewButton("okButton", "OK", 8, OkButton_Click);
			closeButton = NewButton("closeButton", "Close", 91, CloseButton_Click);
			resetButton = NewButton("resetButton", "Reset", 174, ResetButton_Click);
			copyButton = NewButton("copyButton", "Copy", 257, CopyButton_Click);

			txtFirstName.Name = "txtFirstName";
			txtFirstName.SetBounds(8, 8, 324, 20);
			textBox1.Name = "textBox1";
			textBox1.SetBounds(8, 36, 324, 20);
			textBox5.Name = "textBox5";
			textBox5.SetBounds(8, 64, 324, 20);
			comboBox1.Name = "comboBox1";
			comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox1.SetBounds(8, 92, 324, 21);

			fillPanel.BackColor = Color.Transparent;
			fillPanel.Controls.AddRange(new Control[] { txtFirstName, textBox1, textBox5, comboBox1, okButton, closeButton, resetButton, copyButton });
			panel.Dock = DockStyle.Fill;
			panel.Padding = new Padding(16, 16, 16, 20);
			panel.Controls.Add(fillPanel);

			AcceptButton = okButton;
			CancelButton = closeButton;
			ClientSize = new Size(372, 193);
			Controls.Add(panel);
		}

		static SkinnedButton NewButton(string name, string text, int x, System.EventHandler click)
		{
			SkinnedButton button = new SkinnedButton();
			button.Name = name;
			button.Text = text;
			button.SetBounds(x, 124, 75, 25);
			button.Click += click;
			return button;
		}

		/// <summary>
		/// comboBox1 offers the serial numbers of the instances the limit allows, one at least;
		/// with none chosen, the first is.
		/// </summary>
		void SetupSerial()
		{
			if (comboBox1.Items.Count == 0)
				for (int serial = 1; serial <= System.Math.Max(1, Limit.CapacityValue); serial++)
					comboBox1.Items.Add(serial.ToString());
			if (comboBox1.SelectedIndex < 0)
				comboBox1.SelectedIndex = 0;
		}
	}
}
