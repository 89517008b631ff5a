using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Core
{
	/// <summary>
	/// A licence granted to a type: the licence entry that passed, from a file its owner signed.
	/// </summary>
	internal sealed class LicenseRecord : System.ComponentModel.License
	{
		internal readonly v5.License Entry;
		internal readonly Type Licensed;
		internal readonly string Source;

		public LicenseRecord(v5.License entry, Type type, string source)
		{
			Entry = entry;
			Licensed = type;
			Source = source;
		}

		public v5.License License
		{
			get { return Entry; }
		}

		public Type LicensedType
		{
			get { return Licensed; }
		}

		public string FileName
		{
			get { return Source; }
		}

		public override string LicenseKey
		{
			get { return Entry.Name; }
		}

		public override void Dispose()
		{
		}

		public override string ToString()
		{
			return String.Format("{0} for {1} from {2}", LicenseKey, Licensed.FullName, Source);
		}
	}

	/// <summary>
	/// Finds and checks the licence of a type. The licence file in the licence folder holds one
	/// licence entry for each licensed type, named after the type. A licence counts only when the
	/// file is signed with the key that the licensed type's assembly carries, and its rules pass.
	/// </summary>
	internal static class LicenseFactory
	{
		public static LicenseRecord cbm(LicenseContext context, string fileName, object instance, Type type, LicenseOptions options, LicenseCallback callback)
		{
			if (callback == null)
				callback = new LicenseCallback(type, instance, context == null ? LicenseUsageMode.Runtime : context.UsageMode);
			string path = Path.Combine(StoragePathProvider.Current.StoragePath, fileName);
			if (!File.Exists(path))
				throw new LicenseException(String.Format("No licence for {0}: there is no licence file {1}.", type.FullName, path));

			List<string> reasons = new List<string>();
			LicenseFile file = LicenseFile.Load(path);
			byte[] publicKey = type.Assembly.GetName().GetPublicKey();
			if (publicKey == null || publicKey.Length == 0)
				reasons.Add(String.Format("No trusted signature: {0} carries no public key to check the licence with.", type.Assembly.GetName().Name));
			else if (!file.IsSignedWith(publicKey))
				reasons.Add(String.Format("No trusted signature: {0} is not signed with the key of {1}.", path, type.Assembly.GetName().Name));

			v5.License entry = file.Licenses[type.FullName];
			if (entry == null)
			{
				reasons.Add(String.Format("No licence for {0} in {1}.", type.FullName, path));
			}
			else
			{
				LicenseRecord record = new LicenseRecord(entry, type, path);
				callback.Record = record;
				callback.Licenses = file.Licenses;
				entry.MakeReadOnly();
				LicenseStatus status = entry.Validate(callback);
				reasons.AddRange(callback.Errors);
				if (status != LicenseStatus.Valid && callback.Errors.Count == 0)
					reasons.Add(String.Format("The licence of {0} ends with status {1}.", type.FullName, status));
				if (reasons.Count == 0)
					return record;
			}
			throw new LicenseException(String.Format("The licence of {0} is refused: {1}", type.FullName, String.Join(" ", reasons.ToArray())));
		}
	}
}
