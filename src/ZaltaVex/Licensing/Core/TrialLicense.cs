/*
 * Trial-style license entry with an enable switch, grace period, expiry date, token, retry count
 * and a collection of URIs. GetDefaultStatus first takes EvaluateStatus. Only when that is Valid
 * and URIs are configured does it run Execute with UI, and a Valid result there switches
 * defaultName to the first name in the shared list. WriteSettings adds its attributes after the
 * base class's and writes one child element per URI.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Core
{
	internal partial class TrialLicense : LicenseFlagsBase, IServerValidation
	{
		public TrialLicense()
		{
			// 24 is the default grace period, and WriteSettings omits the attribute while the
			// value is still 24.
			gracePeriod = 24;
			// DateTime.MinValue stands for no expiry date and is not written.
			expiryDate = DateTime.MinValue;
			uris = new UriCollection();
			uris.Changed += new CollectionChangeHandler(this.OnUrisChanged);

		}
		
		static TrialLicense()
		{
			names = new List<string>();
			names.Add(LicenseStrings.GetString( 1305));
			names.Add(LicenseStrings.GetString( 1306));
			names.Add(LicenseStrings.GetString( 1307));
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use the Disconnected substate instead.")]
		public int LegacyState{
			get
			{
				return legacyState;
			}
			set
			{
				AssertNotReadOnly();
				if (legacyState != value)
				{
					legacyState = value;
					OnPropertyChanged(LicenseStrings.GetString( 1318));
				}
			}
		}
		
		[Browsable(false)]
		public DateTime ExpiryDate{
			get
			{
				return expiryDate;
			}
			set
			{
				AssertNotReadOnly();
				if (expiryDate != value)
				{
					expiryDate = value;
					OnPropertyChanged(LicenseStrings.GetString( 1319));
				}
			}
		}
		
		public int GracePeriod{
			get
			{
				return gracePeriod;
			}
			set
			{
				AssertNotReadOnly();
				if (gracePeriod != value)
				{
					gracePeriod = value;
					OnPropertyChanged(LicenseStrings.GetString( 1320));
				}
			}
		}
		
		public override string Title
		{
			get
			{
				return Localization.Localize(LicenseStrings.GetString( 1321));
			}
		}
		
		public override IList<string> Names
		{
			get
			{
				return names;
			}
		}
		
		public override string DefaultName
		{
			get
			{
				return defaultName ?? LicenseStrings.GetString( 1307);
			}
		}
		
		public bool IsEnabled{
			get
			{
				return isEnabled;
			}
			set
			{
				AssertNotReadOnly();
				if (isEnabled != value)
				{
					isEnabled = value;
					OnPropertyChanged(LicenseStrings.GetString( 1322));
				}
			}
		}
		
		public override string Kind
		{
			get
			{
				return LicenseStrings.GetString( 1323);
			}
		}
		
		public int RetryCount{
			get
			{
				return retryCount;
			}
			set
			{
				AssertNotReadOnly();
				if (retryCount != value)
				{
					retryCount = value;
					OnPropertyChanged(LicenseStrings.GetString( 1126));
				}
			}
		}
		
		public UriCollection Uris{
			get
			{
				return uris;
			}
		}
		
		[Browsable(false)]
		public string Token{
			get
			{
				return token;
			}
			set
			{
				AssertNotReadOnly();
				if (token != value)
				{
					token = value;
					OnPropertyChanged(LicenseStrings.GetString( 1324));
				}
			}
		}
		
		protected internal override void MakeReadOnly()
		{
			base.MakeReadOnly();
			uris.MakeReadOnly();
		}
		public LicenseStatus Execute(LicenseCallback context, bool showUi)
		{
			// Forwards to the three-argument Execute overload with a null argument array.
			return Execute(context, showUi, (object[])null);
		}
		
		public AsyncOperation BeginExecute(LicenseCallback context, bool showUi, EventHandler callback)
		{
			// Wraps Execute in an AsyncOperation, passing a null argument array and the caller's
			// completion handler.
			return new AsyncOperation(new ExecuteCallback(Execute), context, showUi, null, callback);
		}
		
		public bool IsValid(string uri)
		{
			// Delegates to the two-argument overload with null as the second argument.
			return IsValid(uri, null);
		}
		
		protected override LicenseStatus GetDefaultStatus(LicenseCallback context)
		{
			var status = EvaluateStatus(context);
			if (status != LicenseStatus.Valid)
				return status;
			if (uris.Count > 0)
				return RunCheck(context);
			return LicenseStatus.Valid;
		}
		
		private LicenseStatus RunCheck(LicenseCallback context)
		{
			var status = Execute(context, true);
			// A deferred result is returned as is and leaves defaultName untouched.
			if (status == LicenseStatus.Deferred)
				return status;
			// Only a Valid result changes DefaultName, from its fallback to the first name in the
			// list.
			if (status == LicenseStatus.Valid)
				defaultName = LicenseStrings.GetString( 1305);
			return status;
		}
		
		protected override bool WriteSettings(XmlWriter writer, SigningKey signing)
		{
			base.WriteSettings(writer, signing);
			// The hidden legacy value is written only when nonzero.
			if (legacyState != 0)
				writer.WriteAttributeString(LicenseStrings.GetString( 1311), legacyState.ToString());
			// Grace period, token and expiry date are written only while the switch is on, so with
			// it off none of them reaches the XML.
			if (isEnabled)
			{
				writer.WriteAttributeString(LicenseStrings.GetString( 1312), LicenseStrings.GetString( 117));
				if (gracePeriod != 24)
					writer.WriteAttributeString(LicenseStrings.GetString( 1313), gracePeriod.ToString());
				if (token != null)
					writer.WriteAttributeString(LicenseStrings.GetString( 1315), token);
				if (expiryDate != DateTime.MinValue)
					writer.WriteAttributeString(LicenseStrings.GetString( 1314), HostDetector.FormatValue(expiryDate));
			}
			// The retry count is written only when positive.
			if (retryCount > 0)
				writer.WriteAttributeString(LicenseStrings.GetString( 1072), retryCount.ToString());
			foreach (string uri in uris)
			{
				writer.WriteStartElement(LicenseStrings.GetString( 1076));
				writer.WriteAttributeString(LicenseStrings.GetString( 115), uri);
				writer.WriteEndElement();
			}
			return true;
		}
		
		private void OnUrisChanged(object sender, CollectionChangedArgs2 e)
		{
			OnCollectionChanged(sender, LicenseStrings.GetString( 1035), e);
		}
		private void OnRefreshed(object sender, EventArgs e)
		{
			// The change is raised with the current tick count as its value.
			RaiseChanged(LicenseStrings.GetString( 1309), System.DateTime.Now.Ticks);
		}
	}
}
