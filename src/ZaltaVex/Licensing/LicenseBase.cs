using System;
using System.Collections.Generic;
using System.Xml;
using ZaltaVex.Licensing.Core;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing
{
	internal enum LicenseStatus
	{
		Failed = 0,
		Valid = 1,
		Deferred = 2,
		Continue = 3
	}

	internal enum SigningKey
	{
		None,
		CryptographicHash
	}

	internal delegate void CollectionChangeHandler(object sender, CollectionChangedArgs2 e);

	/// <summary>
	/// A licence rule. Each rule decides on a LicenseCallback and then hands on to its child limit,
	/// so the rules of a licence form a chain: Validate, Execute and Evaluate run in that order.
	/// Its XML is an element named after Kind, with the rule's type and name, its own settings,
	/// and the child limit in an element of its own.
	/// </summary>
	[Serializable]
	internal abstract class LicenseBase
	{
		protected string defaultName;
		internal string name;
		internal LicenseBase childLimit;
		internal bool isReadOnly;

		[field: NonSerialized]
		public event EventHandler Changed;

		public virtual string Title
		{
			get { return Kind; }
		}

		public virtual string Kind
		{
			get { return GetType().Name; }
		}

		public virtual string Summary
		{
			get { return null; }
		}

		public virtual string DefaultName
		{
			get { return defaultName; }
		}

		public virtual IList<string> Names
		{
			get { return null; }
		}

		public string Name
		{
			get { return name ?? DefaultName; }
			set
			{
				AssertNotReadOnly();
				if (name != value)
				{
					name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		public LicenseBase ChildLimit
		{
			get { return childLimit; }
			set
			{
				AssertNotReadOnly();
				if (childLimit != value)
				{
					childLimit = value;
					OnPropertyChanged("ChildLimit");
				}
			}
		}

		public bool IsReadOnly
		{
			get { return isReadOnly; }
		}

		protected internal virtual void MakeReadOnly()
		{
			isReadOnly = true;
			if (childLimit != null)
				childLimit.MakeReadOnly();
		}

		protected internal void AssertNotReadOnly()
		{
			if (isReadOnly)
				throw new LicenseException("The licence is read-only and can't be changed.");
		}

		protected void OnPropertyChanged(string name)
		{
			RaiseChanged(name, null);
		}

		protected void RaiseChanged(string name, object value)
		{
			EventHandler handler = Changed;
			if (handler != null)
				handler(this, new CollectionChangedArgs(name, value));
		}

		protected void OnCollectionChanged(object sender, string name, CollectionChangedArgs2 e)
		{
			EventHandler handler = Changed;
			if (handler != null)
				handler(this, new CollectionChangedArgs(name, e.Element, sender, e.Action));
		}

		public virtual LicenseStatus Validate(LicenseCallback context)
		{
			return Execute(context);
		}

		public virtual LicenseStatus Execute(LicenseCallback context)
		{
			return Evaluate(context);
		}

		public virtual LicenseStatus Evaluate(LicenseCallback context)
		{
			if (childLimit != null)
				return childLimit.Validate(context);
			return LicenseStatus.Valid;
		}

		public virtual LicenseStatus Verify(LicenseCallback context)
		{
			if (childLimit != null)
				return childLimit.Verify(context);
			return LicenseStatus.Valid;
		}

		public virtual ValidationStatus CheckStatus(LicenseCallback context)
		{
			if (childLimit != null)
				return childLimit.CheckStatus(context);
			return ValidationStatus.Valid;
		}

		protected virtual void CloneItems(IDictionary<LicenseBase, LicenseBase> clones)
		{
		}

		public bool WriteXml(XmlWriter writer, SigningKey signing)
		{
			writer.WriteStartElement(Kind);
			writer.WriteAttributeString("type", TypeNameHelper.GetQualifiedTypeName(GetType()));
			if (name != null)
				writer.WriteAttributeString("name", name);
			if (!WriteSettings(writer, signing))
				return false;
			if (childLimit != null)
			{
				writer.WriteStartElement(ChildElementName);
				if (!childLimit.WriteXml(writer, signing))
					return false;
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			return true;
		}

		public bool ReadXml(XmlReader reader)
		{
			name = reader.GetAttribute("name");
			childLimit = null;
			return ReadSettings(reader);
		}

		/// <summary>
		/// Makes the rule that the reader stands on, from its type attribute, and reads it.
		/// Returns null when the rule's XML can't be read.
		/// </summary>
		internal static LicenseBase ReadRule(XmlReader reader)
		{
			Type type = TypeNameHelper.ResolveType(reader.GetAttribute("type"), true);
			if (!typeof(LicenseBase).IsAssignableFrom(type))
				throw new LicenseException("Not a licence rule: " + type.FullName);
			LicenseBase rule = (LicenseBase)Activator.CreateInstance(type, true);
			return rule.ReadXml(reader) ? rule : null;
		}

		protected virtual string ChildElementName
		{
			get { return LicenseStrings.GetString(248); }
		}

		protected virtual bool WriteSettings(XmlWriter writer, SigningKey signing)
		{
			return true;
		}

		protected virtual bool ReadSettings(XmlReader reader)
		{
			return ReadBaseElements(reader);
		}

		/// <summary>
		/// Reads an element of the rule's own that the reader stands on and moves past it; a rule
		/// without elements of its own skips it.
		/// </summary>
		protected virtual bool ReadElement(XmlReader reader)
		{
			reader.Skip();
			return true;
		}

		/// <summary>
		/// Reads the child limit from its element and moves past that element.
		/// </summary>
		protected bool ReadChildLimit(XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return true;
			}
			reader.Read();
			reader.MoveToContent();
			childLimit = ReadRule(reader);
			if (childLimit == null)
				return false;
			reader.ReadEndElement();
			return true;
		}

		/// <summary>
		/// Reads the content of a rule's element: the child limit, and each other element through
		/// ReadElement. It moves past the rule's element.
		/// </summary>
		protected bool ReadBaseElements(XmlReader reader)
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
					if (reader.Name == ChildElementName)
					{
						if (!ReadChildLimit(reader))
							return false;
					}
					else if (!ReadElement(reader))
					{
						return false;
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
