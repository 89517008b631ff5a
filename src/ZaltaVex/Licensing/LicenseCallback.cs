using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZaltaVex.Licensing.Core;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing
{
	/// <summary>
	/// What a licence check is about: the licensed type and instance, the usage mode, the licence
	/// under check and the licences beside it. The rules report their errors to it.
	/// </summary>
	internal class LicenseCallback : LicenseContext
	{
		internal LicenseUsageMode Mode;
		internal readonly List<string> Reports;

		public LicenseCallback(Type type, object instance, LicenseUsageMode mode)
		{
			LicensedType = type;
			Instance = instance;
			Mode = mode;
			Reports = new List<string>();
		}

		public Type LicensedType { get; }

		public object Instance { get; }

		public override LicenseUsageMode UsageMode
		{
			get { return Mode; }
		}

		public LicenseRecord Record { get; set; }

		public SecureLicenseCollection Licenses { get; set; }

		public IList<string> Errors
		{
			get { return Reports; }
		}

		/// <summary>
		/// Keeps the message, formatted with args and named after the rule that reports it, and
		/// gives back the failing status for the rule to return.
		/// </summary>
		public LicenseStatus ReportError(string message, LicenseBase source, object[] args = null, ErrorSeverity severity = ErrorSeverity.Normal)
		{
			if (args != null)
				message = String.Format(message, args);
			Reports.Add(String.Format("{0} ({1}, {2})", message, source.Title, severity));
			return LicenseStatus.Failed;
		}
	}
}
