using System;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;

namespace ZaltaVex.Licensing.Core
{
	internal partial class TrialLicense : LicenseFlagsBase, IServerValidation
	{
		public TrialLicense()
		{
			gracePeriod = 24;
			expiryDate = DateTime.MinValue;
			uris = new UriCollection();
			uris.Changed += new CollectionChangeHandler(this.OnUrisChanged);

		}
		
		static TrialLicense()
		{
			names = new List<string>();
			names.Add(LicenseStrings.Get( 1305));
			names.Add(LicenseStrings.Get( 1306));
			names.Add(LicenseStrings.Get( 1307));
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
				AssertNotLocked();
				if (legacyState != value)
				{
					legacyState = value;
					OnPropertyChanged(LicenseStrings.Get( 1318));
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
				AssertNotLocked();
				if (expiryDate != value)
				{
					expiryDate = value;
					OnPropertyChanged(LicenseStrings.Get( 1319));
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
				AssertNotLocked();
				if (gracePeriod != value)
				{
					gracePeriod = value;
					OnPropertyChanged(LicenseStrings.Get( 1320));
				}
			}
		}
		
		public override string Title
		{
			get
			{
				return Localization.Localize(LicenseStrings.Get( 1321));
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
				return defaultName ?? LicenseStrings.Get( 1307);
			}
		}
		
		public bool IsEnabled{
			get
			{
				return isEnabled;
			}
			set
			{
				AssertNotLocked();
				if (isEnabled != value)
				{
					isEnabled = value;
					OnPropertyChanged(LicenseStrings.Get( 1322));
				}
			}
		}
		
		public override string Kind
		{
			get
			{
				return LicenseStrings.Get( 1323);
			}
		}
		
		public int RetryCount{
			get
			{
				return retryCount;
			}
			set
			{
				AssertNotLocked();
				if (retryCount != value)
				{
					retryCount = value;
					OnPropertyChanged(LicenseStrings.Get( 1126));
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
				AssertNotLocked();
				if (token != value)
				{
					token = value;
					OnPropertyChanged(LicenseStrings.Get( 1324));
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
			return Execute(context, showUi, (object[])null);
		}
		
		public AsyncOperation BeginExecute(LicenseCallback context, bool showUi, EventHandler callback)
		{
			return new AsyncOperation(new ExecuteCallback(Execute), context, showUi, null, callback);
		}
		
		public bool IsValid(string uri)
		{
			return IsValid(uri, null);
		}
		
		protected override LicenseStatus GetDefaultStatus(LicenseCallback context)
		{
			var status = EvaluateStatus(context);
			if (status != LicenseStatus.Valid)
				return status;
			return LicenseStatus.Valid;
		}
		
		private LicenseStatus RunCheck(LicenseCallback context)
		{
			var status = Execute(context, true);
			if (status == LicenseStatus.Deferred)
				return status;
			if (status == LicenseStatus.Valid)
				defaultName = LicenseStrings.Get( 1305);
			return status;
		}
		
		protected override bool WriteSettings(XmlWriter writer, SigningKey signing)
		{
			base.WriteXml(writer, signing);
			if (legacyState != 0)
				writer.WriteAttributeString(LicenseStrings.Get( 1311), legacyState.ToString());
			if (isEnabled)
			{
				writer.WriteAttributeString(LicenseStrings.Get( 1312), LicenseStrings.Get( 117));
				if (gracePeriod != 24)
					writer.WriteAttributeString(LicenseStrings.Get( 1313), gracePeriod.ToString());
				if (token != null)
					writer.WriteAttributeString(LicenseStrings.Get( 1315), token);
				if (expiryDate != DateTime.MinValue)
					writer.WriteAttributeString(LicenseStrings.Get( 1314), HostDetector.FormatValue(expiryDate));
			}
			if (retryCount > 0)
				writer.WriteAttributeString(LicenseStrings.Get( 1072), retryCount.ToString());
			foreach (string uri in uris)
			{
				writer.WriteStartElement(LicenseStrings.Get( 1076));
				writer.WriteAttributeString(LicenseStrings.Get( 115), uri);
				writer.WriteEndElement();
			}
			return true;
		}
		
		private void OnUrisChanged(object sender, CollectionChangedArgs2 e)
		{
			OnCollectionChanged(sender, LicenseStrings.Get( 1035), e);
		}
		private void OnRefreshed(object sender, EventArgs e)
		{
			RaiseChanged(LicenseStrings.Get( 1309), System.DateTime.Now.Ticks);
		}
	}
}
