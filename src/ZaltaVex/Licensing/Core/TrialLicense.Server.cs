using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace ZaltaVex.Licensing.Core
{
	internal delegate LicenseStatus ExecuteCallback(LicenseCallback context, bool showUi, object[] args);

	/// <summary>
	/// A licence that the licence server confirms.
	/// </summary>
	internal interface IServerValidation
	{
		LicenseStatus Execute(LicenseCallback context, bool showUi);

		AsyncOperation BeginExecute(LicenseCallback context, bool showUi, EventHandler callback);

		bool IsValid(string uri);
	}

	/// <summary>
	/// Runs an ExecuteCallback on the thread pool, keeps its status and then calls back.
	/// </summary>
	internal sealed class AsyncOperation
	{
		internal LicenseStatus ResultStatus;
		internal readonly ManualResetEvent Completed;

		public AsyncOperation(ExecuteCallback execute, LicenseCallback context, bool showUi, object[] args, EventHandler callback)
		{
			Completed = new ManualResetEvent(false);
			ThreadPool.QueueUserWorkItem(delegate
			{
				ResultStatus = execute(context, showUi, args);
				Completed.Set();
				if (callback != null)
					callback(this, EventArgs.Empty);
			});
		}

		public bool IsCompleted
		{
			get { return Completed.WaitOne(0); }
		}

		/// <summary>
		/// Waits for the operation to end.
		/// </summary>
		public LicenseStatus Status
		{
			get
			{
				Completed.WaitOne();
				return ResultStatus;
			}
		}
	}

	internal partial class TrialLicense
	{
		internal int gracePeriod;
		internal DateTime expiryDate;
		internal UriCollection uris;
		internal static List<string> names;
		internal int legacyState;
		internal bool isEnabled;
		internal int retryCount;
		internal string token;
		internal string answer;

		/// <summary>
		/// A trial fails once its expiry date, with the grace period in hours added, has passed.
		/// </summary>
		protected internal override LicenseStatus EvaluateStatus(LicenseCallback context)
		{
			if (expiryDate.AddHours(gracePeriod) < DateTime.Now)
				return context.ReportError("The trial expired on {0}.", this, new object[] { HostDetector.FormatValue(expiryDate) });
			return LicenseStatus.Valid;
		}

		public override LicenseStatus Validate(LicenseCallback context)
		{
			LicenseStatus status = GetDefaultStatus(context);
			if (status != LicenseStatus.Valid)
				return status;
			return base.Validate(context);
		}

		/// <summary>
		/// Asks the licence server at each of Uris, up to RetryCount more times each, whether the
		/// trial is valid; an HttpSettings in args is used for requests over HTTP. The message box
		/// of showUi shows only where a message loop runs to close it.
		/// </summary>
		public LicenseStatus Execute(LicenseCallback context, bool showUi, object[] args)
		{
			HttpSettings settings = args != null && args.Length > 0 ? args[0] as HttpSettings : null;
			foreach (string uri in uris)
				for (int attempt = 0; attempt <= retryCount; attempt++)
					if (IsValid(uri, settings))
						return LicenseStatus.Valid;
			string message = "The licence server did not confirm the trial: " + answer;
			if (showUi && Application.MessageLoop)
				MessageBox.Show(message, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return context.ReportError(message, this);
		}

		/// <summary>
		/// The server confirms the trial, named by its token, by answering 200 OK; its answer is kept.
		/// </summary>
		public bool IsValid(string uri, HttpSettings settings)
		{
			if (token != null)
				uri += (uri.IndexOf('?') < 0 ? "?token=" : "&token=") + Uri.EscapeDataString(token);
			try
			{
				using (HttpWebResponse response = HostDetector.Request(uri, settings) as HttpWebResponse)
				{
					answer = response == null ? null : response.StatusDescription;
					return response != null && response.StatusCode == HttpStatusCode.OK;
				}
			}
			catch (WebException e)
			{
				answer = e.Message;
				return false;
			}
		}

		protected override bool ReadSettings(XmlReader reader)
		{
			base.ReadSettings(reader);
			uris.Clear();
			string value = reader.GetAttribute(LicenseStrings.GetString( 1311));
			legacyState = value == null ? 0 : HostDetector.ParseInt(value);
			isEnabled = reader.GetAttribute(LicenseStrings.GetString( 1312)) == LicenseStrings.GetString( 117);
			value = reader.GetAttribute(LicenseStrings.GetString( 1313));
			gracePeriod = value == null ? 24 : HostDetector.ParseInt(value);
			token = reader.GetAttribute(LicenseStrings.GetString( 1315));
			value = reader.GetAttribute(LicenseStrings.GetString( 1314));
			expiryDate = value == null ? DateTime.MinValue : DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
			value = reader.GetAttribute(LicenseStrings.GetString( 1072));
			retryCount = value == null ? 0 : HostDetector.ParseInt(value);
			return ReadBaseElements(reader);
		}

		/// <summary>
		/// Reads a URI of the licence server.
		/// </summary>
		protected override bool ReadElement(XmlReader reader)
		{
			if (reader.Name == LicenseStrings.GetString( 1076))
				uris.Add(reader.GetAttribute(LicenseStrings.GetString( 115)));
			reader.Skip();
			return true;
		}
	}
}
