/*
 * License rule that passes only when IsMatch accepts the current context. It keeps two collections
 * of OS records, read from and written to separate XML group elements. On a mismatch, Execute
 * reports an error through the callback, while CheckStatus only returns Invalid. Each collection
 * forwards its change events under its own name, and MakeReadOnly freezes both along with the
 * rule.
 */
using System;
using System.Xml;

namespace ZaltaVex.Licensing.Core
{
	[Serializable()]
	internal partial class OsRecordRule : LicenseBase
	{
		public OsRecordRule() : base()
		{
			// Each collection gets its own handler, so a change is reported under the name of the
			// collection that actually changed.
			records = new OSRecordCollection();
			records.Changed += new CollectionChangeHandler(this.OnRecordsChanged);
			extraRecords = new OSRecordCollection();
			extraRecords.Changed += new CollectionChangeHandler(this.OnExtraRecordsChanged);

		}
		
		private void OnExtraRecordsChanged(object sender, CollectionChangedArgs2 e)
		{
			OnCollectionChanged(sender, LicenseStrings.GetString( 1385), e);
		}
		
		private void OnRecordsChanged(object sender, CollectionChangedArgs2 e)
		{
			OnCollectionChanged(sender, LicenseStrings.GetString( 1386), e);
		}
		
		public override string Title
		{
			get
			{
				return Localization.Localize(LicenseStrings.GetString( 1391));
			}
		}
		
		public override string Kind
		{
			get
			{
				return LicenseStrings.GetString( 1338);
			}
		}
		
		public OSRecordCollection Records{
			get
			{
				return records;
			}
		}
		
		public OSRecordCollection ExtraRecords{
			get
			{
				return extraRecords;
			}
		}
		
		public override LicenseStatus Execute(LicenseCallback context)
		{
			if (IsMatch(context))
				return base.Execute(context);
			return context.ReportError(LicenseStrings.GetString( 1387), this);
		}
		
		public override ValidationStatus CheckStatus(LicenseCallback context)
		{
			if (!IsMatch(context))
				return ValidationStatus.Invalid;
			return base.CheckStatus(context);
		}
		
		protected override bool ReadSettings(XmlReader reader)
		{
			// Both collections are cleared first, so an element without a given group element
			// loads that collection as empty.
			extraRecords.Clear();
			records.Clear();
			// An empty element has no end tag, so a single Read moves past it; otherwise the loop
			// reads children until the parent's end tag and then steps past it.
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
					if (name == LicenseStrings.GetString( 1388))
					{
						if (!ReadRecords(records, reader))
							return false;
					}
					else if (name == LicenseStrings.GetString( 1389))
					{
						if (!ReadRecords(extraRecords, reader))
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
		/// <summary>
		/// Reads one group element into target. Each child with the record element name becomes an
		/// OsRecord, and other children are skipped. The first record whose ReadXml returns false
		/// makes this return false, with earlier records already added to target.
		/// </summary>
		private static bool ReadRecords(OSRecordCollection target, XmlReader reader)
		{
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
					if (reader.Name == LicenseStrings.GetString( 1390))
					{
						var record = new OsRecord();
						if (!record.ReadXml(reader))
							return false;
						target.Add(record);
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
		
		protected override bool WriteSettings(XmlWriter writer, SigningKey signing)
		{
			// A group with no records is not written at all, and ReadSettings then leaves the
			// matching collection empty, so an empty list round-trips as empty.
			if (records.Count > 0)
			{
				writer.WriteStartElement(LicenseStrings.GetString( 1388));
				foreach (object record in records)
				{
					if (!((OsRecord)record).WriteXml(writer))
						return false;
				}
				writer.WriteEndElement();
			}
			if (extraRecords.Count > 0)
			{
				writer.WriteStartElement(LicenseStrings.GetString( 1389));
				foreach (object record in extraRecords)
				{
					if (!((OsRecord)record).WriteXml(writer))
						return false;
				}
				writer.WriteEndElement();
			}
			return true;
		}
		
		protected internal override void MakeReadOnly()
		{
			base.MakeReadOnly();
			records.MakeReadOnly();
			extraRecords.MakeReadOnly();
		}
	}
}
