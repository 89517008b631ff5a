/*
 * Small enums for the licensing core; FlagSet values are separate bits, so several platforms
 * combine with bitwise OR.
 */
using System;

namespace ZaltaVex.Licensing.Core
{
	internal enum ErrorSeverity
	{
		Low,
		Normal,
		High
	}

	internal enum ValidationStatus
	{
		Invalid = 0,
		Valid = 1
	}

	/// <summary>
	/// The platforms a PlatformRule allows.
	/// </summary>
	[Flags]
	internal enum FlagSet
	{
		None = 0,
		Windows = 1,
		Unix = 2,
		MacOSX = 4
	}

	internal enum LicenseOptions
	{
		/// <summary>
		/// None is the only option, and the one LicenseCheck passes to Resolve.
		/// </summary>
		None = 0
	}
}
