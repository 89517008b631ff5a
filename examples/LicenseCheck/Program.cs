using System;
using ZaltaVex.Licensing.Core;
using ZaltaVex.Licensing.v5;

namespace LicenseCheck
{
	/// <summary>
	/// Checks the licence of a type through LicenseSession and prints the licence record or the
	/// refusal. Usage: LicenseCheck type-name [licence-folder]
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.Error.WriteLine("Usage: LicenseCheck type-name [licence-folder]");
				return 2;
			}
			Type type = TypeNameHelper.ResolveType(args[0], false);
			if (type == null)
			{
				Console.Error.WriteLine("Can't find the type " + args[0] + ".");
				return 2;
			}
			if (args.Length > 1)
				StoragePathProvider.Current.StoragePath = args[1];
			try
			{
				LicenseRecord record = new LicenseSession(new LicenseLimit(1)).Resolve(null, type, LicenseOptions.None);
				Console.WriteLine("Licensed: " + record);
				return 0;
			}
			catch (ZaltaVex.Licensing.LicenseException e)
			{
				Console.WriteLine("Refused: " + e.Message);
				return 1;
			}
		}
	}
}
