using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using ZaltaVex.Licensing.Core;

namespace ZaltaVex.Licensing.v5
{
	/// <summary>
	/// One licence entry of a licence file, named after the type it licenses. Its rules are its
	/// child limit and theirs, and they decide in that order.
	/// </summary>
	[Serializable]
	sealed class License : LicenseBase
	{
		public override string Kind
		{
			get { return "License"; }
		}
	}

	/// <summary>
	/// A licence file: a LicenseFile element that holds the licence entries, each read through the
	/// rules' own XML, and the XML signature of the product's owner.
	/// </summary>
	sealed class LicenseFile
	{
		internal readonly SecureLicenseCollection LicenseList;
		internal XmlDocument Document;

		public LicenseFile()
		{
			LicenseList = new SecureLicenseCollection(this);
		}

		public SecureLicenseCollection Licenses
		{
			get { return LicenseList; }
		}

		public static LicenseFile Load(string path)
		{
			LicenseFile file = new LicenseFile();
			file.Document = new XmlDocument();
			file.Document.PreserveWhitespace = true;
			file.Document.Load(path);
			using (XmlReader reader = new XmlNodeReader(file.Document.DocumentElement))
			{
				reader.MoveToContent();
				if (reader.IsEmptyElement)
					return file;
				reader.Read();
				while (reader.IsStartElement())
				{
					if (reader.GetAttribute("type") == null)
					{
						reader.Skip();
						continue;
					}
					License entry = LicenseBase.ReadRule(reader) as License;
					if (entry == null)
						throw new LicenseException(String.Format("{0} holds an entry that is not a licence.", path));
					file.LicenseList.Add(entry);
				}
			}
			return file;
		}

		/// <summary>
		/// Checks the file's XML signature against a strong-name public key: a 12-byte header
		/// followed by the RSA key blob.
		/// </summary>
		public bool IsSignedWith(byte[] publicKey)
		{
			XmlNodeList signatures = Document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
			if (signatures.Count != 1 || publicKey.Length <= 12)
				return false;
			byte[] blob = new byte[publicKey.Length - 12];
			Array.Copy(publicKey, 12, blob, 0, blob.Length);
			using (RSACryptoServiceProvider key = new RSACryptoServiceProvider())
			{
				key.ImportCspBlob(blob);
				SignedXml signed = new SignedXml(Document);
				signed.LoadXml((XmlElement)signatures[0]);
				return signed.CheckSignature(key);
			}
		}
	}

	[Serializable]
	class WithEventsCollection : ChangeTrackingCollection<License>
	{
		public int IndexOfName(string name)
		{
			for (int index = 0; index < Count; index++)
				if (this[index].Name == name)
					return index;
			return -1;
		}
	}
}
