/*
 * Sends two messages through MailSender, one with an attachment given as named bytes and one with
 * an attachment given as a file path. It compares the mailbox file the mapi32 library writes
 * against the exact expected text. A second test checks that refusals from the library come back
 * as false.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using ZaltaVex.Licensing.Core;

namespace Security.Tests
{
	// MailSender goes through the mapi32 stand-in in stubs/mapi32, which appends each message to
	// the mailbox file named by MAPI_MAILBOX.
	public class MailTests
	{
		[Fact]
		public void SendMailDeliversAttachmentsGivenAsDataAndAsFile()
		{
			string dir = Path.Combine(Path.GetTempPath(), "mailtests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string mailbox = Path.Combine(dir, "mailbox");
			string report = Path.Combine(dir, "report.txt");
			File.WriteAllText(report, "report line 1\nreport line 2\n");
			// The mailbox is named through a process-wide environment variable, so each test sets
			// it before sending.
			Environment.SetEnvironmentVariable("MAPI_MAILBOX", mailbox);

			Assert.True(MailSender.SendMail("alice@example.org", "bob@example.org", "Licence request", "The request is attached.", "request.lic", Encoding.ASCII.GetBytes("KEY=1234-5678\nMACHINE=probe")));
			Assert.True(MailSender.SendMail("carol@example.org", "bob@example.org", "Report", "The report is attached.", report, null));

			// The byte counts follow from the content: 13 + 1 + 13 = 27 for the request and 2 × 14
			// = 28 for the report. The report's trailing newline leaves a blank line before its
			// end marker, and a file attachment is listed by its file name alone.
			Assert.Equal(
				"From -\nRecipients: 1\nTo: alice@example.org <SMTP:alice@example.org>\nSubject: Licence request\nFiles: 1\n\n" +
				"The request is attached.\n--- attachment: request.lic\nKEY=1234-5678\nMACHINE=probe\n--- end of attachment (27 bytes)\n\n" +
				"From -\nRecipients: 1\nTo: carol@example.org <SMTP:carol@example.org>\nSubject: Report\nFiles: 1\n\n" +
				"The report is attached.\n--- attachment: report.txt\nreport line 1\nreport line 2\n\n--- end of attachment (28 bytes)\n\n",
				File.ReadAllText(mailbox));
			Directory.Delete(dir, true);
		}

		[Fact]
		public void SendMailReturnsFalseWhenTheMailClientRefuses()
		{
			// With no mailbox set the stand-in returns MAPI_E_FAILURE (2); an attachment it can't
			// open gives MAPI_E_ATTACHMENT_NOT_FOUND (11).
			Environment.SetEnvironmentVariable("MAPI_MAILBOX", null);
			Assert.False(MailSender.SendMail("alice@example.org", "bob@example.org", "Lost", "No mailbox is set.", null, null));

			string dir = Path.Combine(Path.GetTempPath(), "mailtests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("MAPI_MAILBOX", Path.Combine(dir, "mailbox"));
			// The folder is never created, so the attachment path can't be opened.
			Assert.False(MailSender.SendMail("alice@example.org", "bob@example.org", "Lost", "The report is missing.", Path.Combine(dir, "report.txt"), null));
		}
	}
}
