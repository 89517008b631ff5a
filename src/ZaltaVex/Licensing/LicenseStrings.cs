using System.Globalization;

namespace ZaltaVex.Licensing
{
	/// <summary>
	/// The numbered string table of the licensing library. Its texts are hidden from this source,
	/// so entry n yields a placeholder made from n alone: "S" and n in seven digits, for example
	/// "S0001421". It is distinct for each n, in upper case, and fits as an XML name, a URI scheme,
	/// a key, a format string and an eight-character prefix.
	/// </summary>
	internal static class LicenseStrings
	{
		public static string GetString(int index)
		{
			return "S" + index.ToString("D7", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// The start-up step that each licensing type runs before its first use. The work it does is
	/// hidden from this source; here it only records, once per process, that the step has run.
	/// </summary>
	internal static class Bootstrapper
	{
		internal static bool Initialized;

		public static void EnsureInitialized()
		{
			Initialized = true;
		}
	}
}
