/*
 * License rule built from a value string, an optional description and two switches, checked
 * through IsMatch. Validate checks the match every time, while Verify checks it only for a
 * non-permanent rule. A permanent rule is therefore re-checked at validation but not at
 * verification. Mismatch errors carry the description, or a localized message built from the value
 * when there is none.
 */
using System;
using System.Xml;

namespace ZaltaVex.Licensing.Core
{
	[Serializable()]
	internal partial class ProductRule : LicenseBase
	{
		public ProductRule() : base()
		{
			// Both switches default to true. WriteSettings writes them only when false, and
			// ReadSettings treats anything but the false marker as true, so the defaults survive a
			// round trip with no attributes.
			isEnabled = true;
			isPermanent = true;
		}
		
		public override string Title
		{
			get
			{
				return Localization.Localize(LicenseStrings.GetString( 1425));
			}
		}
		
		public override string Kind
		{
			get
			{
				return LicenseStrings.GetString( 1339);
			}
		}
		
		public string Description{
			get
			{
				return description;
			}
			set
			{
				AssertNotReadOnly();
				if (description != value)
				{
					description = value;
					OnPropertyChanged(LicenseStrings.GetString( 1426));
				}
			}
		}
		
		public string Value{
			get
			{
				return value;
			}
			set
			{
				AssertNotReadOnly();
				if (this.value != value)
				{
					this.value = value;
					OnPropertyChanged(LicenseStrings.GetString( 1427));
				}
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
					OnPropertyChanged(LicenseStrings.GetString( 1428));
				}
			}
		}
		
		public bool IsPermanent{
			get
			{
				return isPermanent;
			}
			set
			{
				AssertNotReadOnly();
				if (isPermanent != value)
				{
					isPermanent = value;
					OnPropertyChanged(LicenseStrings.GetString( 1429));
				}
			}
		}
		
		public override LicenseStatus Validate(LicenseCallback context)
		{
			if (!IsMatch(context))
			{
				string message = description;
				if (message == null)
					message = Localization.Localize(LicenseStrings.GetString( 1419), value);
				return context.ReportError(LicenseStrings.GetString( 1420), this, new object[] {message});
			}
			return base.Validate(context);
		}
		
		public override LicenseStatus Verify(LicenseCallback context)
		{
			// A permanent rule skips the match check here and goes straight to base verification.
			if (!isPermanent && !IsMatch(context))
			{
				string message = description;
				if (message == null)
					message = Localization.Localize(LicenseStrings.GetString( 1419), value);
				return context.ReportError(LicenseStrings.GetString( 1420), this, new object[] {message});
			}
			return base.Verify(context);
		}
		
		public override ValidationStatus CheckStatus(LicenseCallback context)
		{
			if (!IsMatch(context))
				return ValidationStatus.Invalid;
			return base.CheckStatus(context);
		}
		
		protected override bool WriteSettings(XmlWriter writer, SigningKey signing)
		{
			// A rule without a value cannot be written, matching ReadSettings, which rejects an
			// element that lacks the value attribute.
			if (value == null)
				return false;
			writer.WriteAttributeString(LicenseStrings.GetString( 1421), value);
			if (description != null)
				writer.WriteAttributeString(LicenseStrings.GetString( 1422), description);
			if (!isPermanent)
				writer.WriteAttributeString(LicenseStrings.GetString( 1423), LicenseStrings.GetString( 77));
			if (!isEnabled)
				writer.WriteAttributeString(LicenseStrings.GetString( 1424), LicenseStrings.GetString( 77));
			return true;
		}
		
		protected override bool ReadSettings(XmlReader reader)
		{
			value = reader.GetAttribute(LicenseStrings.GetString( 1421));
			if (value == null)
				return false;
			description = reader.GetAttribute(LicenseStrings.GetString( 1422));
			// An absent attribute compares unequal to the marker, so the switch reads as true.
			isEnabled = reader.GetAttribute(LicenseStrings.GetString( 1424)) != LicenseStrings.GetString( 77);
			isPermanent = reader.GetAttribute(LicenseStrings.GetString( 1423)) != LicenseStrings.GetString( 77);
			return ReadBaseElements(reader);
		}
	}
}
