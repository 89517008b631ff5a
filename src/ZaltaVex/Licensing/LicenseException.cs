/*
 * An exception for licensing failures that can carry detail text beside its message, and argument
 * guards that throw the framework's standard exceptions.
 */
using System;

namespace ZaltaVex.Licensing
{
	[Serializable]
	internal class LicenseException : Exception
	{
		internal string DetailText;

		public LicenseException(string message) : base(message)
		{
		}

		public LicenseException(string message, Exception inner, object[] args) : base(String.Format(message, args), inner)
		{
		}

		public string Details
		{
			get { return DetailText; }
			set { DetailText = value; }
		}
	}

	internal static class ArgumentChecks
	{
		public static void AssertNotNull(object value, string name)
		{
			if (value == null)
				throw new ArgumentNullException(name);
		}

		public static void CheckRange(int value, int max, string name)
		{
			// Both ends count as in range: with max 3, the values 0 through 3 pass, while -1 and 4
			// throw.
			if (value < 0 || value > max)
				throw new ArgumentOutOfRangeException(name, value, null);
		}
	}
}
