using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace ZaltaVex.Licensing.Core
{
	internal partial class PlatformRule
	{
		internal StringCollection items;
		internal FlagSet flags;

		protected internal override void MakeReadOnly()
		{
			base.MakeReadOnly();
			items.MakeReadOnly();
		}

		/// <summary>
		/// The platform the code runs on.
		/// </summary>
		private FlagSet GetCurrentFlags(LicenseCallback context)
		{
			switch (Environment.OSVersion.Platform)
			{
				case PlatformID.Unix:
					return FlagSet.Unix;
				case PlatformID.MacOSX:
					return FlagSet.MacOSX;
				default:
					return FlagSet.Windows;
			}
		}
	}

	internal partial class ProductRule
	{
		internal bool isEnabled;
		internal bool isPermanent;
		internal string description;
		internal string value;

		/// <summary>
		/// Value names the licensed product: the product of the licensed type's assembly, or the
		/// assembly's name where it gives no product. A rule that is not enabled always matches.
		/// </summary>
		private bool IsMatch(LicenseCallback context)
		{
			if (!isEnabled)
				return true;
			Assembly assembly = context.LicensedType.Assembly;
			AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
			string name = product != null ? product.Product : assembly.GetName().Name;
			return String.Compare(name, value, true) == 0;
		}
	}

	internal partial class OsRecordRule
	{
		internal OSRecordCollection records;
		internal OSRecordCollection extraRecords;

		/// <summary>
		/// The running system matches when one of the records, or of the extra records, names it.
		/// </summary>
		private bool IsMatch(LicenseCallback context)
		{
			foreach (OsRecord record in records)
				if (record.IsMatch(Environment.OSVersion))
					return true;
			foreach (OsRecord record in extraRecords)
				if (record.IsMatch(Environment.OSVersion))
					return true;
			return false;
		}
	}

	internal partial class IncludeListRule
	{
		internal int limit;
		internal StringCollection entries;
		internal bool showAll;

		/// <summary>
		/// Each entry names a licence of the same licence file, which must pass as well. A Limit of
		/// zero or more resolves at most that many entries.
		/// </summary>
		private void ResolveEntries(LicenseCallback context)
		{
			for (int index = 0; index < entries.Count && (limit < 0 || index < limit); index++)
			{
				v5.License license = context.Licenses == null ? null : context.Licenses[entries[index]];
				if (license == null)
					context.ReportError("The licence {0} that this licence includes is missing.", this, new object[] { entries[index] });
				else
					license.Validate(context);
			}
		}

		protected override bool WriteSettings(XmlWriter writer, SigningKey signing)
		{
			if (limit != -1)
				writer.WriteAttributeString(LicenseStrings.GetString( 315), limit.ToString());
			if (showAll)
				writer.WriteAttributeString(LicenseStrings.GetString( 1469), LicenseStrings.GetString( 117));
			entries.WriteXml(writer, LicenseStrings.GetString( 1467), LicenseStrings.GetString( 98), LicenseStrings.GetString( 315));
			return true;
		}
	}

	internal partial class ProductKeyProvider
	{
		internal static List<string> names;
	}

	/// <summary>
	/// An operating system that an OsRecordRule allows: its platform and, where given, the lowest
	/// version.
	/// </summary>
	[Serializable]
	internal class OsRecord
	{
		public PlatformID Platform;
		public Version MinimumVersion;

		public bool IsMatch(OperatingSystem system)
		{
			return system.Platform == Platform && (MinimumVersion == null || system.Version >= MinimumVersion);
		}

		public bool ReadXml(XmlReader reader)
		{
			string platform = reader.GetAttribute("platform");
			if (platform == null)
				return false;
			Platform = (PlatformID)Enum.Parse(typeof(PlatformID), platform);
			string version = reader.GetAttribute("version");
			MinimumVersion = version == null ? null : new Version(version);
			reader.Skip();
			return true;
		}

		public bool WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement(LicenseStrings.GetString( 1390));
			writer.WriteAttributeString("platform", Platform.ToString());
			if (MinimumVersion != null)
				writer.WriteAttributeString("version", MinimumVersion.ToString());
			writer.WriteEndElement();
			return true;
		}
	}

	[Serializable]
	internal class OSRecordCollection : ChangeTrackingCollection<OsRecord>
	{
	}

	[Serializable]
	internal class UriCollection : StringCollection
	{
	}

	/// <summary>
	/// The names a script rule lists, kept as Item elements in a container element.
	/// </summary>
	[Serializable]
	internal class ItemCollection : StringCollection
	{
		public bool ReadFrom(XmlReader reader)
		{
			return ReadXml(reader, reader.Name, "Item", "name", true);
		}

		public void WriteTo(XmlWriter writer, string container)
		{
			WriteXml(writer, container, "Item", "name");
		}
	}
}
