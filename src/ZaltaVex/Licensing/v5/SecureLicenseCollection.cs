/*
 * Holds License objects on top of WithEventsCollection, optionally bound to the LicenseFile they
 * came from, and adds lookup and removal by name, bulk removal from an array or another
 * collection, and copying out to an array.
 */
using System;

#pragma warning disable 649

namespace ZaltaVex.Licensing.v5
{
	[global::System.Serializable()]
	sealed partial class SecureLicenseCollection : WithEventsCollection
	{
		internal LicenseFile _licenseFile;

		public SecureLicenseCollection()
		{ }

		internal SecureLicenseCollection(LicenseFile licenseFile)
		{ 
			_licenseFile = licenseFile;
		}

		public LicenseFile LicenseSource
		{
			get { return _licenseFile; }
		}

		[System.Runtime.CompilerServices.IndexerName("ItemByName")]
		public License this[string name]
		{
			get
			{ 
				// IndexOfName gives -1 for no match, so an unknown name yields null instead of an
				// indexing exception.
				int index = IndexOfName(name);
				if (index == -1)
					return null;
				return this[index];
			}
		}

		public void RemoveRange(License[] licenses)
		{
			if (licenses == null)
				return;
			foreach (License license in licenses)
				Remove(license);
		}

		public void RemoveCollection(SecureLicenseCollection licenses)
		{
			if (licenses == null)
				return;
			foreach (License license in licenses)
				Remove(license);
		}

		public void RemoveByName(string name)
		{
			int index = IndexOfName(name);
			if (index != -1)
				RemoveAt(index);
		}
	
		public License[] ToArray()
		{ 
 			// An empty collection gives null rather than a zero-length array, so callers must
 			// check for null.
 			if (Count == 0)
				return null;
			License[] array = new License[Count];
			CopyTo(array, 0);
			return array;
		}

	}
}
