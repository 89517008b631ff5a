/*
 * Sends a message to one recipient through the Simple MAPI function MAPISendMail, with at most one
 * attachment. SendMail fills a MapiMessage and copies the recipient and the optional file
 * descriptor into unmanaged memory that the message points to. It then calls MAPI, frees that
 * memory and deletes any temporary file. It returns true on success, and turns COMException and
 * FileNotFoundException into false; other exceptions reach the caller.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using System.IO;

namespace ZaltaVex.Licensing.Core {
/// <summary>
/// Sends e-mail through the user's default MAPI mail client.
/// </summary>
internal sealed class MailSender
{
	private MailSender()
	{
	}

	[System.Security.SuppressUnmanagedCodeSecurity]
	private sealed class MapiNative
	{
		[DllImport("mapi32", EntryPoint = "MAPISendMail", CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern int MAPISendMail(IntPtr session, IntPtr hwnd, ref MapiMessage message, int flags, int reserved);

		private MapiNative()
		{
		}

		/// <summary>
		/// Sequential layout keeps the declared field order in the marshalled structure passed by
		/// ref to MAPISendMail, so these fields must not be reordered.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct MapiMessage
		{
			internal uint		Reserved;
			internal string		Subject;
			internal string		Body;
			internal string		MessageType;
			internal string		DateReceived;
			internal string		ConversationId;
			internal uint		Flags;
			internal IntPtr		OriginatorPtr;
			internal uint		RecipientCount;
			internal IntPtr		RecipientsPtr;
			internal uint		FileCount;
			internal IntPtr		FilesPtr;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct MapiFileDescriptor
		{
			internal uint		Reserved;
			internal int		Flags;
			internal int		Position;
			internal string		PathName;	// full
			internal string		FileName;	// name
			internal int		FileType;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct MapiRecipient
		{
			internal uint		Reserved;
			internal uint		RecipientClass;
			internal string		RecipientName;		// name
			internal string		Address;	// address
			internal uint		EntryIdSize;
			internal IntPtr		EntryIdPtr;
		}
	}

	[System.Security.SecuritySafeCritical]
	public static bool SendMail(string recipient, string sender, string subject, string body, string attachment, byte[] attachmentData)
	{
		try
		{
			MapiNative.MapiMessage      message;
			string						tempfile = null;
			message.Reserved = 0;
			message.Subject = subject;
			message.Body = body;
			message.ConversationId = null;
			message.MessageType = null;
			message.DateReceived = null;
			message.Flags = 0;
			message.OriginatorPtr = IntPtr.Zero;
			message.RecipientCount = 0;
			message.RecipientsPtr = IntPtr.Zero;
			message.FileCount = 0;
			message.FilesPtr = IntPtr.Zero;
			MapiNative.MapiRecipient	    recip = new MapiNative.MapiRecipient();
			recip.Reserved = 0;
			recip.RecipientClass = 1; /* MAPI_TO */
			recip.RecipientName = recipient;
			// The recipient text is used as the display name, and the same text with an SMTP:
			// prefix is used as the explicit address.
			recip.Address = "SMTP:" + recipient;
			recip.EntryIdSize = 0;
			recip.EntryIdPtr = IntPtr.Zero;

			// MapiMessage holds only a pointer and a count for recipients, so the one recipient is
			// copied into an HGlobal buffer. fDeleteOld is false because the buffer is fresh.
			int					recipsize = Marshal.SizeOf(recip);
			message.RecipientsPtr = Marshal.AllocHGlobal(recipsize);
			message.RecipientCount = 1;
			Marshal.StructureToPtr(recip, message.RecipientsPtr, false);

			if (attachment != null)
			{
				MapiNative.MapiFileDescriptor  file = new MapiNative.MapiFileDescriptor();
				file.Reserved = 0;
				file.Flags = 0;
				file.Position = -1;
				// Only the file-name part is given as the attachment name, so when attachmentData
				// is used, the temp file's name is not the one shown.
				file.FileName = Path.GetFileName(attachment);

				// Supplied bytes are written to a new temp file, and that file is attached.
				// Otherwise attachment is treated as a path on disk and resolved to a full path.
				if (attachmentData != null)
				{
					tempfile = Path.GetTempFileName();
					using (FileStream fs = new FileStream(tempfile, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						fs.Write(attachmentData, 0, attachmentData.Length);
					}
					file.PathName = tempfile;
				}
				else
					file.PathName = Path.GetFullPath(attachment);
				file.FileType = 0;

				message.FilesPtr = Marshal.AllocHGlobal(Marshal.SizeOf(file));
				Marshal.StructureToPtr(file, message.FilesPtr, false);
				message.FileCount = 1;
			}

			// No session and no parent window handle are passed.
			int					code = MapiNative.MAPISendMail(IntPtr.Zero, IntPtr.Zero, ref message, /* MAPI_LOGON_UI | MAPI_DIALOG */ 9, 0);
			// The last error is read at once, before the frees and file delete below can change
			// it.
			int					lerr = Marshal.GetLastWin32Error();
			// The buffers and the temporary file are released before an error is thrown.
			Marshal.FreeHGlobal(message.RecipientsPtr);
			// With no attachment, FilesPtr is still IntPtr.Zero, and FreeHGlobal does nothing for
			// zero.
			Marshal.FreeHGlobal(message.FilesPtr);
			if (tempfile != null)
				File.Delete(tempfile);
			// MAPI reports failures, such as a user abort or a missing attachment, as positive codes.
			if (code != 0)
				throw new COMException(null, code);
			if (lerr != 0)
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
		}
		catch (System.Runtime.InteropServices.COMException)
		{
			return false;
		}
		catch (System.IO.FileNotFoundException)
		{
			return false;
		}
		return true;
	}
}
}
