using System.Xml;

namespace ZaltaVex.Licensing.Core
{
	internal partial class IncludeListRule : LicenseBase
	{
		public IncludeListRule() : base()
		{
			limit = -1;
			entries = new StringCollection();
			entries.Changed += new CollectionChangeHandler(this.OnEntriesChanged);

		}
		
		public override string Title
		{
			get
			{
				return Localization.Localize(LicenseStrings.Get( 1471));
			}
		}
		
		public StringCollection Entries{
			get
			{
				return entries;
			}
		}
		
		public override string Kind
		{
			get
			{
				return LicenseStrings.Get( 1342);
			}
		}
		
		public int Limit{
			get
			{
				return limit;
			}
			set
			{
				AssertNotLocked();
				if (limit == value)
					return;
				limit = value;
				OnPropertyChanged(LicenseStrings.Get( 334));
			}
		}
		
		public bool ShowAll{
			get
			{
				return showAll;
			}
			set
			{
				AssertNotLocked();
				if (showAll == value)
					return;
				showAll = value;
				OnPropertyChanged(LicenseStrings.Get( 1474));
			}
		}
		
		private void OnEntriesChanged(object sender, CollectionChangedArgs2 e)
		{
			OnCollectionChanged(sender, LicenseStrings.Get( 1467), e);
		}
		
		protected override bool ReadItems(XmlReader reader)
		{
			entries.Clear();
			var value = reader.GetAttribute(LicenseStrings.Get( 315));
			limit = value == null ? -1 : HostDetector.ParseInt(value);
			showAll = reader.GetAttribute(LicenseStrings.Get( 1469)) == LicenseStrings.Get( 117);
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
					if (name == LicenseStrings.Get( 1467))
					{
						entries.ReadFrom(reader, LicenseStrings.Get( 1467), LicenseStrings.Get( 98), LicenseStrings.Get( 315), false);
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
		
		protected internal override void MakeReadOnly()
		{
			base.MakeReadOnly();
			entries.MakeReadOnly();
		}
		
		public override LicenseStatus Execute(LicenseCallback context)
		{
			if (showAll)
				ResolveEntries(context);
			return base.Execute(context);
		}
		
		public override LicenseStatus Evaluate(LicenseCallback context)
		{
			var status = base.Evaluate(context);
			if (status != LicenseStatus.Valid)
				return status;
			if (!showAll)
				ResolveEntries(context);
			return LicenseStatus.Valid;
		}
		
		protected override void CloneItems(System.Collections.Generic.IDictionary<LicenseBase, LicenseBase> clones)
		{
			var clone = clones[this];
			entries.Clear();
			foreach (string entry in ((IncludeListRule)clone).entries)
			{
				foreach (System.Collections.Generic.KeyValuePair<LicenseBase, LicenseBase> pair in clones)
				{
					if (pair.Value.Name == entry)
						entries.Add(pair.Key.Name);
				}
			}
		}
	}
}
