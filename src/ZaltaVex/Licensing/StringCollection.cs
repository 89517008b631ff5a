using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using ZaltaVex.Licensing.Core;

namespace ZaltaVex.Licensing
{
	/// <summary>
	/// A list that raises Changed for each change and refuses changes once MakeReadOnly has run.
	/// </summary>
	[Serializable]
	internal class ChangeTrackingCollection<T> : Collection<T>
	{
		internal bool isReadOnly;

		[field: NonSerialized]
		public event CollectionChangeHandler Changed;

		public void MakeReadOnly()
		{
			isReadOnly = true;
		}

		public void AddWithoutEvents(T item)
		{
			Items.Add(item);
		}

		protected override void InsertItem(int index, T item)
		{
			AssertNotReadOnly();
			base.InsertItem(index, item);
			OnChanged(CollectionChangeAction.Add, item);
		}

		protected override void SetItem(int index, T item)
		{
			AssertNotReadOnly();
			T old = this[index];
			base.SetItem(index, item);
			OnChanged(CollectionChangeAction.Remove, old);
			OnChanged(CollectionChangeAction.Add, item);
		}

		protected override void RemoveItem(int index)
		{
			AssertNotReadOnly();
			T old = this[index];
			base.RemoveItem(index);
			OnChanged(CollectionChangeAction.Remove, old);
		}

		protected override void ClearItems()
		{
			AssertNotReadOnly();
			base.ClearItems();
			OnChanged(CollectionChangeAction.Refresh, null);
		}

		void AssertNotReadOnly()
		{
			if (isReadOnly)
				throw new LicenseException("The collection is read-only and can't be changed.");
		}

		void OnChanged(CollectionChangeAction action, object element)
		{
			CollectionChangeHandler handler = Changed;
			if (handler != null)
				handler(this, new CollectionChangedArgs2(action, element));
		}
	}

	/// <summary>
	/// Strings kept in XML as one element each, with the string in an attribute, either inside a
	/// container element or, when no container is named, as loose items among other elements.
	/// </summary>
	[Serializable]
	internal class StringCollection : ChangeTrackingCollection<string>
	{
		public void WriteXml(XmlWriter writer, string container, string itemElement, string itemAttribute)
		{
			if (container != null)
				writer.WriteStartElement(container);
			foreach (string item in this)
			{
				writer.WriteStartElement(itemElement);
				writer.WriteAttributeString(itemAttribute, item);
				writer.WriteEndElement();
			}
			if (container != null)
				writer.WriteEndElement();
		}

		/// <summary>
		/// Without a container the reader stands on one item, which is read; with one it stands on
		/// the container, whose items are read. Either way the reader moves past what it read.
		/// </summary>
		public bool ReadXml(XmlReader reader, string container, string itemElement, string itemAttribute, bool clear)
		{
			if (clear)
				Clear();
			if (container == null)
				return ReadItem(reader, itemAttribute);
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return true;
			}
			reader.Read();
			while (reader.IsStartElement())
			{
				if (reader.Name != itemElement)
					reader.Skip();
				else if (!ReadItem(reader, itemAttribute))
					return false;
			}
			reader.Read();
			return true;
		}

		bool ReadItem(XmlReader reader, string itemAttribute)
		{
			string value = reader.GetAttribute(itemAttribute);
			if (value == null)
				return false;
			Add(value);
			reader.Skip();
			return true;
		}
	}
}
