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
			OnCollectionChanged(sender, LicenseStrings.Get( 1502), e);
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
				AssertNotLocked();
				if (flags != value)
				{
					flags = value;
					OnPropertyChanged(LicenseStrings.Get( 1388));
				}
			}
		}
		
		public override string Title
		{
			get
			{
				return Localization.Localize(LicenseStrings.Get( 1507));
			}
		}
		
		public override string Kind
		{
			get
			{
				return LicenseStrings.Get( 1344);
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
			if ((GetCurrentFlags(context) & flags) != 0)
				return true;
			if (reportErrors)
			{
				if (flags == FlagSet.None)
					context.ReportError(LicenseStrings.Get( 1503), this);
				else if ((flags & FlagSet.None) == 0)
					context.ReportError(LicenseStrings.Get( 1504), this, new object[] {HostDetector.FormatValue(flags, null)});
				else
					context.ReportError(LicenseStrings.Get( 1505), this);
			}
			return false;
		}
		
		public override LicenseStatus Execute(LicenseCallback context)
		{
			if (EvaluateFlags(context, true))
				return base.Execute(context);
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
			if (flags != 0)
				writer.WriteAttributeString(LicenseStrings.Get( 1506), ((int)flags).ToString());
			items.WriteTo(writer, null, LicenseStrings.Get( 1344), LicenseStrings.Get( 113));
			return true;
		}
		
		protected override bool ReadSettings(XmlReader reader)
		{
			items.Clear();
			var value = reader.GetAttribute(LicenseStrings.Get( 1506));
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
					if (name == LicenseStrings.Get( 1344))
					{
						if (!items.ReadFrom(reader, null, LicenseStrings.Get( 1344), LicenseStrings.Get( 113), false))
							return false;
					}
					else if (name == LicenseStrings.Get( 248))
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
