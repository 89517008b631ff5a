/*
 * Holds a list of string entries, a numeric limit and a show-all switch for a license rule, and
 * loads them from XML. The entries are resolved either in Execute or in Evaluate, depending on
 * showAll. Changes to the entries collection are forwarded to OnCollectionChanged under this
 * rule's own property name. MakeReadOnly freezes the rule and its collection together.
 */
using System.Xml;

namespace ZaltaVex.Licensing.Core
{
	internal partial class IncludeListRule : LicenseBase
	{
		public IncludeListRule() : base()
		{
			// -1 is also what ReadSettings assigns when the limit attribute is missing, so a new
			// rule and one loaded without the attribute start with the same limit.
			limit = -1;
			entries = new StringCollection();
			entries.Changed += new CollectionChangeHandler(this.OnEntriesChanged);

		}
		
		public override string Title
		{
			get
			{
				return Localization.Localize(LicenseStrings.GetString( 1471));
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
				return LicenseStrings.GetString( 1342);
			}
		}
		
		public int Limit{
			get
			{
				return limit;
			}
			set
			{
				// AssertNotReadOnly runs first, so a frozen rule rejects the change before
				// anything is compared; an unchanged value returns early and raises no
				// property-changed event.
				AssertNotReadOnly();
				if (limit == value)
					return;
				limit = value;
				OnPropertyChanged(LicenseStrings.GetString( 334));
			}
		}
		
		public bool ShowAll{
			get
			{
				return showAll;
			}
			set
			{
				AssertNotReadOnly();
				if (showAll == value)
					return;
				showAll = value;
				OnPropertyChanged(LicenseStrings.GetString( 1474));
			}
		}
		
		private void OnEntriesChanged(object sender, CollectionChangedArgs2 e)
		{
			OnCollectionChanged(sender, LicenseStrings.GetString( 1467), e);
		}
		
		protected override bool ReadSettings(XmlReader reader)
		{
			// The list is cleared first, so loading into an existing instance replaces its entries
			// instead of appending to them.
			entries.Clear();
			var value = reader.GetAttribute(LicenseStrings.GetString( 315));
			limit = value == null ? -1 : HostDetector.ParseInt(value);
			// showAll becomes true only when the attribute equals one specific string; a missing
			// attribute or any other text gives false.
			showAll = reader.GetAttribute(LicenseStrings.GetString( 1469)) == LicenseStrings.GetString( 117);
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return true;
			}
			reader.Read();
			// Child elements are consumed until a non-start node is reached, and that node (the
			// parent's end tag) is read past, leaving the reader after this element; unrecognised
			// children are skipped whole.
			while (!reader.EOF)
			{
				if (reader.IsStartElement())
				{
					string name = reader.Name;
					if (name == LicenseStrings.GetString( 1467))
					{
						entries.ReadXml(reader, LicenseStrings.GetString( 1467), LicenseStrings.GetString( 98), LicenseStrings.GetString( 315), false);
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
		
		protected internal override void MakeReadOnly()
		{
			base.MakeReadOnly();
			entries.MakeReadOnly();
		}
		
		public override LicenseStatus Execute(LicenseCallback context)
		{
			// With showAll set, entries are resolved before the base execution runs; without it,
			// resolution waits for Evaluate.
			if (showAll)
				ResolveEntries(context);
			return base.Execute(context);
		}
		
		public override LicenseStatus Evaluate(LicenseCallback context)
		{
			var status = base.Evaluate(context);
			if (status != LicenseStatus.Valid)
				return status;
			// Entries are resolved here only after the base evaluation returned Valid; any other
			// status comes back unchanged and nothing is resolved.
			if (!showAll)
				ResolveEntries(context);
			return LicenseStatus.Valid;
		}
		
		protected override void CloneItems(System.Collections.Generic.IDictionary<LicenseBase, LicenseBase> clones)
		{
			// Rebuilds entries from the clone's list by name mapping. Each clone entry is compared
			// with the Name of every Value in clones, and each match adds that pair's Key Name. An
			// entry with no match is dropped, and one matching two pairs is added twice.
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
