/*
 * License rule that compares a configured flag set against the flags GetCurrentFlags reports for
 * the context, plus a list of string items stored as XML children. The flags are stored as an
 * integer attribute, and a missing attribute reads back as zero. Execute reports a specific error
 * on mismatch, while CheckStatus only returns Invalid.
 */
using System;
using System.Xml;

namespace ZaltaVex.Licensing.Core
{
	[Serializable()]
	internal partial class PlatformRule : LicenseBase
	{
		public PlatformRule() : base()
		{
			items = new StringCollection();
			items.Changed += new CollectionChangeHandler(this.OnItemsChanged);

		}
		
		private void OnItemsChanged(object sender, CollectionChangedArgs2 e)
		{
			OnCollectionChanged(sender, LicenseStrings.GetString( 1502), e);
		}
		
		public StringCollection Items{
			get
			{
				return items;
			}
		}
		
		public FlagSet Flags{
			get
			{
				return flags;
			}
			set
			{
				AssertNotReadOnly();
				if (flags != value)
				{
					flags = value;
					OnPropertyChanged(LicenseStrings.GetString( 1388));
				}
			}
		}
		
		public override string Title
		{
			get
			{
				return Localization.Localize(LicenseStrings.GetString( 1507));
			}
		}
		
		public override string Kind
		{
			get
			{
				return LicenseStrings.GetString( 1344);
			}
		}
		
		public override string Summary
		{
			get
			{
				return flags.ToString();
			}
		}
		
		protected bool EvaluateFlags(LicenseCallback context, bool reportErrors)
		{
			// One shared bit is enough to pass. For example, configured bits 0110 with current
			// bits 0010 pass, while a configured value of 0 can never pass because the AND is
			// zero.
			if ((GetCurrentFlags(context) & flags) != 0)
				return true;
			if (reportErrors)
			{
				// The error message is chosen in three ways: one for flags equal to FlagSet.None,
				// one listing the formatted flags when they share no bit with FlagSet.None, and a
				// general one otherwise.
				if (flags == FlagSet.None)
					context.ReportError(LicenseStrings.GetString( 1503), this);
				else if ((flags & FlagSet.None) == 0)
					context.ReportError(LicenseStrings.GetString( 1504), this, new object[] {HostDetector.FormatValue(flags, null)});
				else
					context.ReportError(LicenseStrings.GetString( 1505), this);
			}
			return false;
		}
		
		public override LicenseStatus Execute(LicenseCallback context)
		{
			if (EvaluateFlags(context, true))
				return base.Execute(context);
			// On mismatch this returns the zero LicenseStatus value; the error has already been
			// reported by EvaluateFlags.
			return 0;
		}
		
		public override ValidationStatus CheckStatus(LicenseCallback context)
		{
			if (!EvaluateFlags(context, false))
				return ValidationStatus.Invalid;
			return base.CheckStatus(context);
		}
		
		protected override bool WriteSettings(XmlWriter writer, SigningKey signing)
		{
			// Zero flags are not written, which ReadSettings reads back as zero through its
			// missing-attribute branch.
			if (flags != 0)
				writer.WriteAttributeString(LicenseStrings.GetString( 1506), ((int)flags).ToString());
			items.WriteXml(writer, null, LicenseStrings.GetString( 1344), LicenseStrings.GetString( 113));
			return true;
		}
		
		protected override bool ReadSettings(XmlReader reader)
		{
			items.Clear();
			var value = reader.GetAttribute(LicenseStrings.GetString( 1506));
			if (value != null)
				flags = (FlagSet)HostDetector.ParseInt(value);
			else
				flags = 0;
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return true;
			}
			reader.Read();
			while (!reader.EOF)
			{
				if (reader.IsStartElement())
				{
					string name = reader.Name;
					if (name == LicenseStrings.GetString( 1344))
					{
						if (!items.ReadXml(reader, null, LicenseStrings.GetString( 1344), LicenseStrings.GetString( 113), false))
							return false;
					}
					else if (name == LicenseStrings.GetString( 248))
					{
						if (!ReadChildLimit(reader))
							return false;
					}
					else
					{
						reader.Skip();
					}
				}
				else
				{
					reader.Read();
					break;
				}
			}
			return true;
		}
	}
}
