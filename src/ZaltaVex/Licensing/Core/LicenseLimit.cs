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

		internal int GetCapacity()
		{
			return CapacityValue;
		}
	}

	internal sealed partial class LicenseSession
	{
		internal LicenseLimit CurrentLimit;
	}
}
