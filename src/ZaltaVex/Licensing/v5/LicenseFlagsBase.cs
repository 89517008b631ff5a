/*
 * Base for licenses that carry two boolean options, Enabled and Activated, stored in XML as the
 * attributes "auto_deactivation" and "buy_credits". Derived classes must supply EvaluateStatus,
 * while GetDefaultStatus returns Continue unless overridden.
 */
using System;
using System.Xml;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Resources;
using ZaltaVex.Licensing.v5;
using System.Windows.Forms;
using System.Drawing.Design;

namespace ZaltaVex.Licensing.v5 {
	[Serializable]
	abstract class LicenseFlagsBase : LicenseBase {

		internal bool EnabledFlag;
		internal bool ActivatedFlag;

		protected internal abstract LicenseStatus EvaluateStatus(LicenseCallback context);
		
		protected LicenseFlagsBase()
		{
			EnabledFlag = false;	
			ActivatedFlag = false;	
		}

		public bool Enabled {
			get { return EnabledFlag; }
			set {
				// The read-only check comes first, and listeners are notified only when the value
				// actually changes.
				AssertNotReadOnly();
				if (EnabledFlag != value) {
					EnabledFlag = value;
					OnPropertyChanged("AutoDeactivation");
				}
			}
		}

		public bool Activated {
			get { return ActivatedFlag; }
			set {
				AssertNotReadOnly();
				if (ActivatedFlag != value) {
					ActivatedFlag = value;
					OnPropertyChanged("BuyCredits");
				}
			}
		}

		protected override bool WriteSettings(System.Xml.XmlWriter writer, SigningKey signing) {
			// Attributes are written only for true values, and ReadSettings reads an absent
			// attribute as false, so false values round-trip by omission.
			if ( EnabledFlag )
				writer.WriteAttributeString("auto_deactivation", "1");
			if ( ActivatedFlag )
				writer.WriteAttributeString("buy_credits", "1");

			return true;
		}

		protected override bool ReadSettings(System.Xml.XmlReader reader) {
			// Any value other than exactly "1", including a missing attribute, reads as false.
			EnabledFlag = reader.GetAttribute("auto_deactivation") == "1";
			ActivatedFlag = reader.GetAttribute("buy_credits") == "1";
			return true;
		}

		protected virtual LicenseStatus GetDefaultStatus(LicenseCallback context) {
			return LicenseStatus.Continue;
		}
	}

}
