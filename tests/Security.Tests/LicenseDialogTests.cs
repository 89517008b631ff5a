/*
 * Drives the licence request dialog as a visible form. It checks the initial state, samples screen
 * pixels for the skinned colours, then clicks copy, reset and close in that order, each step
 * relying on the state the one before left. The message box raised by the copy button is closed
 * from a timer so that the click can return.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZaltaVex.Licensing;
using ZaltaVex.Licensing.Core;

namespace Security.Tests
{
	/// <summary>
	/// xUnit runs tests in the same collection one at a time, so the WinForms tests never share the
	/// screen, clipboard or open forms at once.
	/// </summary>
	[Collection("WinForms")]
	public class LicenseDialogTests
	{
		static T Find<T>(Form form, string name) where T : Control
		{
			// Single throws unless exactly one control with the name is found through all
			// children, so a renamed or duplicated control fails the test here.
			return (T) form.Controls.Find(name, true).Single();
		}

		// Runs action while a timer closes the first message box that opens over owner; gives
		// the box's caption.
		static string ClosingMessageBox(Form owner, Action action)
		{
			string caption = null;
			using (Timer timer = new Timer { Interval = 100 })
			{
				// The Tick handler runs on this thread's message loop, which the modal box keeps
				// pumping while action blocks inside it. Until a modal form other than owner is
				// open it waits for the next tick; if none ever opens, caption stays null.
				timer.Tick += delegate
				{
					Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != owner && f.Modal);
					if (box == null)
						return;
					timer.Stop();
					caption = box.Text;
					box.Close();
				};
				timer.Start();
				action();
			}
			return caption;
		}

		[Fact]
		public void DialogCopiesTheRequestShowsTheMessageResetsAndCloses()
		{
			using (LicenseInfoForm form = new LicenseInfoForm(new LicenseLimit(3)))
			{
				form.Show();
				Application.DoEvents();
				TextBox textBox1 = Find<TextBox>(form, "textBox1");
				ComboBox comboBox1 = Find<ComboBox>(form, "comboBox1");
				Assert.Equal(new object[] { "1", "2", "3" }, comboBox1.Items.Cast<object>());
				Assert.Equal(0, comboBox1.SelectedIndex);
				Assert.Same(Find<TextBox>(form, "txtFirstName"), form.ActiveControl);
				// The screen shows the panel's edge and a button drawn from their skins (placeholder
				// colours); DIALOG_SCREENSHOT names a file to keep the screenshot in.
				using (Bitmap screen = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height))
				{
					using (Graphics g = Graphics.FromImage(screen))
						g.CopyFromScreen(Point.Empty, Point.Empty, screen.Size);
					if (Environment.GetEnvironmentVariable("DIALOG_SCREENSHOT") != null)
						screen.Save(Environment.GetEnvironmentVariable("DIALOG_SCREENSHOT"));
					// Four pixels below the middle of the client area's top edge falls on the
					// panel's edge, and four pixels into the OK button falls on its frame; both
					// are turned into screen coordinates to index the captured bitmap.
					Point edge = form.PointToScreen(new Point(form.ClientSize.Width / 2, 4));
					Point button = Find<Button>(form, "okButton").PointToScreen(new Point(4, 4));
					Assert.Equal(Color.LightSteelBlue.ToArgb(), screen.GetPixel(edge.X, edge.Y).ToArgb());
					Assert.Equal(Color.SkyBlue.ToArgb(), screen.GetPixel(button.X, button.Y).ToArgb());
				}

				textBox1.Text = "Ada";
				comboBox1.SelectedIndex = 2;
				Clipboard.Clear();
				// The copy click must show a message box captioned with localized string 588 and
				// leave localized string 586 on the clipboard, which is cleared first so earlier
				// text can't satisfy the check.
				Assert.Equal(LicenseStrings.GetString(588), ClosingMessageBox(form, Find<Button>(form, "copyButton").PerformClick));
				Assert.Equal(LicenseStrings.GetString(586), Clipboard.GetText());

				Find<Button>(form, "resetButton").PerformClick();
				Assert.Equal("", textBox1.Text);
				Assert.Equal(0, comboBox1.SelectedIndex);

				Find<Button>(form, "closeButton").PerformClick();
				Assert.False(form.Visible);
				Assert.Equal(DialogResult.Cancel, form.DialogResult);
			}
		}
	}
}
