using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using ZaltaVex.Licensing.Core;

namespace ZaltaVex.Licensing
{
	/// <summary>
	/// Facts about the host the library runs in, and the conversions its settings use.
	/// </summary>
	internal static class HostDetector
	{
		/// <summary>
		/// True when the library runs inside a web application, which has a current HttpContext.
		/// </summary>
		internal static bool fuq
		{
			get { return System.Web.HttpContext.Current != null; }
		}

		/// <summary>
		/// The inverse of XmlConvert.ToString(int). Bad text throws FormatException.
		/// </summary>
		public static int ParseInt(string value)
		{
			return XmlConvert.ToInt32(value);
		}

		public static string FormatValue(object value, IFormatProvider provider = null)
		{
			return Convert.ToString(value, provider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Loads an image from a URL or a file path; null when it can't be loaded.
		/// </summary>
		public static Image FromUrl(string url, HttpSettings settings)
		{
			try
			{
				using (WebResponse response = Request(url, settings))
				using (Stream stream = response.GetResponseStream())
				using (Image image = Image.FromStream(stream))
					return new Bitmap(image);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Sends a request to the URL with the settings' proxy, headers, timeout and user agent
		/// where it goes over HTTP.
		/// </summary>
		internal static WebResponse Request(string url, HttpSettings settings)
		{
			WebRequest request = WebRequest.Create(url);
			HttpWebRequest http = request as HttpWebRequest;
			if (http != null)
			{
				if (settings == null)
					settings = new HttpSettings();
				if (settings.BypassProxy)
					http.Proxy = null;
				else if (settings.Proxy != null)
					http.Proxy = settings.Proxy;
				http.Headers.Add(settings.Headers);
				http.Timeout = settings.TimeoutMilliseconds;
				http.UserAgent = settings.UserAgent;
			}
			return request.GetResponse();
		}
	}

	/// <summary>
	/// The cursor and window-message calls of the skinned controls, made through Windows Forms.
	/// </summary>
	internal static class CursorMessageHandler
	{
		const int WM_SETCURSOR = 0x20;
		const int SM_REMOTESESSION = 0x1000;

		/// <summary>
		/// The wait cursor is shown only where a message loop runs to show it.
		/// </summary>
		public static bool IsActive
		{
			get { return Application.MessageLoop; }
		}

		/// <summary>
		/// Keeps the current cursor in handle and shows the wait cursor.
		/// </summary>
		public static void Capture(ref IntPtr handle)
		{
			handle = Cursor.Current.Handle;
			Cursor.Current = Cursors.WaitCursor;
		}

		public static void Release(IntPtr handle)
		{
			Cursor.Current = new Cursor(handle);
		}

		/// <summary>
		/// Answers the request for a cursor with the hand cursor.
		/// </summary>
		public static bool HandleHandCursor(ref Message m)
		{
			if (m.Msg != WM_SETCURSOR)
				return false;
			Cursor.Current = Cursors.Hand;
			m.Result = new IntPtr(1);
			return true;
		}

		public static int GetSystemMetrics(int index)
		{
			if (index == SM_REMOTESESSION && SystemInformation.TerminalServerSession)
				return 1;
			return 0;
		}
	}
}
