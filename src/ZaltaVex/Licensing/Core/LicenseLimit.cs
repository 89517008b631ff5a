using System.ComponentModel;

namespace ZaltaVex.Licensing.Core
{
	/// <summary>
	/// The licence context of a session, with the number of instances it allows.
	/// </summary>
	internal partial class LicenseLimit : LicenseContext
	{
		internal int CapacityValue;

		public LicenseLimit(int capacity)
		{
			CapacityValue = capacity;
		}

		internal int __n62b218a7a977a3c8cf4c5654()
		{
			return CapacityValue;
		}
	}

	internal sealed partial class LicenseSession
	{
		internal LicenseLimit CurrentLimit;
	}
}
